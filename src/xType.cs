/*
 * Turns a string into a value of the same runtime type as a sample object, and tests a type for a
 * named public method.
 */
using System;
using System.Reflection;

namespace AlsaVik
{
    public class xType
    {
        /// <summary>
        /// Only the type of the sample matters, never its value: a boxed 0 with "12" gives int 12.
        /// A null sample or a type not listed, such as char, returns null. A malformed or
        /// out-of-range string throws FormatException or OverflowException from Parse, which is not
        /// caught here, and parsing follows the current culture.
        /// </summary>
        public static object StringToObject(object Object, string Value)
        {
            if (Object is System.String)
            {
                return Value;
            }
            else if (Object is System.Int32)
            {
                return Int32.Parse(Value);
            }
            else if (Object is System.UInt32)
            {
                return UInt32.Parse(Value);
            }
            else if (Object is System.UInt64)
            {
                return UInt64.Parse(Value);
            }
            else if (Object is System.Byte)
            {
                return Byte.Parse(Value);
            }
            else if (Object is System.Int16)
            {
                return Int16.Parse(Value);
            }
            else if (Object is System.UInt16)
            {
                return UInt16.Parse(Value);
            }
            else if (Object is System.Int64)
            {
                return Int64.Parse(Value);
            }
            else if (Object is System.Single)
            {
                return float.Parse(Value);
            }
            else if (Object is System.Double)
            {
                return double.Parse(Value);
            }
            else if (Object is System.Boolean)
            {
                return Boolean.Parse(Value);
            }
            else if (Object is System.DateTime)
            {
                return DateTime.Parse(Value);
            }
            else if (Object is System.SByte)
            {
                return SByte.Parse(Value);
            }
            else if (Object is System.Decimal)
            {
                return Decimal.Parse(Value);
            }
            else return (null);
        }

        /// <summary>
        /// GetMethod(string) searches public methods only and throws AmbiguousMatchException when
        /// the name is overloaded.
        /// </summary>
        public static bool IsMethod(Type Type, string MethodName)
        {
            return (Type.GetMethod(MethodName) != null);
        }
    }
}
