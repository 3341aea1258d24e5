/*
 * Stores a float masked byte by byte: the first three of its four BitConverter bytes are XORed
 * with a per-process key, and the same call unmasks the value on read, restoring the exact bits.
 */
using System;
using System.Text;

namespace AlsaVik
{
    public sealed class xXorFloat
    {
        public static byte sKey = (byte)(new Random().Next(1, byte.MaxValue));

        private float mValue = 0;

        public xXorFloat(float Value)
        {
            this.Value = Value;
        }

        public static float XOR(float Data)
        {
            byte[] dest = BitConverter.GetBytes(Data);
            // Byte 3 stays as it is; on little-endian hardware it carries the sign and the high
            // exponent bits.
            for (int i = 0; i < 3; i++)
            {
                 dest[i] ^= sKey;    
            }
            return BitConverter.ToSingle(dest, 0);
        }

        public float Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }


        public static implicit operator xXorFloat(float Value)
        {
            return new xXorFloat(Value);
        }

        public static implicit operator float(xXorFloat o)
        {
            return (o.Value);
        }
    }
}
