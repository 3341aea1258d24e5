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
        /// The value passes through double, so the masked value keeps only double precision.
        /// </summary>
        public static decimal XOR(decimal Data)
        {
            double Tmp = Decimal.ToDouble(Data);
            Tmp = xXorDouble.XOR(Tmp);
            Data = new Decimal(Tmp);
            return (Data);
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
