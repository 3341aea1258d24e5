/*
 * Keeps a uint only as the value XORed with a per-process key; XOR undoes itself, so the getter
 * and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorUInt
    {
        /// <summary>
        /// Drawn from Next(1, Int32.MaxValue), so the key is 1 to 2147483646 and its top bit is
        /// never set.
        /// </summary>
        private static uint sKey = (uint)(new Random().Next(1, Int32.MaxValue));

        private uint mValue = 0;

        public xXorUInt(uint Value)
        {
            this.Value = Value;
        }

        public static uint XOR(uint Data)
        {
            Data = Data ^ sKey;
            return (Data);
        }

        public uint Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorUInt(uint Value)
        {
            return new xXorUInt(Value);
        }

        public static implicit operator uint(xXorUInt o)
        {
            return (o.Value);
        }

    }
}
