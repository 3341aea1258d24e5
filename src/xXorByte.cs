/*
 * Holds a byte only in masked form: the stored field is the value XORed with a key picked once per
 * process, and because XOR undoes itself, the setter and the getter call the same XOR.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorByte
    {
        /// <summary>
        /// Next(1, 255) excludes its upper bound, so the key is 1 to 254.
        /// </summary>
        private static byte sKey = (byte)(new Random().Next(1, byte.MaxValue));

        private byte mValue   = 0;

        public xXorByte(byte Value)
        {
            this.Value = Value;
        }

        public static byte XOR(byte Data)
        {
            Data = (byte)(Data ^ sKey);
            return (Data);
        }

        public byte Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorByte(byte Value)
        {
            return new xXorByte(Value);
        }

        public static implicit operator byte(xXorByte o)
        {
            return (o.Value);
        }
    }
}
