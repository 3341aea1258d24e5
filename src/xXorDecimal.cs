using System;

namespace AlsaVik
{
    /// <summary>
    /// Masks a decimal by reusing xXorDouble's key and byte masking.
    /// </summary>
    public sealed class xXorDecimal
    {
        private decimal mValue = 0;

        public xXorDecimal(decimal Value)
        {
            this.Value = Value;
        }

        /// <summary>
        /// Masks the three words of the 96-bit integer with xXorDouble's key and keeps the sign and
        /// scale, so the value comes back exactly.
        /// </summary>
        public static decimal XOR(decimal Data)
        {
            int[] Bits = Decimal.GetBits(Data);
            for (int i = 0; i < 3; i++)
            {
                Bits[i] ^= xXorDouble.sKey * 0x01010101;
            }
            return new Decimal(Bits);
        }

        public decimal Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorDecimal(decimal Value)
        {
            return new xXorDecimal(Value);
        }

        public static implicit operator decimal(xXorDecimal o)
        {
            return (o.Value);
        }
    }
}
