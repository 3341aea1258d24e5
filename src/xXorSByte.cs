/*
 * Keeps an sbyte only as the value XORed with a per-process key; XOR undoes itself, so the getter
 * and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorSByte
    {
        /// <summary>
        /// Next(1, 127) yields 1 to 126, so the sign bit of the key is clear and masking keeps the
        /// sign of the value.
        /// </summary>
        private static sbyte sKey = (sbyte)(new Random().Next(1, sbyte.MaxValue));

        private sbyte mValue = 0;

        public xXorSByte(sbyte Value)
        {
            this.Value = Value;
        }

        public static sbyte XOR(sbyte Data)
        {
            Data = (sbyte)(Data ^ sKey);
            return (Data);
        }

        public sbyte Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorSByte(sbyte Value)
        {
            return new xXorSByte(Value);
        }

        public static implicit operator sbyte(xXorSByte o)
        {
            return (o.Value);
        }
    }
}
