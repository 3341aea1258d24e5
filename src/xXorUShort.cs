/*
 * Keeps a ushort only as the value XORed with a per-process key; XOR undoes itself, so the getter
 * and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorUShort
    {
        /// <summary>
        /// Next(1, 65535) gives a key from 1 to 65534 that is never 0, so the stored field always
        /// differs from the real value.
        /// </summary>
        private static ushort sKey = (ushort)(new Random().Next(1, ushort.MaxValue));

        private ushort mValue = 0;

        public xXorUShort(ushort Value)
        {
            this.Value = Value;
        }

        public static ushort XOR(ushort Data)
        {
            Data = (ushort)(Data ^ sKey);
            return (Data);
        }

        public ushort Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorUShort(ushort Value)
        {
            return new xXorUShort(Value);
        }

        public static implicit operator ushort(xXorUShort o)
        {
            return (o.Value);
        }


    }
}
