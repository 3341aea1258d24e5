/*
 * Stores a double masked byte by byte: XOR flips bits in its first seven bytes with a per-process
 * key, and applying it again restores the exact bit pattern, so get and set share one method.
 */
using System;
using System.Text;

namespace AlsaVik
{
    public sealed class xXorDouble
    {
        /// <summary>
        /// Public because xXorDecimal masks with it too.
        /// </summary>
        public static byte sKey = (byte)(new Random().Next(1, byte.MaxValue));

        private double mValue = 0;

        public xXorDouble(double Value)
        {
            this.Value = Value;
        }

        public static double XOR(double Data)
        {
            byte[] dest = BitConverter.GetBytes(Data);
            // Index 7 is left unmasked; on little-endian hardware that byte holds the sign and the
            // top exponent bits.
            for (int i = 0; i < 7; i++)
            {
                dest[i] ^= sKey;    
            }
            return BitConverter.ToDouble(dest, 0);
        }

        public double Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }


        public static implicit operator xXorDouble(double Value)
        {
            return new xXorDouble(Value);
        }

        public static implicit operator double(xXorDouble o)
        {
            return (o.Value);
        }

    }
}
