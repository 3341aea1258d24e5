/*
 * Keeps an int only as the value XORed with a per-process key; because XOR undoes itself, the
 * getter and setter share one call.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorInt
    {
        /// <summary>
        /// The key lies in 1 to 2147483646, so its sign bit is clear and the stored value keeps the
        /// real sign.
        /// </summary>
        private static int sKey = new Random().Next(1, Int32.MaxValue);

        private int mValue = 0;

        public xXorInt(int Value)
        {
            this.Value = Value;
        }

        public static int XOR(int Data)
        {
            Data = Data ^ sKey;
            return (Data);
        }

        public int Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        public override string ToString()
        {
            return (this.Value.ToString());
        }

        public static implicit operator xXorInt(int Value)
        {
            return new xXorInt(Value);
        }

        public static implicit operator int(xXorInt o)
        {
            return (o.Value);
        }
    }
}
