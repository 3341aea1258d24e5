using System;
using System.Reflection;

namespace AlsaVik
{
    /// <summary>
    /// Helpers for converting text into typed values.
    /// </summary>
    public class xType
    {
        /// <summary>
        /// Object is used only for its runtime type, and its value is ignored. The text is parsed
        /// into that type, and Parse throws on bad input. Unlisted types return null.
        /// </summary>
        public static object StringToObject(object Object, string Value)
        {
            if (Object is System.String)
            {
                // Strings are returned unchanged, without parsing.
                Object = Value;
                return (Object);
            }
            else if (Object is System.Int32)
            {
                Object = (Int32)Int32.Parse(Value);
                return (Object);
            }
            else if (Object is System.UInt32)
            {
                Object = (UInt32)UInt32.Parse(Value);
                return (Object);
            }
            else if (Object is System.UInt64)
            {
                Object = (UInt64)UInt64.Parse(Value);
                return (Object);
            }
            else if (Object is System.Byte)
            {
                Object = (Byte)Byte.Parse(Value);
                return (Object);
            }
            else if (Object is System.Int16)
            {
                Object = (Int16)Int16.Parse(Value);
                return (Object);
            }
            else if (Object is System.UInt16)
            {
                Object = (UInt16)UInt16.Parse(Value);
                return (Object);
            }
            else if (Object is System.Int64)
            {
                Object = (Int64)Int64.Parse(Value);
                return (Object);
            }
            else if (Object is System.Single)
            {
                Object = (Single)float.Parse(Value);
                return (Object);
            }
            else if (Object is System.Double)
            {
                Object = (Double)double.Parse(Value);
                return (Object);
            }
            else if (Object is System.Boolean)
            {
                Object = (Boolean)Boolean.Parse(Value);
                return (Object);
            }
            else if (Object is System.DateTime)
            {
                Object = (DateTime)DateTime.Parse(Value);
                return (Object);
            }
            else if (Object is System.SByte)
            {
                Object = (SByte)SByte.Parse(Value);
                return (Object);
            }
            else if (Object is System.Decimal)
            {
                Object = (Decimal)Decimal.Parse(Value);
                return (Object);
            }
            else return (null);
        }

        /// <summary>
        /// Looks up public methods only. GetMethod throws when several overloads share the name.
        /// </summary>
        public static bool IsMethod(Type Type, string MethodName)
        {
            return (Type.GetMethod(MethodName) != null);
        }
    }
}
