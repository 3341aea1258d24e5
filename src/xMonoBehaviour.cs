using System;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

namespace AlsaVik
{
    /// <summary>
    /// xMonoBehaviour 게임에서 공통으로 사용하는 대부분의 코드 구현
    /// </summary>
    public class xMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// 접근하고자 하는 함수나 변수나 컴포넌트를 대괄호를 통한 문자 자체로 해당 변수,함수,컴포넌트, 기타 등등에 접근 가능함
        /// 예) Change("IsVoice", false); <==> [ "IsVoice" ] = false;
        /// </summary>
        public object this[string Name]
        {
            get { return GetValue(Name); }
            set { SetValue(Name, value); }
        }

        public static List<string> LogList = new List<string>();

        /// <summary>
        /// 접근하고자 하는 함수나 변수나 컴포넌트를 이름을 통한 문자 자체로 해당 변수,함수,컴포넌트, 기타 등등에 접근 가능함
        /// 예) Change("IsVoice", false);
        /// </summary>
        public object GetValue(string Name)
        {
            try
            {
                // Only public instance fields are found. Properties, methods, components and
                // unknown names all give null.
                return GetType().GetField(Name).GetValue(this);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 접근하고자 하는 함수나 변수나 컴포넌트를 이름을 통한 문자 자체로 해당 변수,함수,컴포넌트, 기타 등등에 접근 가능함
        /// 예) Change("IsVoice", false);
        /// </summary>
        public void SetValue(string Name, object Value)
        {
            try
            {
                // Unknown names and values of the wrong type are ignored without any error.
                GetType().GetField(Name).SetValue(this, Value);
            }
            catch { }
        }
        /// <summary>
        /// 접근하고자 하는 함수나 변수나 컴포넌트를 이름을 통한 문자 자체로 해당 변수,함수,컴포넌트, 기타 등등에 문자로 리턴
        /// 예) ToString("IsVoice", false);
        /// </summary>
        public string GetValueString(string Name)
        {
            try
            {
                return GetValue(Name).ToString();
            }
            catch
            {
                return null;
            }
        }

        string LogToString(params object[] Values)
        {
            StringBuilder Sb = new StringBuilder();
            // Frame 2 skips LogToString and the Log, Warning or Error wrapper, so it names the
            // method that called the wrapper. Calling LogToString from any other depth names
            // the wrong method.
            Sb.AppendFormat("[{0}] [{1}] [{2}] ", gameObject.name, GetType().Name, new StackTrace(false).GetFrame(2).GetMethod().Name);
            int i = 0;
            foreach (object Value in Values)
            {
                if (i != 0) { Sb.Append(','); }
                Sb.Append(Value);
                i++;
            }
            if (xDebug.IsOutLog)
            {
                LogList.Add(Sb.ToString());
                // The shared list is capped at 1000 entries, dropping the oldest. It is static, so
                // all instances and scenes share it.
                if (LogList.Count > 1000) { LogList.RemoveAt(0); }
            }
            // When logging is off, nothing is recorded.
            return Sb.ToString();
        }

        protected virtual void SimpleLog(params object[] Values)
        {
            xDebug.Log(1000, LogToString(Values));
        }
        protected virtual void Log(params object[] Values)
        {
            xDebug.Log(3, LogToString(Values));
        }
        protected virtual void Warning(params object[] Values)
        {
            xDebug.LogWarning(3, LogToString(Values));
        }
        protected virtual void Error(params object[] Values)
        {
            xDebug.LogError(3, LogToString(Values));
        }

        /// <summary>
        /// 부모 게임 오브젝트에 자식 게임 오브젝트 생성과 게임오브젝트의 컴포넌트를 리턴
        /// </summary>
        /// <typeparam name="T">생성하고자 하는 게임오브젝트에 붙을 컴포넌트 형식</typeparam>
        /// <param name="Parent">부모 게임오브젝트</param>
        /// <param name="Name">생성하고자 하는 게임오브젝트 이름</param>
        /// <returns>게임오브젝트에 부착되어 있는 컴포넌트</returns>
        public static T CreateChild<T>(GameObject Parent, string Name) where T : Component
        {
            GameObject Child = new GameObject(Name, new Type[] { typeof(T) } );
            return AttachChild(Parent, Child).GetComponent<T>();
        }
        /// <summary>
        /// 부모 게임 오브젝트에 프리팹 게임오브젝트를 복사해서 자식 오브젝트 생성과 게임오브젝트의 컴포넌트를 리턴
        /// </summary>
        /// <typeparam name="T">생성하고자 하는 게임오브젝트에 붙을 컴포넌트 형식</typeparam>
        /// <param name="Parent">부모 게임오브젝트</param>
        /// <param name="Name">생성하고자 하는 게임오브젝트 이름</param>
        /// <param name="Prefab">복사할 프리팹 오브젝트</param>
        /// <returns>게임오브젝트에 부착되어 있는 컴포넌트</returns>
        public static T CreateChild<T>(GameObject Parent, GameObject Prefab, string Name = null) where T : Component
        {
            GameObject Child = CreateChild(Parent, Prefab, Name);
            return Child.GetComponent<T>();
        }
        /// <summary>
        /// 부모 게임 오브젝트에 프리팹 게임오브젝트를 복사해서 자식 오브젝트 생성
        /// </summary>
        /// <param name="Parent">부모 게임오브젝트</param>
        /// <param name="Prefab">복사할 프리팹 오브젝트</param>
        /// <param name="Name">생성하고자 하는 게임오브젝트 이름</param>
        /// <returns>게임오브젝트</returns>
        public static GameObject CreateChild(GameObject Parent, GameObject Prefab, string Name = null)
        {
            GameObject Child = (GameObject)UnityEngine.Object.Instantiate(Prefab);
            // A null or empty Name keeps the prefab's name instead of the "(Clone)" name Unity
            // gives the copy.
            Child.name = Name == null || Name.Length == 0 ? Prefab.name : Name;
            return AttachChild(Parent, Child);
        }
        /// <summary>
        /// 부모 게임 오브젝트에 자식 게임오브젝트 붙이기
        /// </summary>
        /// <param name="Parent">부모 게임오브젝트</param>
        /// <param name="Child">자식 게임오브젝트</param>
        /// <returns>자식 게임오브젝트</returns>
        public static GameObject AttachChild(GameObject Parent, GameObject Child)
        {
            Transform ChildTrans = Child.transform;
            // The local transform is reset after parenting, so the child sits at the parent's
            // origin with unit scale whatever the prefab's own values are.
            ChildTrans.parent = Parent.transform;
            ChildTrans.localPosition = Vector3.zero;
            ChildTrans.localRotation = Quaternion.identity;
            ChildTrans.localScale = Vector3.one;
            Child.layer = Parent.layer;
            return Child;
        }
    }
}
