using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlsaVik
{
    /// <summary>
    /// xAction 과 xActionParam 구현
    /// </summary>
    [Serializable]
    public class xAction : xMonoBehaviour
    {
        /// <summary>
        /// 어떤 조건에 액션이 발생되게 할 것인지 지정
        /// </summary>
        public enum eType 
        { 
            /// <summary>
            /// OnClick 이벤트 발생시 (잠시후...)
            /// </summary>
            OnClick, 
            /// <summary>
            /// OnSelected 이벤트 발생시 (잠시후...)
            /// </summary>
            OnSelect, 
            /// <summary>
            /// OnHover 이벤트 발생시 (잠시후...)
            /// </summary>
            OnHover, 
            /// <summary>
            /// Awake 함수 실행시 시 (잠시후...)
            /// </summary>
            OnAwake, 
            /// <summary>
            /// Start 함수 실행시 (잠시후...)
            /// </summary>
            OnStart, 
            /// <summary>
            /// OnDestroy 함수 실행시 (잠시후...)
            /// </summary>
            OnDestroy, 
            /// <summary>
            /// OnEnable 함수 실행시 함수 실행시 (잠시후...)
            /// </summary>
            OnEnable, 
            /// <summary>
            /// OnDisable 함수 실행시 (잠시후...)
            /// </summary>
            OnDisable, 
            /// <summary>
            /// OnTriggerEnter 함수 실행시 (잠시후...)
            /// </summary>
            OnTriggerEnter, 
            /// <summary>
            /// OnTimer 이벤트 발생시 (잠시후...)
            /// </summary>
            OnTimer 
        }

        /// <summary>
        /// 타이틀
        /// </summary>
        public string Title;
        /// <summary>
        /// 액션 이벤트일 때 cycle(1/time) Hz 주기로 반복
        /// </summary>
        public float Cycle = 1;
        /// <summary>
        /// 어떤 조건에 액션이 발생되게 할 것인지 지정
        /// </summary>
        public eType Type;
        /// <summary>
        /// 파라메터 정보
        /// </summary>
        public List<xActionParam> Params = new List<xActionParam>();

        void Awake() { OnAction(eType.OnAwake); }
        void Start() { OnAction(eType.OnStart); }
        void OnEnable() 
        {
            OnAction(eType.OnEnable); 
            // The first call comes one Cycle after enabling and then repeats every Cycle seconds.
            // With Cycle = 1, that is once a second.
            if (Type == eType.OnTimer) { InvokeRepeating("OnTimer", Cycle, Cycle); }
        }
        void OnDisable() 
        {
            OnAction(eType.OnDisable);
            if (Type == eType.OnTimer) { CancelInvoke("OnTimer"); }
        }
        void OnDestroy() { OnAction(eType.OnDestroy); }
        void OnTriggerEnter(Collider Other) { OnAction(eType.OnTriggerEnter); }
        /// <summary>
        /// Input-driven triggers are ignored while xActionObject.ActiveInput is false, but timer
        /// and lifecycle triggers still fire.
        /// </summary>
        void OnClick() { if (xActionObject.ActiveInput == false) { return; } OnAction(eType.OnClick); }
        void OnSelect() { if (xActionObject.ActiveInput == false) { return; } OnAction(eType.OnSelect); }
        void OnHover() { if (xActionObject.ActiveInput == false) { return; } OnAction(eType.OnHover); }
        void OnTimer() { OnAction(eType.OnTimer); }

        /// <summary>
        /// In the editor, a freshly reset OnEnable action starts disabled and waits for
        /// EnableAction to turn it on.
        /// </summary>
        void Reset() { if (Type == eType.OnEnable) { enabled = false; } }
        /// <summary>
        /// OnAction 실행시키기
        /// </summary>
        public void OnAction(eType Type)
        {
            if (this.Type == Type)
            {
                foreach(xActionParam Param in Params) { Param.OnAction(this); }
                // OnEnable actions disable the component after they run, so they fire once per
                // enable, and a later EnableAction can fire them again.
                if (Type == eType.OnEnable) { DoDisable(); }
            }
        }
        void DoDisable() 
        {
            enabled = false;
        }
    }
}
