/*
 * Keeps a long only as the value XORed with a 64-bit per-process key; the same XOR unmasks it, so
 * the getter and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorLong
    {
        /// <summary>
        /// Each half comes from Next(1, Int32.MaxValue), which is below 2^31, so the shifted high
        /// half and the low half never overlap, and bits 31 and 63 of the key are zero.
        /// </summary>
        public static long sKey = ((long)new Random().Next(1, Int32.MaxValue) << 32) + new Random().Next(1, Int32.MaxValue);

        private long mValue = 0;

        public xXorLong(long Value)
        {
            this.Value = Value;
        }

        public static long XOR(long Data)
        {
            Data = Data ^ sKey;
            return (Data);
        }

        public long Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorLong(long Value)
        {
            return new xXorLong(Value);
        }

        public static implicit operator long(xXorLong o)
        {
            return (o.Value);
        }
    }
}
