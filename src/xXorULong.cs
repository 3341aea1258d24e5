/*
 * Keeps a ulong only as the value XORed with a 64-bit per-process key; XOR undoes itself, so the
 * getter and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorULong
    {
        /// <summary>
        /// Each half is below 2^31, so the halves do not overlap, and bits 31 and 63 of the key are
        /// zero.
        /// </summary>
        private static ulong sKey = ((ulong)new Random().Next(1, Int32.MaxValue) << 32) + (ulong)new Random().Next(1, Int32.MaxValue);

        private ulong mValue = 0;

        public xXorULong(ulong Value)
        {
            this.Value = Value;
        }

        public static ulong XOR(ulong Data)
        {
            Data = Data ^ sKey;
            return (Data);
        }

        public ulong Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorULong(ulong Value)
        {
            return new xXorULong(Value);
        }

        public static implicit operator ulong(xXorULong o)
        {
            return (o.Value);
        }
    }
}
