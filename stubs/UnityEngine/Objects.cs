// Stand-in for Unity's object model (UnityEngine is not rebuilt here): GameObjects, components,
// transforms and behaviours with the lifecycle calls that Unity makes, driven by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string mName;
        internal bool destroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (!(obj is null)) Engine.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!(obj is null)) obj.DestroyNow(); }
        /// <summary>
        /// Unless a class overrides Clone, the object is copied with MemberwiseClone, so
        /// instantiating a component gives a detached copy that still points at the same
        /// GameObject. Unity instead clones the component's whole GameObject and returns the
        /// matching component of the copy.
        /// </summary>
        public static Object Instantiate(Object original) { return original.Clone(); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject Go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(Go is null)) Go.keepOnLoad = true;
        }

        internal virtual void DestroyNow() { destroyed = true; }
        internal virtual Object Clone() { Object Copy = (Object)MemberwiseClone(); Copy.destroyed = false; return Copy; }

        /// <summary>As in Unity, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool mActiveSelf = true;
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type Type in components) AddComponent(Type);
        }

        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy { get { return !destroyed && mActiveSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool Was = activeInHierarchy;
            mActiveSelf = value;
            if (Was != activeInHierarchy) Engine.ActivationChanged(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component Component = (Component)Activator.CreateInstance(type, true);
            Component.gameObject = this;
            components.Add(Component);
            if (activeInHierarchy) Engine.Awaken(Component);
            return Component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>()
        {
            // Children are searched whether they are active or not. Unity's
            // GetComponentsInChildren without arguments skips inactive objects.
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool Received = false;
            foreach (MonoBehaviour Behaviour in components.OfType<MonoBehaviour>().ToArray())
                Received |= Engine.Call(Behaviour, methodName);
            if (!Received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Component Component in components.ToArray()) if (!(Component is Transform)) Component.DestroyNow();
            foreach (Transform Child in transform.children.ToArray()) Child.gameObject.DestroyNow();
            transform.parent = null;
            destroyed = transform.destroyed = true;
            Engine.objects.Remove(this);
        }

        internal override Object Clone() { return CloneTree(null, name + "(Clone)"); }

        /// <summary>
        /// Copies the object, its components' public fields and its children while the copy is
        /// inactive, then activates it so that the copies wake as Unity's do.
        /// </summary>
        GameObject CloneTree(Transform Parent, string Name)
        {
            GameObject Copy = new GameObject(Name);
            Copy.mActiveSelf = false;
            Copy.layer = layer;
            Copy.transform.parent = Parent;
            Copy.transform.localPosition = transform.localPosition;
            Copy.transform.localRotation = transform.localRotation;
            Copy.transform.localScale = transform.localScale;
            foreach (Component Component in components.Where(c => !(c is Transform)))
            {
                Component New = Copy.AddComponent(Component.GetType());
                // Only public fields that are not readonly are copied, and reference types are
                // copied by reference. Unity clones through serialization, so it also copies
                // private fields marked SerializeField and makes new copies of serialized lists
                // and arrays.
                for (Type Type = Component.GetType(); Type != typeof(Component); Type = Type.BaseType)
                    foreach (FieldInfo Field in Type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                        if (!Field.IsInitOnly) Field.SetValue(New, Field.GetValue(Component));
                if (Component is Behaviour) ((Behaviour)New).enabledValue = ((Behaviour)Component).enabledValue;
            }
            foreach (Transform Child in transform.children) Child.gameObject.CloneTree(Copy.transform, Child.name);
            if (Parent is null) Copy.SetActive(mActiveSelf);
            else Copy.mActiveSelf = mActiveSelf;
            return Copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            MonoBehaviour Behaviour = this as MonoBehaviour;
            if (Behaviour != null && Behaviour.awoken)
            {
                Engine.Disable(Behaviour);
                Engine.Call(Behaviour, "OnDestroy");
            }
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Transform : Component
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (!(mParent is null)) mParent.children.Remove(this);
                // The local position is kept, so the world position moves with the new parent.
                // Unity's parent setter keeps the world position instead.
                mParent = value;
                if (!(value is null)) value.children.Add(this);
            }
        }

        /// <summary>The parent's position plus localPosition; rotation and scale are not applied.</summary>
        public Vector3 position
        {
            get { return mParent is null ? localPosition : mParent.position + localPosition; }
            set { localPosition = mParent is null ? value : value - mParent.position; }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// This matches a direct child's name only. Unity's Find and FindChild also accept a path
        /// such as "a/b".
        /// </summary>
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                MonoBehaviour Behaviour = this as MonoBehaviour;
                if (Behaviour != null && Behaviour.awoken && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Enable(Behaviour); else Engine.Disable(Behaviour);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine Coroutine = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(Coroutine);
            Coroutine.Step();
            return Coroutine;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invoke { owner = this, method = methodName, next = Engine.Clock + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A running routine: null or a number waits a frame, WaitForSeconds that long, a WWW until it
    /// is done, another Coroutine until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        object mWait;
        float mResumeTime;
        int mResumeFrame;

        internal bool Ready
        {
            get
            {
                if (mWait is WaitForSeconds) return Engine.Clock >= mResumeTime;
                if (mWait is WWW) return ((WWW)mWait).isDone;
                if (mWait is Coroutine) return ((Coroutine)mWait).done;
                return Time.frameCount >= mResumeFrame;
            }
        }

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e);
                return;
            }
            mWait = routine.Current;
            mResumeFrame = Time.frameCount + 1;
            if (mWait is WaitForSeconds) mResumeTime = Engine.Clock + ((WaitForSeconds)mWait).seconds;
        }
    }
}
