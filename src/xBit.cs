using System;

namespace AlsaVik
{
	/// <summary>
	/// Bit counting and bit-width helpers for each integer type.
	/// </summary>
	public class xBit
	{
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(sbyte n)
		{
			int Count = 0;
			// n & (n - 1) clears the lowest set bit, so the loop runs once per set bit. Example:
			// 0b1011 -> 0b1010 -> 0b1000 -> 0, count 3.
			while(n!=0)
			{
				Count++;
				n=(sbyte)(n&(n-1));
			}
			return Count;
		}
		
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(byte n)
		{
			int Count=0;
			// For signed types negatives count in two's complement, so BitCount((sbyte)-1) is 8.
			while(n!=0)
			{
				Count++;
				n=(byte)(n&(n-1));
			}
			return Count;
		}
		
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(short n)
		{
			int Count = 0;
			while(n!=0)
			{
				Count++;
				n=(short)(n&(n-1));
			}

			return Count;
		}
		
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(ushort n)
		{
            int Count = 0;
            while(n != 0)
            {
                Count++;
                n = (ushort)(n & (n - 1));
            }

			return Count;
		}
		
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(int n)
		{
			int Count = 0;
			while(n!=0)
			{
				Count++;
				n=n&(n-1);
			}
			return Count;
		}
		
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(uint n)
		{
            int Count = 0;
            while (n != 0)
            {
                Count++;
                n = n & (n - 1);
            }

			return Count;
		}
		
		/// <summary>
		/// 计算1的个数
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns></returns>
		public static int BitCount(long n)
		{
            int Count = 0;
            while (n != 0)
            {
                Count++;
                n = n & (n - 1);
            }
			return Count;
		}

        /// <summary>
        /// 计算1的个数
        /// </summary>
        /// <param name="n">数据</param>
        /// <returns></returns>
        public static int BitCount(ulong n)
        {
            int Count = 0;
            while (n != 0)
            {
                Count++;
                n = n & (n - 1);
            }
            return Count;
        }
		
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(sbyte n)
		{
			// Zero still takes one bit. Negatives are measured by magnitude with no sign bit, so
			// BitSize(-5) is 3, the same as BitSize(5).
			if(n==0)
				return 1;

			// MinValue cannot be negated in its own type, so its width is returned directly.
			if(sbyte.MinValue==n)
				return 8;

			n=n<0 ? (sbyte)-n:n;
			int Count=0;
			while(n!=0)
			{
				Count++;
				n>>=1;
			}
			return Count;
		}
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(byte n)
		{
			if(n==0)
				return 1;

			int Count = 0;
            while (n != 0)
            {
                Count++;
                n >>= 1;
            }

			return Count;
		}

		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(short n)
		{
			if(n==0)
				return 1;

			if(short.MinValue==n)
				return 16;

			n=n<0?(short)-n:n;

			int Count=0;
			while(n!=0)
			{
				Count++;
				n>>=1;
			}
			return Count;
		}
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(ushort n)
		{
			if(n==0)
				return 1;

			int Count = 0;
            while (n != 0)
            {
                Count++;
                n >>= 1;
            }

			return Count;
		}
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(int n)
		{
			if(n==0)
				return 1;

			if(int.MinValue==n)
				return 32;

			n=n<0?-n:n;
			int Count=0;
			while(n!=0)
			{
				Count++;
				n>>=1;
			}
			return Count;
		}
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(uint n)
		{
			if(n==0)
				return 1;

			int Count=0;
			while(n!=0)
			{
				Count++;
				n>>=1;
			}
			return Count;
		}
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(long n)
		{
			if(n==0)
				return 1;

			if(long.MinValue==n)
				return 64;

			n=n<0?-n:n;
			int Count=0;
			while(n!=0)
			{
				Count++;
				n>>=1;
			}
			return Count;
		}

        /// <summary>
        /// 所需的位空间(二进制)
        /// </summary>
        /// <param name="n">数据</param>
        /// <returns>所需位空间</returns>
        public static int BitSize(ulong n)
        {
            if (n == 0)
                return 1;

            int Count = 0;
            while (n != 0)
            {
                Count++;
                n >>= 1;
            }
            return Count;
        }

		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(float n,int point)
		{
            // The value is scaled by 10^point and truncated to an integer first. Example: 1.25
            // with point 2 gives 125, which needs 7 bits.
            ulong Value = (ulong)(Math.Abs(n) * Math.Pow(10, point));
            if (Value == 0)
                return 1;

            int Count = 0;
            while (Value != 0)
            {
                Count++;
                Value >>= 1;
            }
            return Count;

		}
		
		/// <summary>
		/// 所需的位空间(二进制)
		/// </summary>
		/// <param name="n">数据</param>
		/// <returns>所需位空间</returns>
		public static int BitSize(double n,int point)
		{
            ulong Value = (ulong)(Math.Abs(n) * Math.Pow(10, point));
            if (Value == 0)
                return 1;

            int Count = 0;
            while (Value != 0)
            {
                Count++;
                Value >>= 1;
            }
            return Count;
		}
	}


}
