using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlsaVik
{
    /// <summary>
    /// xActionObject 구현
    /// </summary>
    public class xActionObject : xMonoBehaviour
    {
        /// <summary>
        /// 입력 활성화/비활성화
        /// </summary>
        public static bool ActiveInput = true;
        /// <summary>
        /// xActionObject 검색용 목록
        /// </summary>
        protected static Dictionary<string, GameObject> ActionObjects = new Dictionary<string, GameObject>();

        /// <summary>
        /// ActionObjects에 자신의 이름과 게임오브젝트를 추가시키기...
        /// </summary>
        public virtual void Awake()
        {
            // When two objects share a name, the first one registered wins, and later ones are not
            // findable by that name.
            if (ActionObjects.ContainsKey(name) == false) { ActionObjects[name] = gameObject; }
        }

        /// <summary>
        /// ActionObjects에서 자신의 게임오브젝트를 제거시키기...
        /// </summary>
        void OnDestroy()
        {
            // The entry is removed only when it is this object's, so destroying a duplicate-named
            // object keeps the entry that belongs to the first object.
            if (ActionObjects.ContainsKey(name) && ActionObjects[name] == gameObject) { ActionObjects.Remove(name); }
        }

        /// <summary>
        /// ActionObjects에서 오브젝트 호출하여 리턴
        /// </summary>
        public static GameObject GetActionObject(string Name)
        {
            if (ActionObjects.ContainsKey(Name)) { return ActionObjects[Name]; }
            return null;
        }
        /// <summary>
        /// ActionObjects에서 오브젝트의 컴포넌트 호출하여 리턴
        /// </summary>
        public static T GetActionComponent<T>(string Name)
        {
            GameObject Obj = GetActionObject(Name);
            if (Obj == null) { return default(T); }
            // The component is looked up by the short type name, so two types with the same name
            // in different namespaces cannot be told apart.
            return (T)(object)Obj.GetComponent(typeof(T).Name);
        }

        /// <summary>
        /// 해당 액션 오브젝트의 함수가 실행되는 차이부분을 강제적으로 리턴시킴...
        /// </summary>
        public virtual void OnClick()
        {
            // The warning is logged even when input is inactive, since it comes before the check.
            Warning("주의사항 : 이 함수는 반드시 상속하여 사용한다.");
            if (ActiveInput == false) { return; }
        }

        /// <summary>
        /// 다양한 값 형식의 1과 2의 값이 true 또는 false를 리턴시킴...
        /// </summary>
        public bool Equal(bool Value1, bool Value2) { return Value1.Equals(Value2); }
        public bool Equal(sbyte Value1, sbyte Value2) { return Value1.Equals(Value2); }
        public bool Equal(byte Value1, byte Value2) { return Value1.Equals(Value2); }
        public bool Equal(short Value1, short Value2) { return Value1.Equals(Value2); }
        public bool Equal(ushort Value1, ushort Value2) { return Value1.Equals(Value2); }
        public bool Equal(int Value1, int Value2) { return Value1.Equals(Value2); }
        public bool Equal(uint Value1, uint Value2) { return Value1.Equals(Value2); }
        public bool Equal(long Value1, long Value2) { return Value1.Equals(Value2); }
        public bool Equal(ulong Value1, ulong Value2) { return Value1.Equals(Value2); }
        public bool Equal(float Value1, float Value2) { return Value1.Equals(Value2); }
        public bool Equal(double Value1, double Value2) { return Value1.Equals(Value2); }
        /// <summary>
        /// A null Value1 throws here instead of returning false.
        /// </summary>
        public bool Equal(string Value1, string Value2) { return Value1.Equals(Value2); }
        public bool Equal(Enum Value1, Enum Value2) { return Value1.Equals(Value2); }
        public bool Equal(Color Value1, Color Value2) { return Value1.Equals(Value2); }
        public bool Equal(Rect Value1, Rect Value2) { return Value1.Equals(Value2); }
        public bool Equal(Vector2 Value1, Vector2 Value2) { return Value1.Equals(Value2); }
        public bool Equal(Vector3 Value1, Vector3 Value2) { return Value1.Equals(Value2); }
        public bool Equal(Vector4 Value1, Vector4 Value2) { return Value1.Equals(Value2); }
        public bool Equal(Bounds Value1, Bounds Value2) { return Value1.Equals(Value2); }
        /// <summary>
        /// AnimationCurve is a reference type, so a null Value1 throws.
        /// </summary>
        public bool Equal(AnimationCurve Value1, AnimationCurve Value2) { return Value1.Equals(Value2); }

        /// <summary>
        /// Index에 해당 되는 레벨 선택
        /// </summary>
        public void LoadLevel(int Index)
        {
            Application.LoadLevel(Index);
        }

        /// <summary>
        /// Name에 해당 되는 레벨 선택
        /// </summary>
        public void LoadLevel(string Name)
        {
            Application.LoadLevel(Name);
        }

        /// <summary>
        /// URL에 해당 되는 URL 시스템 메시지 할당 브라우져 창열기
        /// </summary>
        public void OpenURL(string URL)
        {
            Application.OpenURL(URL);
        }

        /// <summary>
        /// 어플리케이션 시스템 메시지 종료
        /// </summary>
        public void Quit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Key에 해당되는 쿠키에 Value를 문자 형식으로 사용자 로컬 파일로 저장
        /// </summary>
        public void SaveLocalString(string Key, string Value)
        {
            PlayerPrefs.SetString(Key, Value);
        }

        /// <summary>
        /// Key에 해당되는 쿠키에 Value를 수치 형식으로 사용자 로컬 파일로 저장
        /// </summary>
        public void SaveLocalInt(string Key, int Value)
        {
            PlayerPrefs.SetInt(Key, Value);
        }

        /// <summary>
        /// Key에 해당되는 쿠키에 Value를 부동소수 형식으로 사용자 로컬 파일로 저장
        /// </summary>
        public void SaveLocalFloat(string Key, float Value)
        {
            PlayerPrefs.SetFloat(Key, Value);
        }

        /// <summary>
        /// Key에 해당되는 쿠키 값을 문자 형식으로 사용자 로컬 파일로부터 로드하여 리턴
        /// </summary>
        public string LoadLocalString(string Key)
        {
            return PlayerPrefs.GetString(Key);
        }

        /// <summary>
        /// Key에 해당되는 쿠키 값을 수치 형식으로 사용자 로컬 파일로부터 로드하여 리턴
        /// </summary>
        public int LoadLocalInt(string Key)
        {
            return PlayerPrefs.GetInt(Key);
        }

        /// <summary>
        /// Key에 해당되는 쿠키 값을 부동소수 형식으로 사용자 로컬 파일로부터 로드하여 리턴
        /// </summary>
        public float LoadLocalFloat(string Key)
        {
            return PlayerPrefs.GetFloat(Key);
        }

        ///<summary>
        /// Key에 해당되는 쿠키가 Value 형식의 값과 일치하면 Success 실행, 그렇지 않으면 Fail 실행
        /// </summary>
        public void IsLocalData(string Key, string Value, xAction Success, xAction Fail)
        {
            // A missing key reads as an empty string, so an empty Value matches when no data is
            // saved.
            EnableAction(PlayerPrefs.GetString(Key) == Value, Success, Fail);
        }

        /// <summary>
        /// State 값이 true이면 TrueAction 실행, 그렇지 않으면 FalseAction 실행
        /// </summary>
        public void EnableAction(bool State, xAction TrueAction, xAction FalseAction)
        {
            if (State)
            {
                // The action component is enabled before activation so its OnEnable runs when the
                // object becomes active.
                if (TrueAction != null) { TrueAction.enabled = true; TrueAction.gameObject.SetActive(true); }
                if (FalseAction != null) { FalseAction.gameObject.SetActive(false); }
            }
            else
            {
                if (TrueAction != null) { TrueAction.gameObject.SetActive(false); }
                if (FalseAction != null) { FalseAction.enabled = true; FalseAction.gameObject.SetActive(true); }
            }
        }
        /// <summary>
        /// 자신의 게임오브젝트에 게임오브젝트를 추가
        /// </summary>
        public virtual GameObject AddItem(GameObject Item)
        {
            return AddItem(Item, Item.name);
        }
        /// <summary>
        /// 자신의 게임오브젝트에 게임오브젝트를 추가
        /// </summary>
        public virtual GameObject AddItem(GameObject Item, string ItemName)
        {
            return AddItem(gameObject, Item, ItemName);
        }
        /// <summary>
        /// Parent에 게임오브젝트를 추가
        /// </summary>
        public virtual GameObject AddItem(GameObject Parent, GameObject Item, string ItemName)
        {
            // Falling back to Item.name keeps the prefab's name rather than the clone's.
            if (ItemName == null || ItemName.Length == 0) { ItemName = Item.name; }
            return CreateChild(Parent, Item, ItemName);
        }

        /// <summary>
        /// 자신의 게임오브젝트로부터 자식 게임오브젝트들 제거
        /// </summary>
        public virtual void RemoveItems()
        {
            RemoveItems(gameObject);
        }
        /// <summary>
        /// Target으로부터 자식 게임오브젝트들 제거
        /// </summary>
        public virtual void RemoveItems(GameObject Target)
        {
            // Iterating from the last child down keeps the indices valid while children are
            // detached.
            for (int i = Target.transform.childCount - 1; i >= 0; i--)
            {
                Transform Child = Target.transform.GetChild(i);
                // Destroy is deferred to the end of the frame, so the child is unparented first so
                // that it stops counting as a child right away.
                Child.transform.parent = null;
                GameObject.Destroy(Child.gameObject);
            }
        }

        /// <summary>
        /// 자신의 게임오브젝트로부터 자식 게임오브젝트들 제거
        /// </summary>
        /// <param name="ItemName">자식 게임오브젝트 이름</param>
        public virtual void RemoveItem(string ItemName)
        {
            RemoveItem(gameObject, ItemName);
        }
        /// <summary>
        /// Target으로부터 자식 게임오브젝트들 제거
        /// </summary>
        /// <param name="ItemName">자식 게임오브젝트 이름</param>
        public virtual void RemoveItem(GameObject Target, string ItemName)
        {
            // Each removed child is unparented first, which lets FindChild find the next child
            // with the same name. Without that step the loop would never end, because Destroy is
            // deferred.
            for (Transform Child = Target.transform.FindChild(ItemName); Child != null; Child = Target.transform.FindChild(ItemName))
            {
                Child.transform.parent = null;
                GameObject.Destroy(Child.gameObject);
            }
        }
    }
}
