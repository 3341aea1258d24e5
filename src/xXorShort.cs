/*
 * Keeps a short only as the value XORed with a per-process key; XOR undoes itself, so the getter
 * and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorShort
    {
        /// <summary>
        /// Next(1, 32767) yields 1 to 32766, so the sign bit of the key is clear and the masked
        /// value keeps the real sign.
        /// </summary>
        private static short sKey = (short)(new Random().Next(1, short.MaxValue));

        private short mValue = 0;

        public xXorShort(short Value)
        {
            this.Value = Value;
        }

        public static short XOR(short Data)
        {
            Data = (short)(Data ^ sKey);
            return (Data);
        }

        public short Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorShort(short Value)
        {
            return new xXorShort(Value);
        }

        public static implicit operator short(xXorShort o)
        {
            return (o.Value);
        }
    }
}
