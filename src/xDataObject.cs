/*
 * Wraps loose values in two families of holders. xData is a light boxing wrapper with implicit
 * conversions to and from primitives, string-keyed dictionaries and lists, so nested data can be
 * walked with indexers. xDataObject and its typed subclasses each hold one column value in
 * RealValue, pass it through an xXor helper on write and read while the static UseXOR flag is set,
 * and raise Modify on every assignment. CreateDataObject picks the subclass from a requested Type
 * and coerces the input with Convert. GetDBLength reports a length string that the schema code
 * reads when it builds columns.
 */
using System;
using System.Collections.Generic;

namespace AlsaVik
{
    /// <summary>
    /// Instances come only from the implicit conversion operators, because the constructor is
    /// private; whatever was converted in is kept as a boxed object in Value.
    /// </summary>
    public sealed class xData
    {
        private object mValue;

        private xData(object Value)
        {
            this.Value = Value;
        }

        public object Value
        {
            get
            {
                return mValue;
            }

            set
            {
                mValue = value;
            }
        }

        /// <summary>
        /// The string indexer casts Value to Dictionary&lt;string, xData&gt;, so it works only on
        /// an xData made from such a dictionary; any other content throws InvalidCastException, and
        /// getting a missing key throws KeyNotFoundException. Setting adds or replaces the entry in
        /// the wrapped dictionary itself.
        /// </summary>
        public xData this[string Key]
        {
            get
            {
                return ((Dictionary<string, xData>)Value)[Key];
            }

            set
            {
                ((Dictionary<string, xData>)Value)[Key] = value;
            }
        }

        /// <summary>
        /// Read-only positional access that casts Value to List&lt;xData&gt;; a non-list value
        /// throws InvalidCastException, and an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public xData this[int Index]
        {
            get
            {
                return ((List<xData>)Value)[Index];
            }
        }

        /// <summary>
        /// Declared with new rather than override, so it is picked only when the static type is
        /// xData; through an object reference the default object ToString runs instead. A null
        /// Value throws NullReferenceException here.
        /// </summary>
        public new string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Each inbound conversion boxes the argument unchanged, so the runtime type of Value is
        /// exactly the source type; assigning the int 5, for example, stores a boxed int.
        /// </summary>
        public static implicit operator xData(string Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(bool Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(sbyte Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(byte Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(short Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(ushort Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(int Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(uint Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(long Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(ulong Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(float Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(double Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(decimal Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(Dictionary<string, xData> Value)
        {
            return new xData(Value);
        }

        public static implicit operator xData(List<xData> Value)
        {
            return new xData(Value);
        }







        /// <summary>
        /// Goes through the xData-specific ToString, so any content converts, e.g. a boxed 5
        /// becomes "5"; a null xData throws NullReferenceException.
        /// </summary>
        public static implicit operator string(xData Object)
        {
            return Object.ToString();
        }

        /// <summary>
        /// The outbound conversions unbox, which needs the exact stored type: an xData made from
        /// the int 5 converts to int, but converting it to long throws InvalidCastException rather
        /// than widening.
        /// </summary>
        public static implicit operator bool(xData Object)
        {
            return (bool)Object.Value;
        }

        public static implicit operator sbyte(xData Object)
        {
            return (sbyte)Object.Value;
        }

        public static implicit operator byte(xData Object)
        {
            return (byte)Object.Value;
        }

        public static implicit operator short(xData Object)
        {
            return (short)Object.Value;
        }

        public static implicit operator ushort(xData Object)
        {
            return (ushort)Object.Value;
        }

        public static implicit operator int(xData Object)
        {
            return (int)Object.Value;
        }

        public static implicit operator uint(xData Object)
        {
            return (uint)Object.Value;
        }

        public static implicit operator long(xData Object)
        {
            return (long)Object.Value;
        }

        public static implicit operator ulong(xData Object)
        {
            return (ulong)Object.Value;
        }

        public static implicit operator float(xData Object)
        {
            return (float)Object.Value;
        }

        public static implicit operator double(xData Object)
        {
            return (double)Object.Value;
        }

        public static implicit operator decimal(xData Object)
        {
            return (decimal)Object.Value;
        }

        /// <summary>
        /// A reference cast, so the caller gets the very collection that was wrapped, and changes
        /// made through it show in the xData too.
        /// </summary>
        public static implicit operator Dictionary<string, xData>(xData Object)
        {
            return (Dictionary<string, xData>)Object.Value;
        }

        public static implicit operator List<xData>(xData Object)
        {
            return (List<xData>)Object.Value;
        }
    }

    /// <summary>
    /// Base holder for a single column value; each typed subclass hides Value with a strongly typed
    /// property over the same RealValue field.
    /// </summary>
    public class xDataObject
    {
        /// <summary>
        /// Static and shared by every holder; it is tested at each get and set rather than fixed
        /// per instance, so a value is read back under whatever setting holds at read time, not the
        /// one in force when it was written.
        /// </summary>
        public static bool UseXOR = true;

        /// <summary>
        /// Holds the value in stored form: the result of the xXor helper when UseXOR was set at
        /// write time, otherwise the value as given.
        /// </summary>
        protected object RealValue;

        /// <summary>
        /// Set to true by every Value setter; constructors assign it after the value so that the
        /// caller's flag is what remains.
        /// </summary>
        public bool Modify;

        /// <summary>
        /// Builds the typed holder whose class equals Type exactly, so a subclass of, say, xDataInt
        /// is not matched and falls through to the plain xDataObject at the end. A Value already of
        /// the target primitive type is unboxed directly; anything else goes through Convert, and
        /// any exception there yields that type's default.
        /// </summary>
        public static xDataObject CreateDataObject(Type Type, object Value, bool Modify)
        {
            if (Type == typeof(xDataBool))
            {
                bool BoolValue;
                if (Value is bool)
                {
                    BoolValue = (bool)Value;
                }
                else
                {
                    try
                    {
                        // Convert.ToBoolean accepts strings such as "True" or "false" and numbers,
                        // where nonzero is true; text such as "yes" throws FormatException and
                        // becomes false.
                        BoolValue = Convert.ToBoolean(Value);
                    }
                    catch
                    {
                        BoolValue = false;
                    }
                }
                return new xDataBool(BoolValue, Modify);
            }
            else if (Type == typeof(xDataSByte))
            {
                sbyte SByteValue;
                if (Value is sbyte)
                {
                    SByteValue = (sbyte)Value;
                }
                else
                {
                    try
                    {
                        SByteValue = Convert.ToSByte(Value);
                    }
                    catch
                    {
                        SByteValue = 0;
                    }
                }
                return new xDataSByte(SByteValue, Modify);
            }
            else if (Type == typeof(xDataByte))
            {
                byte ByteValue;
                if (Value is byte)
                {
                    ByteValue = (byte)Value;
                }
                else
                {
                    try
                    {
                        // Out-of-range input throws OverflowException and lands in the catch: a
                        // Value of 300 gives 0, not a wrapped byte.
                        ByteValue = Convert.ToByte(Value);
                    }
                    catch
                    {
                        ByteValue = 0;
                    }
                }
                return new xDataByte(ByteValue, Modify);
            }
            else if (Type == typeof(xDataShort))
            {
                short Int16Value;
                if (Value is short)
                {
                    Int16Value = (short)Value;
                }
                else
                {
                    try
                    {
                        Int16Value = Convert.ToInt16(Value);
                    }
                    catch
                    {
                        Int16Value = 0;
                    }
                }
                return new xDataShort(Int16Value, Modify);
            }
            else if (Type == typeof(xDataUShort))
            {
                ushort UInt16Value;
                if (Value is ushort)
                {
                    UInt16Value = (ushort)Value;
                }
                else
                {
                    try
                    {
                        UInt16Value = Convert.ToUInt16(Value);
                    }
                    catch
                    {
                        UInt16Value = 0;
                    }
                }
                return new xDataUShort(UInt16Value, Modify);
            }
            else if (Type == typeof(xDataInt))
            {
                int Int32Value;
                if (Value is int)
                {
                    Int32Value = (int)Value;
                }
                else
                {
                    try
                    {
                        // Example: "42" converts to 42, "abc" throws FormatException and gives 0,
                        // and the double 2.5 is rounded to the even neighbour, giving 2.
                        Int32Value = Convert.ToInt32(Value);
                    }
                    catch
                    {
                        Int32Value = 0;
                    }
                }
                return new xDataInt(Int32Value, Modify);
            }
            else if (Type == typeof(xDataUInt))
            {
                uint UInt32Value;
                if (Value is uint)
                {
                    UInt32Value = (uint)Value;
                }
                else
                {
                    try
                    {
                        UInt32Value = Convert.ToUInt32(Value);
                    }
                    catch
                    {
                        UInt32Value = 0;
                    }
                }
                return new xDataUInt(UInt32Value, Modify);
            }
            else if (Type == typeof(xDataLong))
            {
                long Int64Value;
                if (Value is long)
                {
                    Int64Value = (long)Value;
                }
                else
                {
                    try
                    {
                        Int64Value = Convert.ToInt64(Value);
                    }
                    catch
                    {
                        Int64Value = 0;
                    }
                }
                return new xDataLong(Int64Value, Modify);
            }
            else if (Type == typeof(xDataULong))
            {
                ulong UInt64Value;
                if (Value is ulong)
                {
                    UInt64Value = (ulong)Value;
                }
                else
                {
                    try
                    {
                        UInt64Value = Convert.ToUInt64(Value);
                    }
                    catch
                    {
                        UInt64Value = 0;
                    }
                }
                return new xDataULong(UInt64Value, Modify);
            }
            else if (Type == typeof(xDataFloat))
            {
                float FloatValue;
                if (Value is float)
                {
                    FloatValue = (float)Value;
                }
                else
                {
                    try
                    {
                        // String input is parsed with the current culture, so the same text can
                        // convert differently, or fail and give 0, on machines with different
                        // number formats.
                        FloatValue = Convert.ToSingle(Value);
                    }
                    catch
                    {
                        FloatValue = 0.0f;
                    }
                }
                return new xDataFloat(FloatValue, Modify);
            }
            else if (Type == typeof(xDataDouble))
            {
                double DoubleValue;
                if (Value is double)
                {
                    DoubleValue = (double)Value;
                }
                else
                {
                    try
                    {
                        DoubleValue = Convert.ToDouble(Value);
                    }
                    catch
                    {
                        DoubleValue = 0.0d;
                    }
                }
                return new xDataDouble(DoubleValue, Modify);
            }
            else if (Type == typeof(xDataDecimal))
            {
                decimal DecimalValue;
                if (Value is decimal)
                {
                    DecimalValue = (decimal)Value;
                }
                else
                {
                    try
                    {
                        DecimalValue = Convert.ToDecimal(Value);
                    }
                    catch
                    {
                        DecimalValue = 0;
                    }
                }
                return new xDataDecimal(DecimalValue, Modify);
            }
            else if (Type == typeof(xDataDateTime))
            {
                // Starts at default(DateTime) so that a failed conversion still leaves a defined
                // value.
                DateTime DateTimeValue = new DateTime();
                if (Value is DateTime)
                {
                    DateTimeValue = ((DateTime)Value);
                }
                // Runs even when Value is already a DateTime; Convert.ToDateTime returns such a
                // value unchanged, and on failure the earlier value stays, so an unparsable string
                // yields default(DateTime).
                try
                {
                    DateTimeValue = Convert.ToDateTime(Value);
                }
                catch
                {
                }
                return new xDataDateTime(DateTimeValue, Modify);
            }
            else if (Type == typeof(xDataString))
            {
                string StringValue;
                // A string is kept as is; other values go through Convert.ToString, and only an
                // exception there sets null.
                if (Value is string)
                {
                    StringValue = (string)Value;
                }
                else
                {
                    try
                    {
                        StringValue = Convert.ToString(Value);
                    }
                    catch
                    {
                        StringValue = null;
                    }
                }
                return new xDataString(StringValue, Modify);
            }
            // Fallback for any Type not listed above: the raw value goes into a plain xDataObject
            // without any conversion.
            return new xDataObject(Value, Modify);
        }

        /// <summary>
        /// Lets subclasses construct without running the base Value setter, so they fill RealValue
        /// through their own typed property instead.
        /// </summary>
        protected xDataObject() { }

        /// <summary>
        /// Value is assigned first, which sets Modify to true, and only then is Modify set from the
        /// argument; swapping the two lines would always leave Modify true.
        /// </summary>
        public xDataObject(object Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        /// <summary>
        /// The untyped view of RealValue. On a subclass instance referenced as xDataObject, this
        /// property runs rather than the subclass one, so it passes RealValue through
        /// xXorObject.XOR, not through the subclass's own helper.
        /// </summary>
        public object Value
        {
            get
            {
                if (UseXOR) return xXorObject.XOR(RealValue);
                return RealValue;
            }

            set
            {
                // Any assignment, even of an equal value, marks the holder modified.
                RealValue = UseXOR ? xXorObject.XOR(value) : value;
                this.Modify = true;
            }
        }

        /// <summary>
        /// Formats whatever the base Value getter returns, so it follows the UseXOR setting at call
        /// time.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Inbound conversions always build the matching typed subclass with Modify true, so the
        /// value counts as a fresh change; xDataObject d = 7, for example, gives an xDataInt.
        /// </summary>
        public static implicit operator xDataObject(string Value)
        {
            return new xDataString(Value, true);
        }

        public static implicit operator xDataObject(bool Value)
        {
            return new xDataBool(Value, true);
        }

        public static implicit operator xDataObject(sbyte Value)
        {
            return new xDataSByte(Value, true);
        }

        public static implicit operator xDataObject(byte Value)
        {
            return new xDataByte(Value, true);
        }

        public static implicit operator xDataObject(short Value)
        {
            return new xDataShort(Value, true);
        }

        public static implicit operator xDataObject(ushort Value)
        {
            return new xDataUShort(Value, true);
        }

        public static implicit operator xDataObject(int Value)
        {
            return new xDataInt(Value, true);
        }

        public static implicit operator xDataObject(uint Value)
        {
            return new xDataUInt(Value, true);
        }

        public static implicit operator xDataObject(long Value)
        {
            return new xDataLong(Value, true);
        }

        public static implicit operator xDataObject(ulong Value)
        {
            return new xDataULong(Value, true);
        }

        public static implicit operator xDataObject(float Value)
        {
            return new xDataFloat(Value, true);
        }

        public static implicit operator xDataObject(double Value)
        {
            return new xDataDouble(Value, true);
        }

        public static implicit operator xDataObject(DateTime Value)
        {
            return new xDataDateTime(Value, true);
        }

        public static implicit operator xDataObject(decimal Value)
        {
            return new xDataDecimal(Value, true);
        }





        /// <summary>
        /// A null holder converts to null; otherwise the subclass ToString runs, because ToString
        /// is overridden here.
        /// </summary>
        public static implicit operator string(xDataObject Data)
        {
            if (Data == null) return null;
            return Data.ToString();
        }

        /// <summary>
        /// The outbound conversions map a null holder to the type's default and otherwise unbox
        /// what the base Value getter returns, which must be exactly the target type or the cast
        /// throws InvalidCastException.
        /// </summary>
        public static implicit operator bool(xDataObject Data)
        {
            if (Data == null) return false;
            return (bool)Data.Value;
        }

        public static implicit operator sbyte(xDataObject Data)
        {
            if (Data == null) return 0;
            return (sbyte)Data.Value;
        }

        public static implicit operator byte(xDataObject Data)
        {
            if (Data == null) return 0;
            return (byte)Data.Value;
        }

        public static implicit operator short(xDataObject Data)
        {
            if (Data == null) return 0;
            return (short)Data.Value;
        }

        public static implicit operator ushort(xDataObject Data)
        {
            if (Data == null) return 0;
            return (ushort)Data.Value;
        }

        public static implicit operator int(xDataObject Data)
        {
            if (Data == null) return 0;
            return (int)Data.Value;
        }

        public static implicit operator uint(xDataObject Data)
        {
            if (Data == null) return 0;
            return (uint)Data.Value;
        }

        public static implicit operator long(xDataObject Data)
        {
            if (Data == null) return 0;
            return (long)Data.Value;
        }

        public static implicit operator ulong(xDataObject Data)
        {
            if (Data == null) return 0;
            return (ulong)Data.Value;
        }

        public static implicit operator float(xDataObject Data)
        {
            if (Data == null) return 0.0f;
            return (float)Data.Value;
        }

        public static implicit operator double(xDataObject Data)
        {
            if (Data == null) return 0.0;
            return (double)Data.Value;
        }

        public static implicit operator DateTime(xDataObject Data)
        {
            if (Data == null) return new DateTime();
            return (DateTime)Data.Value;
        }

        public static implicit operator decimal(xDataObject Data)
        {
            if (Data == null) return 0;
            return (decimal)Data.Value;
        }

        /// <summary>
        /// Picks a length string for the column: an xDataLengthAttribute on the holder's runtime
        /// class wins; otherwise the runtime type of the base Value selects a fixed string.
        /// </summary>
        public string GetDBLength()
        {
            string Length = null;

            xDataLengthAttribute LengthAttribute = xDataLengthAttribute.GetAttribute(GetType());
            if (LengthAttribute != null)
            {
                Length = LengthAttribute.Length;
            }
            else
            {
                // Value is read once so that all of the type tests below see the same object.
                object Temp = Value;
                if (Temp is bool)
                {
                    return "1";// bit   1
                }
                else if ((Temp is sbyte) || (Temp is byte))
                {
                    return "4";  // tinyint 1
                }
                else if ((Temp is short) || (Temp is ushort))
                {
                    return "6"; //        smallint 2
                }
                else if ((Temp is int) || (Temp is uint))
                {
                    return "11"; //   int   4
                }
                else if ((Temp is long) || (Temp is ulong))
                {
                    return "20"; // bigint  8
                }
                else if ((Temp is float))
                {
                    // Float, double and DateTime return the empty string, which is not null and so
                    // passes the check below without throwing.
                    return "";
                }
                else if ((Temp is double))
                {
                    return "";
                }
                else if ((Temp is DateTime))
                {
                    return "";
                }
                else if ((Temp is decimal))
                {
                    return "20,4";
                }
                else if ((Temp is string))
                {
                    // Example: an xDataString without a length attribute holding "abc" gets "32",
                    // whatever the length of its text.
                    return "32";
                }
            }

            // Null is left only when an attribute carried a null Length, or when no attribute
            // exists and the value matched none of the listed types, a null value included; the
            // exception message then carries the value.
            if (Length == null)
            {
                throw new xException("Value=" + Value);
            }

            return Length;
        }
    }

    /// <summary>
    /// Bool holder whose Value stores and returns the bool as is, with no xXor step even while
    /// UseXOR is set.
    /// </summary>
    public class xDataBool : xDataObject
    {
        public xDataBool(bool Value, bool Modify)
        {
            // Assigns the typed Value, not the base one; Modify is set afterwards for the same
            // reason as in the base constructor.
            this.Value = Value;
            this.Modify = Modify;
        }

        public new bool Value
        {
            get
            {
                return (bool)RealValue;
            }

            set
            {
                RealValue = value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataBool(bool Value)
        {
            return new xDataBool(Value, true);
        }



        /// <summary>
        /// A null holder converts to false.
        /// </summary>
        public static implicit operator bool(xDataBool Data)
        {
            if (Data == null) return false;
            return Data.Value;
        }


    }

    /// <summary>
    /// Byte holder that passes values through xXorByte.XOR on set and on get while UseXOR is true.
    /// </summary>
    public class xDataByte : xDataObject
    {
        public xDataByte(byte Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new byte Value
        {
            get
            {
                // The UseXOR test runs on each read, so reads agree with writes only while the
                // flag keeps the setting it had when the value was stored.
                if (UseXOR) return xXorByte.XOR((byte)RealValue);
                return (byte)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorByte.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataByte(byte Value)
        {
            return new xDataByte(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator byte(xDataByte Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// DateTime holder stored as is, with no xXor step whatever UseXOR says.
    /// </summary>
    public class xDataDateTime : xDataObject
    {
        public xDataDateTime(DateTime Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new DateTime Value
        {
            get
            {
                return (DateTime)RealValue;
            }

            set
            {
                RealValue = value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataDateTime(DateTime Value)
        {
            return new xDataDateTime(Value, true);
        }



        /// <summary>
        /// A null holder converts to default(DateTime).
        /// </summary>
        public static implicit operator DateTime(xDataDateTime Data)
        {
            if (Data == null) return new DateTime();
            return Data.Value;
        }


    }

    /// <summary>
    /// Decimal holder that passes values through xXorDecimal.XOR on set and get while UseXOR is
    /// true.
    /// </summary>
    public class xDataDecimal : xDataObject
    {
        public xDataDecimal(decimal Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new decimal Value
        {
            get
            {
                if (UseXOR) return xXorDecimal.XOR((decimal)RealValue);
                return (decimal)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorDecimal.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataDecimal(decimal Value)
        {
            return new xDataDecimal(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator decimal(xDataDecimal Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Double holder whose typed Value goes through xXorDouble.XOR while UseXOR is true.
    /// </summary>
    public class xDataDouble : xDataObject
    {
        public xDataDouble(double Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new double Value
        {
            get
            {
                if (UseXOR) return xXorDouble.XOR((double)RealValue);
                return (double)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorDouble.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataDouble(double Value)
        {
            return new xDataDouble(Value, true);
        }



        public static implicit operator double(xDataDouble Data)
        {
            // A null holder converts to 0.0.
            if (Data == null) return 0.0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Float holder whose typed Value goes through xXorFloat.XOR while UseXOR is true.
    /// </summary>
    public class xDataFloat : xDataObject
    {
        public xDataFloat(float Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new float Value
        {
            get
            {
                if (UseXOR) return xXorFloat.XOR((float)RealValue);
                return (float)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorFloat.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataFloat(float Value)
        {
            return new xDataFloat(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.0f.
        /// </summary>
        public static implicit operator float(xDataFloat Data)
        {
            if (Data == null) return 0.0f;
            return Data.Value;
        }


    }

    /// <summary>
    /// Int holder whose typed Value goes through xXorInt.XOR while UseXOR is true.
    /// </summary>
    public class xDataInt : xDataObject
    {
        public xDataInt(int Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new int Value
        {
            get
            {
                if (UseXOR) return xXorInt.XOR((int)RealValue);
                return (int)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorInt.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        /// <summary>
        /// xDataInt x = 5 runs the constructor with Modify true, so the new holder already counts
        /// as changed.
        /// </summary>
        public static implicit operator xDataInt(int Value)
        {
            return new xDataInt(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator int(xDataInt Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Long holder whose typed Value goes through xXorLong.XOR while UseXOR is true.
    /// </summary>
    public class xDataLong : xDataObject
    {
        public xDataLong(long Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new long Value
        {
            get
            {
                if (UseXOR) return xXorLong.XOR((long)RealValue);
                return (long)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorLong.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataLong(long Value)
        {
            return new xDataLong(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator long(xDataLong Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Sbyte holder whose typed Value goes through xXorSByte.XOR while UseXOR is true.
    /// </summary>
    public class xDataSByte : xDataObject
    {
        public xDataSByte(sbyte Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new sbyte Value
        {
            get
            {
                if (UseXOR) return xXorSByte.XOR((sbyte)RealValue);
                return (sbyte)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorSByte.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataSByte(sbyte Value)
        {
            return new xDataSByte(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator sbyte(xDataSByte Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Short holder whose typed Value goes through xXorShort.XOR while UseXOR is true.
    /// </summary>
    public class xDataShort : xDataObject
    {
        public xDataShort(short Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new short Value
        {
            get
            {
                if (UseXOR) return xXorShort.XOR((short)RealValue);
                return (short)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorShort.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataShort(short Value)
        {
            return new xDataShort(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator short(xDataShort Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// String holder stored as is, with no xXor step; it can hold null, for example when
    /// CreateDataObject's catch path ran.
    /// </summary>
    public class xDataString : xDataObject
    {
        public xDataString(string Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new string Value
        {
            get
            {
                return (string)RealValue;
            }

            set
            {
                RealValue = value;
                this.Modify = true;
            }
        }

        /// <summary>
        /// Calls ToString on the held string, so a holder containing null throws
        /// NullReferenceException here.
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataString(string Value)
        {
            return new xDataString(Value, true);
        }



        /// <summary>
        /// Returns the held string directly without calling ToString, so a holder containing null
        /// converts to null instead of throwing.
        /// </summary>
        public static implicit operator string(xDataString Data)
        {
            if (Data == null) return null;
            return Data.Value;
        }


    }

    /// <summary>
    /// Uint holder whose typed Value goes through xXorUInt.XOR while UseXOR is true.
    /// </summary>
    public class xDataUInt : xDataObject
    {
        public xDataUInt(uint Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new uint Value
        {
            get
            {
                if (UseXOR) return xXorUInt.XOR((uint)RealValue);
                return (uint)RealValue;
            }

            // Private setter: outside code cannot change the typed value after construction, so
            // only the constructor and the inbound conversion create values.
            private set
            {
                RealValue = UseXOR ? xXorUInt.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataUInt(uint Value)
        {
            return new xDataUInt(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator uint(xDataUInt Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Ulong holder whose typed Value goes through xXorULong.XOR while UseXOR is true.
    /// </summary>
    public class xDataULong : xDataObject
    {
        public xDataULong(ulong Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new ulong Value
        {
            get
            {
                if (UseXOR) return xXorULong.XOR((ulong)RealValue);
                return (ulong)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorULong.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataULong(ulong Value)
        {
            return new xDataULong(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator ulong(xDataULong Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }

    /// <summary>
    /// Ushort holder whose typed Value goes through xXorUShort.XOR while UseXOR is true.
    /// </summary>
    public class xDataUShort : xDataObject
    {
        public xDataUShort(ushort Value, bool Modify)
        {
            this.Value = Value;
            this.Modify = Modify;
        }

        public new ushort Value
        {
            get
            {
                if (UseXOR) return xXorUShort.XOR((ushort)RealValue);
                return (ushort)RealValue;
            }

            set
            {
                RealValue = UseXOR ? xXorUShort.XOR(value) : value;
                this.Modify = true;
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }



        public static implicit operator xDataUShort(ushort Value)
        {
            return new xDataUShort(Value, true);
        }



        /// <summary>
        /// A null holder converts to 0.
        /// </summary>
        public static implicit operator ushort(xDataUShort Data)
        {
            if (Data == null) return 0;
            return Data.Value;
        }


    }
}
