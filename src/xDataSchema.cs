/*
 * Derives a table schema from a row class through reflection. Field attributes mark index
 * membership, the primary key and auto-increment, and a class-level attribute can fix a column's
 * length. xSchemaTable creates a throwaway instance of the row type, walks its keys, field infos
 * and values in step, builds one xDataColumn per key and groups indexed columns by key name.
 * GetPrimaryKey then joins the names of the primary columns.
 */
using System;
using System.Text;
using System.Reflection;
using System.Linq;
using System.ComponentModel;

namespace AlsaVik
{
    /// <summary>
    /// Fields sharing a KeyName end up in one index group in xSchemaTable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class xDataIndexKeyAttribute : Attribute
    {
        public string KeyName;

        public xDataIndexKeyAttribute(string KeyName)
        {
            this.KeyName = KeyName;
        }

        /// <summary>
        /// Returns the first matching attribute, derived ones included, or null; so a field marked
        /// with the primary-key attribute also counts as an index key named "Primary".
        /// </summary>
        public static xDataIndexKeyAttribute GetAttribute(FieldInfo Info)
        {
            foreach (object Attribute in Info.GetCustomAttributes(true))
            {
                if (Attribute is xDataIndexKeyAttribute)
                {
                    return (xDataIndexKeyAttribute)Attribute;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Fixes the key name to "Primary", the name GetPrimaryKey looks up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class xDataPrimaryKeyAttribute : xDataIndexKeyAttribute
    {
        public xDataPrimaryKeyAttribute()
            : base("Primary")
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class xDataAutoIncrementAttribute : Attribute
    {

        public xDataAutoIncrementAttribute()
        {
        }

        public static xDataAutoIncrementAttribute GetAttribute(FieldInfo Info)
        {
            foreach (object Attribute in Info.GetCustomAttributes(true))
            {
                if (Attribute is xDataAutoIncrementAttribute)
                {
                    return (xDataAutoIncrementAttribute)Attribute;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Length is kept as text so that composite forms such as "20,4" fit; the int overload only
    /// formats the number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class xDataLengthAttribute : Attribute
    {
        public string Length { get; private set; }

        public xDataLengthAttribute(string Length)
        {
            this.Length = Length;
        }

        public xDataLengthAttribute(int Length)
        {
            this.Length = Length.ToString();
        }

        /// <summary>
        /// Searches a Type, not a field, so GetDBLength, which passes the holder's runtime class,
        /// finds it only on that class.
        /// </summary>
        public static xDataLengthAttribute GetAttribute(Type Type)
        {
            foreach (object Attribute in Type.GetCustomAttributes(true))
            {
                if (Attribute is xDataLengthAttribute)
                {
                    return (xDataLengthAttribute)Attribute;
                }
            }
            return null;
        }
    }


    public class xDataColumn : xObject
    {
        public string Name { get; private set; }


        public Type DataType { get; private set; }

        public string Length { get; private set; }

        public xDataObject DefaultValue { get; private set; }

        public bool AutoIncrement { get; set; }


        /// <summary>
        /// DataType comes from the runtime class of the default value, e.g. xDataInt; a null
        /// DefaultValue throws NullReferenceException.
        /// </summary>
        public xDataColumn(string Name, string Length, xDataObject DefaultValue, bool AutoIncrement)
        {
            this.Name = Name;
            this.DataType = DefaultValue.GetType();
            this.Length = Length;
            this.DefaultValue = DefaultValue;
            this.AutoIncrement = AutoIncrement;

        }
    }

    public class xDataRow : xDynamicTObject<xDataObject>
    {

        public enum eState
        {
            Select,
            Insert,
            Delete,
            Update,
        }

        public eState State;

        /// <summary>
        /// Base constructors run first, so the loop sees the values already set up and clears
        /// Modify on each of them; the row's starting values therefore do not count as changes.
        /// </summary>
        public xDataRow()
        {
            foreach (xDataObject Object in Values)
            {
                Object.Modify = false;
            }
        }
    }

    public class xSchemaTable<T> : xObject
    {
        public string Name { get; set; }

        public xDictionary<string, xDataColumn> Columns { get; private set; }

        public xDictionary<string, xDictionary<string, xDataColumn>> IndexKeys { get; private set; }

        public xDictionary<string, xDataColumn> PrimaryKey { get; private set; }


        /// <summary>
        /// With no argument the schema is built by reflection; with one, the name is copied and the
        /// columns and key dictionaries are shared with that table rather than copied.
        /// </summary>
        public xSchemaTable(xSchemaTable<T> SchemaTable = null)
        {
            if (SchemaTable == null)
            {
                IndexKeys = new xDictionary<string, xDictionary<string, xDataColumn>>();
                Columns = new xDictionary<string, xDataColumn>();

                // T needs a public parameterless constructor and must be an xDataRow, or the cast
                // throws InvalidCastException; the cast goes through object because T is
                // unconstrained.
                T Instance = (T)Activator.CreateInstance(typeof(T));
                xDataRow DataRow = (xDataRow)(object)Instance;
                DataRow.State = xDataRow.eState.Select;

                Name = DataRow.Type.Name;

                // Keys, FInfos and Values are read at the same index i, so they must stay aligned
                // one to one.
                for (int i = 0; i < DataRow.Keys.Length; i++)
                {
                    string Key = DataRow.Keys[i];

                    xDataAutoIncrementAttribute AutoIncrement = xDataAutoIncrementAttribute.GetAttribute(DataRow.FInfos[i]);
                    xDataIndexKeyAttribute IndexKey = xDataIndexKeyAttribute.GetAttribute(DataRow.FInfos[i]);

                    xDataColumn Column = new xDataColumn(Key, DataRow.Values[i].GetDBLength(), DataRow.Values[i], AutoIncrement != null);
                    if (IndexKey != null)
                    {
                        xDictionary<string, xDataColumn> IndexKeyDictionary = IndexKeys[IndexKey.KeyName];
                        // The first column for a key name creates its group; if its attribute is
                        // the primary-key one, that group also becomes PrimaryKey.
                        if (IndexKeyDictionary == null)
                        {
                            IndexKeyDictionary = new xDictionary<string, xDataColumn>();

                            if (IndexKey is xDataPrimaryKeyAttribute) PrimaryKey = IndexKeyDictionary;

                            IndexKeys[IndexKey.KeyName] = IndexKeyDictionary;
                        }
                        IndexKeyDictionary[Key] = Column;
                    }
                    Columns[Key] = Column;
                }
            }
            else
            {
                this.Name = SchemaTable.Name;
                this.Columns = SchemaTable.Columns;
                this.IndexKeys = SchemaTable.IndexKeys;
                this.PrimaryKey = SchemaTable.PrimaryKey;
            }
        }

        /// <summary>
        /// Example: primary columns Id and Code give "Id.Code"; a single primary column gives just
        /// its name.
        /// </summary>
        public string GetPrimaryKey()
        {
            int Index = 0;
            StringBuilder Result = new StringBuilder();
            foreach (xDataColumn Column in IndexKeys["Primary"].Values)
            {
                if (Index > 0) Result.Append('.');
                Result.Append(Column.Name);
                Index++;
            }

            return Result.ToString();
        }
    }
}
