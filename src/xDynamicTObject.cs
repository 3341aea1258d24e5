using System;
using System.Linq;
using System.Reflection;

namespace AlsaVik
{
    /// <summary>
    /// The public instance fields of a class whose type is T or derives from it, by name, in the
    /// order they are declared.
    /// </summary>
    public class xDynamicTObject<T> : xObject where T : class
    {
        public Type Type { get; private set; }
        public string[] Keys { get; private set; }
        public FieldInfo[] FInfos { get; private set; }

        public xDynamicTObject()
        {
            Type = GetType();
            FInfos = Type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(Info => typeof(T).IsAssignableFrom(Info.FieldType)).OrderBy(Info => Info.MetadataToken).ToArray();
            Keys = FInfos.Select(Info => Info.Name).ToArray();
        }

        /// <summary>
        /// Read from the fields on each call, so a field that was replaced is seen.
        /// </summary>
        public T[] Values
        {
            get { return FInfos.Select(Info => (T)Info.GetValue(this)).ToArray(); }
        }

        public T this[string Key]
        {
            get
            {
                int Index = Array.IndexOf(Keys, Key);
                return Index < 0 ? null : (T)FInfos[Index].GetValue(this);
            }
            set
            {
                int Index = Array.IndexOf(Keys, Key);
                if (Index >= 0) FInfos[Index].SetValue(this, value);
            }
        }
    }
}
