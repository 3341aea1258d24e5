/*
 * Wraps a boxed value and keeps it masked by passing it through the XOR of the wrapper class for
 * its exact type, both when it is stored and when it is read back. Implicit conversions link the
 * wrapper to string, the eight integer types, float, double and DateTime. Converting a null
 * wrapper yields an empty string, zero, or a DateTime with zero ticks. Reading a value back needs
 * the same type that went in, because each conversion unboxes.
 */
using System;

namespace AlsaVik
{
    public sealed class xXorObject
    {
        /// <summary>
        /// Holds the masked box, or null.
        /// </summary>
        private Object mValue;

        /// <summary>
        /// The constructor goes through Value, so the field is masked from the start.
        /// </summary>
        public xXorObject(Object Value)
        {
            this.Value = Value;
        }

        /// <summary>
        /// Both accessors call XOR, which undoes itself for each type, so set masks and get
        /// unmasks.
        /// </summary>
        public Object Value
        {
            get { return (XOR(mValue)); }

            set { mValue = XOR(value); }
        }

        /// <summary>
        /// A null Data is returned as it is. Types without a branch here, such as string and
        /// DateTime, are stored unchanged. Each result keeps its original boxed type, so the casts in the
        /// conversions match.
        /// </summary>
        public static Object XOR(Object Data)
        {
            if (Data == null) return null;
            if (Data is uint)
            {
                // Each branch unboxes to the exact type and calls that type's own XOR, so the
                // value is masked with that type's key, and the result is boxed again as the same
                // type.
                return xXorUInt.XOR((uint)Data);
            }
            else if (Data is ulong)
            {
                return xXorULong.XOR((ulong)Data);
            }
            else if (Data is byte)
            {
                return xXorByte.XOR((byte)Data);
            }
            else if (Data is int)
            {
                return xXorInt.XOR((int)Data);
            }
            else if (Data is ushort)
            {
                return xXorUShort.XOR((ushort)Data);
            }
            else if (Data is float)
            {
                return xXorFloat.XOR((float)Data);
            }
            else if (Data is Int64)
            {
                return xXorLong.XOR((Int64)Data);
            }
            else if (Data is sbyte)
            {
                return xXorSByte.XOR((sbyte)Data);
            }
            else if (Data is Int16)
            {
                return xXorShort.XOR((Int16)Data);
            }
            else if (Data is double)
            {
                return xXorDouble.XOR((double)Data);
            }
            else if (Data is decimal)
            {
                // decimal has no conversion operator below, so it enters through the constructor
                // and leaves through Value.
                return xXorDecimal.XOR((decimal)Data);
            }
            return Data;
        }

        public override string ToString()
        {
            // A wrapper holding null throws NullReferenceException here.
            return (this.Value.ToString());
        }

        public static implicit operator xXorObject(String Value)
        {
            return new xXorObject(Value);
        }

        /// <summary>
        /// A wrapper holding a value that is not a string throws InvalidCastException; a wrapper
        /// holding null gives null, not String.Empty.
        /// </summary>
        public static implicit operator String(xXorObject Object)
        {
            if ( Object == null ) 
                return String.Empty;      
            return (String) (Object.Value);
        }

        public static implicit operator xXorObject(sbyte Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator sbyte(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            // A null wrapper gives 0; otherwise the unmasked box must be a boxed sbyte.
            return (sbyte)(Object.Value);
        }

        public static implicit operator xXorObject(byte Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator byte(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            return (byte)(Object.Value);
        }

        public static implicit operator xXorObject(short Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator short(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            return (short)(Object.Value);
        }

        public static implicit operator xXorObject(ushort Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator ushort(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            return (ushort)(Object.Value);
        }

        public static implicit operator xXorObject(int Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator int(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            return (int)(Object.Value);
        }

        public static implicit operator xXorObject(uint Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator uint(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            return (uint)(Object.Value);
        }

        public static implicit operator xXorObject(long Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator long(xXorObject Object)
        {
            if (Object == null)
                return 0L; 
            // Unboxing needs the exact stored type: a wrapper made from int 5 and read as long
            // throws InvalidCastException instead of widening.
            return (long)(Object.Value);
        }

        public static implicit operator xXorObject(ulong Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator ulong(xXorObject Object)
        {
            if (Object == null)
                return 0; 
            return (ulong)(Object.Value);
        }

        public static implicit operator xXorObject(float Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator float(xXorObject Object)
        {
            if (Object == null)
                return 0f; 
            return (float)(Object.Value);
        }

        public static implicit operator xXorObject(double Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator double(xXorObject Object)
        {
            if (Object == null)
                return 0.0; 
            return (double)(Object.Value);
        }

        public static implicit operator xXorObject(DateTime Value)
        {
            return new xXorObject(Value);
        }

        public static implicit operator DateTime(xXorObject Object)
        {
            // A null wrapper gives the zero-tick DateTime, which is DateTime.MinValue; otherwise
            // the stored box must be a DateTime.
            if (Object == null)
                return new DateTime(0L); 
            return (DateTime)(Object.Value);
        }
    }
}
