/*
 * Keeps a string only in masked form: every char is XORed with one 16-bit per-process key, which
 * keeps the length, and the same call unmasks it on read.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorString
    {
        /// <summary>
        /// The key lies in 1 to 65534.
        /// </summary>
        private static char sKey = (char)(new Random().Next(1, char.MaxValue));

        private string mValue;

        public xXorString(string Value)
        {
            this.Value = Value;
        }

        public static string XOR(string Data)
        {
            // A null string throws NullReferenceException here, so neither the constructor nor
            // Value accepts null.
            char[] Tmp = Data.ToCharArray();
            for( int i = 0 ; i < Tmp.Length ; i++ )
            {
                 Tmp[i] ^= sKey;
            }
            return new string(Tmp);
        }

        public string Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorString(string Value)
        {
            return new xXorString(Value);
        }

        public static implicit operator string(xXorString o)
        {
            return (o.Value);
        }
    }
}
