/*
 * Describes one reflective call on a Unity object and runs it. The call is set up by a target
 * GameObject, optionally one of its components picked by type name and occurrence, a public method
 * or field chosen by a slash-separated key, and typed argument arrays indexed by parameter
 * position. GetMemberInfos builds a sorted, cached list of eligible members per type,
 * GetMemberInfo finds the entry whose key equals MemberName, and Initialize sizes the argument
 * arrays to that member. OnAction calls DoAction directly or after a delay. DoAction checks an
 * optional boolean condition from a sibling entry, substitutes linked results, invokes or assigns,
 * stores Return and then triggers Finish.
 */
using UnityEngine;
using System;
using Mosframe.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace AlsaVik
{
    [Serializable]
    public class xActionParam : xObject
    {
        // Info
        public string     Title           = "";
        /// <summary>
        /// When false, OnAction does nothing at all, so neither the call nor the Finish chain runs.
        /// </summary>
        public bool       Active          = true;
        public GameObject Target;
        /// <summary>
        /// Matched against the short type name (Type.Name) of each component on Target, not the
        /// full name with namespace.
        /// </summary>
        public string     ComponentName;
        /// <summary>
        /// Picks which match to use when several components share ComponentName, counting from 0 in
        /// GetComponents order.
        /// </summary>
        public int        ComponentNameIndex;
        /// <summary>
        /// Must equal one of the keys built by GetMemberInfos, such as Mover/SetSpeed/(Single);
        /// DoAction takes the segment after the first slash as the member name to look up.
        /// </summary>
        public string     MemberName;
        /// <summary>
        /// Seconds to wait before running; zero or negative runs the call immediately inside
        /// OnAction.
        /// </summary>
        public float      Delay;
        /// <summary>
        /// Index into the owning action's Params list; -1 means no condition, otherwise that
        /// entry's Return must be the boolean true or DoAction skips the call and Finish.
        /// </summary>
        public int        Condition       = -1;
        /// <summary>
        /// Started by DoAction after the call, including after a logged exception, but not after an
        /// early return.
        /// </summary>
        public xAction    Finish;

        // Params
        public bool[]           Booleans;
        /// <summary>
        /// Holds every integer width from sbyte to ulong, converted to and from int by GetParam and
        /// SetParam.
        /// </summary>
        public int[]            Int32s;
        /// <summary>
        /// Holds both float and double parameters, so doubles are kept only at float precision.
        /// </summary>
        public float[]          Singles;
        public string[]         Strings;
        public Enum[]           Enums;
        public Color[]          Colors;
        public Rect[]           Rects;
        public Vector2[]        Vector2s;
        public Vector3[]        Vector3s;
        public Vector4[]        Vector4s;
        public Bounds[]         Boundss;
        /// <summary>
        /// Initialize leaves these slots null rather than creating curves.
        /// </summary>
        public AnimationCurve[] AnimationCurves;
        /// <summary>
        /// Always sized to the parameter count by Initialize, so its length is what GetParams and
        /// GetParam treat as the number of arguments; it also holds values for parameters deriving
        /// from UnityEngine.Object.
        /// </summary>
        public UnityEngine.Object[] Objects;
        /// <summary>
        /// Per parameter, -1 uses the stored value; any other number is an index into the owning
        /// action's Params whose Return replaces that argument when DoAction runs.
        /// </summary>
        public int[]            Link;

        // Result
        public object              Return;
        /// <summary>
        /// Component resolved by GetMemberInfos; when null, calls and field writes go to the
        /// GameObject itself.
        /// </summary>
        public Component           Component;
        /// <summary>
        /// Shared across all instances and keyed by the full type name, so two types with the same
        /// Name in different namespaces keep their own member lists.
        /// </summary>
        static Dictionary<string, List<xMemberInfo>> MemberCache = new Dictionary<string, List<xMemberInfo>>();

        public xActionParam()
        {
        }

        /// <summary>
        /// Copies settings and argument arrays into new arrays; null or empty arrays in the source
        /// stay null here. Return and Component are not copied, so the copy resolves its component
        /// again by name and ComponentNameIndex.
        /// </summary>
        public xActionParam(xActionParam AParam)
        {
            // A null source leaves the field initializers in place: empty Title, Active true,
            // Condition -1 and all arrays null.
            if (AParam == null)
            {
                return;
            }
            Title          = AParam.Title;
            Active         = AParam.Active;
            // Target, Finish and the elements of Objects and AnimationCurves are references, so
            // the copy shares those objects with the source even though the arrays themselves are
            // new.
            Target         = AParam.Target;
            ComponentName  = AParam.ComponentName;
            ComponentNameIndex = AParam.ComponentNameIndex;
            MemberName     = AParam.MemberName;
            Delay          = AParam.Delay;
            Condition      = AParam.Condition;
            Finish         = AParam.Finish;

            if (AParam.Booleans != null && 0 < AParam.Booleans.Length)
            {
                Booleans = new bool[AParam.Booleans.Length];
                Array.Copy(AParam.Booleans, Booleans, Booleans.Length);
            }
            if (AParam.Int32s != null && 0 < AParam.Int32s.Length)
            {
                Int32s = new int[AParam.Int32s.Length];
                Array.Copy(AParam.Int32s, Int32s, Int32s.Length);
            }
            if (AParam.Singles != null && 0 < AParam.Singles.Length)
            {
                Singles = new float[AParam.Singles.Length];
                Array.Copy(AParam.Singles, Singles, Singles.Length);
            }
            if (AParam.Strings != null && 0 < AParam.Strings.Length)
            {
                Strings = new string[AParam.Strings.Length];
                Array.Copy(AParam.Strings, Strings, Strings.Length);
            }
            if (AParam.Enums != null && 0 < AParam.Enums.Length)
            {
                Enums = new Enum[AParam.Enums.Length];
                Array.Copy(AParam.Enums, Enums, Enums.Length);
            }
            if (AParam.Colors != null && 0 < AParam.Colors.Length)
            {
                Colors = new Color[AParam.Colors.Length];
                Array.Copy(AParam.Colors, Colors, Colors.Length);
            }
            if (AParam.Rects != null && 0 < AParam.Rects.Length)
            {
                Rects = new Rect[AParam.Rects.Length];
                Array.Copy(AParam.Rects, Rects, Rects.Length);
            }
            if (AParam.Vector2s != null && 0 < AParam.Vector2s.Length)
            {
                Vector2s = new Vector2[AParam.Vector2s.Length];
                Array.Copy(AParam.Vector2s, Vector2s, Vector2s.Length);
            }
            if (AParam.Vector3s != null && 0 < AParam.Vector3s.Length)
            {
                Vector3s = new Vector3[AParam.Vector3s.Length];
                Array.Copy(AParam.Vector3s, Vector3s, Vector3s.Length);
            }
            if (AParam.Vector4s != null && 0 < AParam.Vector4s.Length)
            {
                Vector4s = new Vector4[AParam.Vector4s.Length];
                Array.Copy(AParam.Vector4s, Vector4s, Vector4s.Length);
            }
            if (AParam.Boundss != null && 0 < AParam.Boundss.Length)
            {
                Boundss = new Bounds[AParam.Boundss.Length];
                Array.Copy(AParam.Boundss, Boundss, Boundss.Length);
            }
            if (AParam.AnimationCurves != null && 0 < AParam.AnimationCurves.Length)
            {
                AnimationCurves = new AnimationCurve[AParam.AnimationCurves.Length];
                Array.Copy(AParam.AnimationCurves, AnimationCurves, AnimationCurves.Length);
            }
            if (AParam.Objects != null && 0 < AParam.Objects.Length)
            {
                Objects = new UnityEngine.Object[AParam.Objects.Length];
                Array.Copy(AParam.Objects, Objects, Objects.Length);
            }
            if (AParam.Link != null && 0 < AParam.Link.Length)
            {
                Link = new int[AParam.Link.Length];
                Array.Copy(AParam.Link, Link, Link.Length);
            }
        }

        /// <summary>
        /// Reads and writes arguments by parameter position through GetParam and SetParam. A read
        /// outside the member's parameters gives null, while a write to a missing slot throws.
        /// </summary>
        public object this[int Index]
        {
            get
            {
                return GetParam(Index);
            }
            set
            {
                SetParam(Index, value);
            }
        }

        /// <summary>
        /// Rebuilds every argument array for the member named by MemberName, so it must run again
        /// after Target, ComponentName, ComponentNameIndex or MemberName change. Clearing first
        /// means values left from a previously selected member never survive. If the member cannot
        /// be found, every array stays null.
        /// </summary>
        public void Initialize()
        {
            Booleans        = null;
            Int32s          = null;
            Singles         = null;
            Strings         = null;
            Enums           = null;
            Colors          = null;
            Rects           = null;
            Vector2s        = null;
            Vector3s        = null;
            Vector4s        = null;
            Boundss         = null;
            AnimationCurves = null;
            Objects         = null;
            Link            = null;
            // The lookup goes through the cached member list, so Target and the component settings
            // must already be in place.
            xMemberInfo MInfo = GetMemberInfo();
            if (MInfo == null)
            {
                return;
            }
            if (MInfo.Info.MemberType == MemberTypes.Method)
            {
                // Objects and Link always get one slot per parameter, even when no parameter is a
                // UnityEngine.Object, because their lengths define the argument count used
                // elsewhere.
                ParameterInfo[] Parameters = (MInfo.Info as MethodInfo).GetParameters();
                if (Parameters != null)
                {
                    Objects = new UnityEngine.Object[Parameters.Length];
                    Link    = new int[Parameters.Length];
                    for (int i = 0; i < Link.Length; i++)
                    {
                        // -1 marks no link, so every argument starts out using its stored value.
                        Link[i] = -1;
                    }
                    // Typed arrays are created lazily, only for types that occur, but at the full
                    // parameter length so position i can be used directly. Example: for Foo(bool,
                    // string, bool), Booleans and Strings both get length 3, with Booleans[0],
                    // Booleans[2] and Strings[1] in use.
                    int Length = Parameters.Length;
                    for (int i = 0; i < Parameters.Length; i++)
                    {
                        Type PType = Parameters[i].ParameterType;
                        // Parameter types outside this chain, including UnityEngine.Object
                        // subclasses, get only their Objects slot, which already starts null.
                        if (PType == typeof(bool))
                        {
                            if (Booleans == null)
                            {
                                Booleans = new bool[Length];
                            }
                            // The values written here equal what a new array already holds; the
                            // writes mark which typed array owns position i.
                            Booleans[i] = false;
                        }
                        else if (PType == typeof(sbyte))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(byte))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(short))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(ushort))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(int))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(uint))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(long))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(ulong))
                        {
                            if (Int32s == null)
                            {
                                Int32s = new int[Length];
                            }
                            Int32s[i] = 0;
                        }
                        else if (PType == typeof(float))
                        {
                            if (Singles == null)
                            {
                                Singles = new float[Length];
                            }
                            Singles[i] = 0.0f;
                        }
                        else if (PType == typeof(double))
                        {
                            if (Singles == null)
                            {
                                Singles = new float[Length];
                            }
                            Singles[i] = 0.0f;
                        }
                        else if (PType == typeof(string))
                        {
                            if (Strings == null)
                            {
                                Strings = new string[Length];
                            }
                            Strings[i] = null;
                        }
                        else if (PType == typeof(Enum))
                        {
                            if (Enums == null)
                            {
                                Enums = new Enum[Length];
                            }
                            Enums[i] = null;
                        }
                        else if (PType == typeof(Color))
                        {
                            if (Colors == null)
                            {
                                Colors = new Color[Length];
                            }
                            Colors[i] = new Color();
                        }
                        else if (PType == typeof(Rect))
                        {
                            if (Rects == null)
                            {
                                Rects = new Rect[Length];
                            }
                            Rects[i] = new Rect();
                        }
                        else if (PType == typeof(Vector2))
                        {
                            if (Vector2s == null)
                            {
                                Vector2s = new Vector2[Length];
                            }
                            Vector2s[i] = new Vector2();
                        }
                        else if (PType == typeof(Vector3))
                        {
                            if (Vector3s == null)
                            {
                                Vector3s = new Vector3[Length];
                            }
                            Vector3s[i] = new Vector3();
                        }
                        else if (PType == typeof(Vector4))
                        {
                            if (Vector4s == null)
                            {
                                Vector4s = new Vector4[Length];
                            }
                            Vector4s[i] = new Vector4();
                        }
                        else if (PType == typeof(Bounds))
                        {
                            if (Boundss == null)
                            {
                                Boundss = new Bounds[Length];
                            }
                            Boundss[i] = new Bounds();
                        }
                        else if (PType == typeof(AnimationCurve))
                        {
                            if (AnimationCurves == null)
                            {
                                AnimationCurves = new AnimationCurve[Length];
                            }
                            AnimationCurves[i] = null;
                        }
                    }
                }
            }
            else if (MInfo.Info.MemberType == MemberTypes.Field)
            {
                // A field is treated as a one-argument member: the value to assign sits at
                // position 0 of the array matching the field type.
                FieldInfo Field = MInfo.Info as FieldInfo;
                Objects = new UnityEngine.Object[1];
                Link = new int[] { -1 };
                int Length = 1;
                Type PType = Field.FieldType;
                int NameIndex = 0;
                // These checks are separate ifs rather than an else chain, but each compares
                // against a different type, so at most one of them runs.
                if (PType == typeof(bool))
                {
                    if (Booleans == null)
                    {
                        Booleans = new bool[Length];
                    }
                    Booleans[NameIndex] = false;
                }
                if (PType == typeof(sbyte))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(byte))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(short))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(ushort))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(int))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(uint))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(long))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(ulong))
                {
                    if (Int32s == null)
                    {
                        Int32s = new int[Length];
                    }
                    Int32s[NameIndex] = 0;
                }
                if (PType == typeof(float))
                {
                    if (Singles == null)
                    {
                        Singles = new float[Length];
                    }
                    Singles[NameIndex] = 0.0f;
                }
                if (PType == typeof(double))
                {
                    if (Singles == null)
                    {
                        Singles = new float[Length];
                    }
                    Singles[NameIndex] = 0.0f;
                }
                if (PType == typeof(string))
                {
                    if (Strings == null)
                    {
                        Strings = new string[Length];
                    }
                    Strings[NameIndex] = null;
                }
                if (PType == typeof(Enum))
                {
                    if (Enums == null)
                    {
                        Enums = new Enum[Length];
                    }
                    Enums[NameIndex] = null;
                }
                if (PType == typeof(Color))
                {
                    if (Colors == null)
                    {
                        Colors = new Color[Length];
                    }
                    Colors[NameIndex] = new Color();
                }
                if (PType == typeof(Rect))
                {
                    if (Rects == null)
                    {
                        Rects = new Rect[Length];
                    }
                    Rects[NameIndex] = new Rect();
                }
                if (PType == typeof(Vector2))
                {
                    if (Vector2s == null)
                    {
                        Vector2s = new Vector2[Length];
                    }
                    Vector2s[NameIndex] = new Vector2();
                }
                if (PType == typeof(Vector3))
                {
                    if (Vector3s == null)
                    {
                        Vector3s = new Vector3[Length];
                    }
                    Vector3s[NameIndex] = new Vector3();
                }
                if (PType == typeof(Vector4))
                {
                    if (Vector4s == null)
                    {
                        Vector4s = new Vector4[Length];
                    }
                    Vector4s[NameIndex] = new Vector4();
                }
                if (PType == typeof(Bounds))
                {
                    if (Boundss == null)
                    {
                        Boundss = new Bounds[Length];
                    }
                    Boundss[NameIndex] = new Bounds();
                }
                if (PType == typeof(AnimationCurve))
                {
                    if (AnimationCurves == null)
                    {
                        AnimationCurves = new AnimationCurve[Length];
                    }
                    AnimationCurves[NameIndex] = null;
                }
            }
        }

        /// <summary>
        /// Lists the public instance and static members, including inherited ones, of the resolved
        /// component's type, or of the GameObject type when no component is set or found. The
        /// result is cached per type, and the method returns null when there is no Target.
        /// </summary>
        public List<xMemberInfo> GetMemberInfos()
        {
            if (Target == null)
            {
                return null;
            }
            Type Type = Target.GetType();
            // With ComponentName null, the GameObject's own members are listed.
            if (ComponentName != null)
            {
                // In the editor the component is looked up again on every call, so changes to the
                // component list are picked up. At runtime the scan happens only while Component
                // is null, and the found component is reused after that. If no component matches,
                // Component keeps its previous value.
                if (Application.isEditor || Component == null)
                {
                    int NameIndex = 0;
                    Component[] Components = Target.GetComponents<Component>();
                    // NameIndex counts the components with the same type name, so with components
                    // [A, B, A] and ComponentNameIndex 1 the second A is chosen.
                    foreach (Component Component in Components)
                    {
                        if (Component.GetType().Name == ComponentName)
                        {
                            if (NameIndex == ComponentNameIndex)
                            {
                                // this. is needed because the loop variable shadows the Component
                                // field.
                                this.Component = Component;
                            }
                            NameIndex++;
                        }
                    }
                }
                // If the lookup found nothing and Component is still null, the GameObject's type
                // is used even though ComponentName was set.
                if (Component != null)
                {
                    Type = Component.GetType();
                }
            }
            // The cache is static and never cleared, so the list built for a type on first use is
            // returned for that type for the rest of the run.
            string Key = Type.FullName;

            if (MemberCache.ContainsKey(Key))
            {
                return MemberCache[Key];
            }
            // Properties, events and nested types fall through both branches below and are
            // dropped, but property accessor methods such as get_X come back from GetMembers as
            // ordinary methods and can be listed.
            MemberInfo[]    MemberInfos = Type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            List<xMemberInfo> MInfos = new List<xMemberInfo>();
            foreach (var Info in MemberInfos)
            {
                // Keys have the form DeclaringType/Name for fields and
                // DeclaringType/Name/(ParamType,...) for methods, using short type names, so
                // overloads get distinct keys. Example: SetSpeed(float) declared on Mover gives
                // Mover/SetSpeed/(Single), and a parameterless Stop gives Mover/Stop/(null).
                StringBuilder MName = new StringBuilder();
                MName.Append(Info.DeclaringType.Name);
                MName.Append('/');
                MName.Append(Info.Name);
                if (Info.MemberType == MemberTypes.Method)
                {
                    bool Active = true;
                    MName.Append("/(");
                    int NameIndex = 0;
                    ParameterInfo[] Parameters = (Info as MethodInfo).GetParameters();
                    foreach (var Parameter in Parameters)
                    {
                        // A single unsupported parameter type drops the whole method from the
                        // list.
                        if (!IsActionParam(Parameter.ParameterType))
                        {
                            Active = false;
                            break;
                        }
                        if (0 < NameIndex)
                        {
                            MName.Append(',');
                        }
                        MName.Append(Parameter.ParameterType.Name);
                        NameIndex++;
                    }
                    if (Active)
                    {
                        if (NameIndex == 0)
                        {
                            MName.Append("null");
                        }
                        MName.Append(')');
                        // Methods with these names are left out even when their parameters
                        // qualify.
                        if (Info.Name.Equals("Initialize") == false &&
                            Info.Name.Equals("Reset"     ) == false &&
                            Info.Name.Equals("Awake"     ) == false &&
                            Info.Name.Equals("Start"     ) == false &&
                            Info.Name.Equals("Update"    ) == false &&
                            Info.Name.Equals("FixedUpdate") == false &&
                            Info.Name.Equals("LateUpdate") == false
                            )
                        {
                            xMemberInfo MInfo = new xMemberInfo();
                            MInfo.Info = Info;
                            MInfo.Name = MName.ToString();
                            MInfos.Add(MInfo);
                        }
                    }
                }
                else if (Info.MemberType == MemberTypes.Field)
                {
                    FieldInfo Field = Info as FieldInfo;
                    // Fields are listed only when their type passes IsActionParam.
                    if (IsActionParam(Field.FieldType))
                    {
                        xMemberInfo MInfo = new xMemberInfo();
                        MInfo.Info = Info;
                        MInfo.Name = MName.ToString();
                        MInfos.Add(MInfo);
                    }
                }
            }
            // Keys start with the declaring type, so sorting by key groups members by declaring
            // type and then by name.
            MInfos = MInfos.OrderBy(Item => Item.Name).ToList();
            return MemberCache[Key] = MInfos;
        }

        /// <summary>
        /// Linear search for the entry whose key equals MemberName exactly. Returns null when
        /// MemberName is null, no entry matches, or there is no Target.
        /// </summary>
        public xMemberInfo GetMemberInfo()
        {
            List<xMemberInfo> MemberInfos = GetMemberInfos();
            if (MemberInfos == null)
            {
                return null;
            }
            foreach (var MInfo in MemberInfos)
            {
                if (MInfo.Name == MemberName)
                {
                    return MInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the argument array for Invoke, one entry per Objects slot, each converted to its
        /// declared type by GetParam. Returns null when Objects is null or empty, which is the case
        /// for a method with no parameters.
        /// </summary>
        public object[] GetParams()
        {
            if (Objects == null || Objects.Length == 0)
            {
                return null;
            }
            object[] Result = new object[Objects.Length];
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i] = GetParam(i);
            }
            return Result;
        }

        /// <summary>
        /// Finds the declared type of parameter Index, or the field type where only Index 0 is
        /// valid. It then reads that position from the array for that type, converting integers and
        /// floats back to the declared width. Unsupported types give null. Any exception, such as a
        /// missing typed array, is swallowed and also yields null.
        /// </summary>
        public object GetParam(int Index)
        {
            try
            {
                if (Target == null)
                {
                    return null;
                }
                xMemberInfo MInfo = GetMemberInfo();
                if (MInfo == null)
                {
                    return null;
                }
                Type Type = null;
                if (MInfo.Info.MemberType == MemberTypes.Method)
                {
                    ParameterInfo[] Parameters = (MInfo.Info as MethodInfo).GetParameters();
                    if (Parameters == null)
                    {
                        return null;
                    }
                    if (Index < 0 || Parameters.Length <= Index)
                    {
                        return null;
                    }
                    Type = Parameters[Index].ParameterType;
                }
                else if (MInfo.Info.MemberType == MemberTypes.Field)
                {
                    Type = (MInfo.Info as FieldInfo).FieldType;
                    if (Index != 0)
                    {
                        return null;
                    }
                }
                // Objects bounds the index as well, since Initialize sized it to the parameter
                // count.
                if (Objects == null)
                {
                    return null;
                }
                if (Index < 0 || Objects.Length <= Index)
                {
                    return null;
                }
                // Integer widths are cast back from the shared int slot, so a ulong parameter
                // stored as 7 in Int32s comes back as a boxed ulong 7. A declared type matching no
                // branch falls through to null.
                if      (Type == typeof(bool        )) { return Booleans       [Index]; }
                else if (Type == typeof(sbyte       )) { return (sbyte       )Int32s         [Index]; }
                else if (Type == typeof(byte        )) { return (byte        )Int32s         [Index]; }
                else if (Type == typeof(short       )) { return (short       )Int32s         [Index]; }
                else if (Type == typeof(ushort      )) { return (ushort      )Int32s         [Index]; }
                else if (Type == typeof(int         )) { return              Int32s         [Index]; }
                else if (Type == typeof(uint        )) { return (uint        )Int32s         [Index]; }
                else if (Type == typeof(long        )) { return (long        )Int32s         [Index]; }
                else if (Type == typeof(ulong       )) { return (ulong       )Int32s         [Index]; }
                else if (Type == typeof(float       )) { return              Singles        [Index]; }
                else if (Type == typeof(double      )) { return (double      )Singles        [Index]; }
                else if (Type == typeof(string      )) { return              Strings        [Index]; }
                else if (Type == typeof(Enum        )) { return              Enums          [Index]; }
                else if (Type == typeof(Color       )) { return              Colors         [Index]; }
                else if (Type == typeof(Rect        )) { return              Rects          [Index]; }
                else if (Type == typeof(Vector2     )) { return              Vector2s       [Index]; }
                else if (Type == typeof(Vector3     )) { return              Vector3s       [Index]; }
                else if (Type == typeof(Vector4     )) { return              Vector4s       [Index]; }
                else if (Type == typeof(Bounds      )) { return              Boundss        [Index]; }
                else if (Type == typeof(AnimationCurve)) { return AnimationCurves      [Index]; }
                else if (Type.IsSubclassOf(typeof(UnityEngine.Object)))  { return              Objects        [Index]; }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Stores Value at position Index of the array chosen by Value's runtime type, not the
        /// member's declared type, so the value's type must match the parameter for GetParam to
        /// find it. A null Value is ignored. Index and the target array must already exist, as
        /// Initialize creates them, or this throws. uint, long, ulong and double are narrowed to
        /// int or float, so only values that fit survive unchanged.
        /// </summary>
        public void SetParam(int Index, object Value)
        {
            if (Value == null)
            {
                return;
            }
            Type Type = Value.GetType();
            // Any enum value matches the Enum branch through an is test. A value of an unlisted
            // type is ignored without error.
            if      (Type == typeof(bool        )) { Booleans       [Index] = (bool) Value;       }
            else if (Type == typeof(sbyte       )) { Int32s         [Index] = (sbyte)Value;       }
            else if (Type == typeof(byte        )) { Int32s         [Index] = (byte) Value;       }
            else if (Type == typeof(short       )) { Int32s         [Index] = (short)Value;       }
            else if (Type == typeof(ushort      )) { Int32s         [Index] = (ushort)Value;      }
            else if (Type == typeof(int         )) { Int32s         [Index] = (int)  Value;       }
            else if (Type == typeof(uint        )) { Int32s         [Index] = (int)(uint)Value;   }
            else if (Type == typeof(long        )) { Int32s         [Index] = (int)(long)Value;   }
            else if (Type == typeof(ulong       )) { Int32s         [Index] = (int)(ulong)Value;  }
            else if (Type == typeof(float       )) { Singles        [Index] = (float)Value;       }
            else if (Type == typeof(double      )) { Singles        [Index] = (float)(double)Value; }
            else if (Type == typeof(string      )) { Strings        [Index] = (string)Value;      }
            else if (Value is Enum             ) { Enums          [Index] = (Enum) Value;       }
            else if (Type == typeof(Color       )) { Colors         [Index] = (Color)Value;       }
            else if (Type == typeof(Rect        )) { Rects          [Index] = (Rect) Value;       }
            else if (Type == typeof(Vector2     )) { Vector2s       [Index] = (Vector2)Value;     }
            else if (Type == typeof(Vector3     )) { Vector3s       [Index] = (Vector3)Value;     }
            else if (Type == typeof(Vector4     )) { Vector4s       [Index] = (Vector4)Value;     }
            else if (Type == typeof(Bounds      )) { Boundss        [Index] = (Bounds) Value;     }
            else if (Type == typeof(AnimationCurve)) { AnimationCurves[Index] = (AnimationCurve)Value; }
            else if (Type.IsSubclassOf(typeof(UnityEngine.Object)))  { Objects        [Index] = (UnityEngine.Object)Value; }
        }

        /// <summary>
        /// Decides which parameter and field types an action can store: bool, every integer width,
        /// float, double, string, Enum, Color, Rect, Vector2, Vector3, Vector4, Bounds,
        /// AnimationCurve and types deriving from UnityEngine.Object. IsSubclassOf is strict, so a
        /// parameter declared as UnityEngine.Object itself returns false.
        /// </summary>
        public static bool IsActionParam(Type Type)
        {
            if (Type == typeof(bool))
            {
                return true;
            }
            if (Type == typeof(sbyte))
            {
                return true;
            }
            if (Type == typeof(byte))
            {
                return true;
            }
            if (Type == typeof(short))
            {
                return true;
            }
            if (Type == typeof(ushort))
            {
                return true;
            }
            if (Type == typeof(int))
            {
                return true;
            }
            if (Type == typeof(uint))
            {
                return true;
            }
            if (Type == typeof(long))
            {
                return true;
            }
            if (Type == typeof(ulong))
            {
                return true;
            }
            if (Type == typeof(float))
            {
                return true;
            }
            if (Type == typeof(double))
            {
                return true;
            }
            if (Type == typeof(string))
            {
                return true;
            }
            if (Type == typeof(Enum))
            {
                return true;
            }
            if (Type == typeof(Color))
            {
                return true;
            }
            if (Type == typeof(Rect))
            {
                return true;
            }
            if (Type == typeof(Vector2))
            {
                return true;
            }
            if (Type == typeof(Vector3))
            {
                return true;
            }
            if (Type == typeof(Vector4))
            {
                return true;
            }
            if (Type == typeof(Bounds))
            {
                return true;
            }
            if (Type == typeof(AnimationCurve))
            {
                return true;
            }
            if (Type.IsSubclassOf(typeof(UnityEngine.Object)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry point from the owning action. An inactive entry does nothing, a positive Delay
        /// defers DoAction through a coroutine started on Action, and otherwise DoAction runs at
        /// once.
        /// </summary>
        public void OnAction(xAction Action)
        {
            if (Active == false)
            {
                return;
            }
            if (Delay <= 0.0f)
            {
                DoAction(Action);
            }
            else
            {
                Action.StartCoroutine(OnDelayAction(Action));
            }
        }
        IEnumerator OnDelayAction(xAction Action)
        {
            // WaitForSeconds follows scaled time, so the wait stretches or pauses with
            // Time.timeScale.
            yield return new WaitForSeconds(Delay);
            DoAction(Action);
        }

        /// <summary>
        /// Runs the selected member on Component, or on Target when no component is resolved, then
        /// starts Finish. A missing Target, an unmet Condition or a MemberName without a slash
        /// returns early and skips Finish. An unknown member does nothing but still reaches Finish,
        /// and an exception is logged before Finish runs.
        /// </summary>
        void DoAction(xAction Action)
        {
            if (Target == null)
            {
                return;
            }
            try
            {
                if (Condition != -1)
                {
                    // An index past the end of the list skips the call, just like a false result.
                    if (Action.Params == null || Action.Params.Count <= Condition)
                    {
                        return;
                    }
                    object Return = Action.Params[Condition].Return;
                    // Only a boxed true passes; null, non-bool results and false all skip the
                    // call.
                    if ((Return is bool) == false || (bool)Return == false)
                    {
                        return;
                    }
                }
                xMemberInfo MInfo = GetMemberInfo();
                if (MInfo != null && MemberName != null)
                {
                    Return = null;
                    // Keys from GetMemberInfos start with the declaring type, so NameParts[1] is
                    // the member's own name.
                    String[] NameParts = MemberName.Split('/');
                    if (NameParts.Length < 2)
                    {
                        return;
                    }


                    if (MInfo.Info.MemberType == MemberTypes.Method)
                    {
                        // Looking the method up again by name and exact parameter types selects
                        // the right overload on the runtime type of the receiver.
                        Type[] Parameters = (MInfo.Info as MethodInfo).GetParameters().Select(Item=>Item.ParameterType).ToArray();
                        object[] Params = GetParams();
                        if (Link != null)
                        {
                            for (int i = 0; i < Link.Length; i++)
                            {
                                // A linked argument takes whatever Return the other entry holds at
                                // this moment, which is null if that entry has not run yet or its
                                // last call failed.
                                if (Link[i] != -1)
                                {
                                    Params[i] = Action.Params[Link[i]].Return;
                                }
                            }
                        }
                        if (Component == null)
                        {
                            Return = Target.GetType().GetMethod(NameParts[1], Parameters).Invoke(Target, Params);
                        }
                        else
                        {
                            Return = Component.GetType().GetMethod(NameParts[1], Parameters).Invoke(Component, Params);
                        }
                    }
                    else if (MInfo.Info.MemberType == MemberTypes.Field)
                    {
                        if (Component == null)
                        {
                            // The field receives the value at position 0, converted to the field
                            // type by GetParam.
                            Target.GetType().GetField(NameParts[1]).SetValue(Target, GetParam(0));
                        }
                        else
                        {
                            Component.GetType().GetField(NameParts[1]).SetValue(Component, GetParam(0));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from the lookup or from the invoked member, which Invoke wraps in
                // TargetInvocationException, are logged here instead of propagating.
                xDebug.Log(e);
            }
            // Reached after a completed call and after a logged exception alike.
            if (Finish != null)
            {
                Finish.OnAction(Finish.Type);
            }
        }

        /// <summary>
        /// Pairs a reflected member with its key; GetMemberInfo matches MemberName against Name.
        /// </summary>
        public class xMemberInfo
        {
            public MemberInfo Info;
            public String Name;
        }
    }
}
