using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace AlsaVik
{
    public class xUnityNetworkClient : xUnityNetwork
    {
        public enum eReqState
        {
            Idle,
            Requesting,
            Busy,
        }

        public const char A = '¡'; //Char 161 처리 블럭 (윈도우, 스트림 사용시 가능)
        public const char P = '¿'; //Char 191

        public static bool IsInitialize;
        public static string AccessToken;
        public static int SentBytes;
        public static int RecvBytes;
        public static ulong AccountCode;
        public static eReqState ReqState;   //갱도요청 상태 (큐만으론 처리가 불가능하여 정리)

        //리퀘스트 패킷 (초당 패킷 전송 갯수가 1이하이며, 전송이 불가능한 클라이언트라면 리퀘스트 큐를 사용해 일괄 처리한다.)
        public class RequestPacket
        {
            public Hashtable Params;
            public ActionCallback Callback;
        }
        public static Queue<RequestPacket> RequestQueue;

        //응답(리턴) 큐
        public static Queue<ActionCallback> ResponseQueue;

        //에러 처리기
        public static ErrorCallback Error;

        //최적화 처리부
        private static StringBuilder ParamSB;
        private static StringBuilder LogSB;

        //컴포넌트
        private static MonoBehaviour Component;

        //버전 체크 (v0 v1 v2 v3)
        public static uint GetVersion(byte v0, byte v1, byte v2, byte v3)
        {
            // Packs four bytes as the big-endian bytes of one uint, so versions compare
            // numerically; for example 1,2,3,4 gives 0x01020304 = 16909060. The shift on v0 runs
            // in int, but the cast back to uint keeps the bits for v0 of 128 or more.
            uint version = (uint)(v0 << 24) + (uint)(v1 << 16) + (uint)(v2 << 8) + v3;
            return version;
        }

        //초기화
        public static void Initialize(MonoBehaviour Component , ErrorCallback Error)
        {
            // Clears the ready flag first and sets it only after the request coroutine is running,
            // so IsInitialize stays false while the queues are being rebuilt.
            IsInitialize = false;
            AccessToken = "";
            SentBytes = 0;
            RecvBytes = 0;
            AccountCode = 0;
            ReqState = eReqState.Idle;

            // Replacing the queues drops any request or callback still pending from an earlier
            // Initialize.
            RequestQueue = new Queue<RequestPacket>();
            ResponseQueue = new Queue<ActionCallback>();

            //버퍼 초기화
            ParamSB = new StringBuilder();
            LogSB = new StringBuilder();
                        
            //에러핸들러, 컴포넌트 할당
            xUnityNetworkClient.Component = Component;
            xUnityNetworkClient.Error = Error;

            // The request pipeline lives on the given component, so disabling or destroying it
            // stops all batching.
            Component.StartCoroutine(RequestRoutine());
            IsInitialize = true;
        }

        //Send and Receive(동기화 요청)
        //파라미터에 다른 타입 데이터를 넣고 싶다면 따로 wwwForm을 받는 메서드와 같이 오버로딩 처리.
        protected static bool Request(Hashtable Params, ActionCallback Callback)
        {
            //모든 리퀘스트는 큐에저장됨
            //코루틴에서 큐를 가져가 헤이블을 보내준다... 응답받으면 큐에서 빼서 헤이블을 돌려줌
            //무조건 리퀘스트 큐의 버퍼량 까지만 처리! (그이상을 요구 할 수 없음!, 랩핑처리)
            if (RequestQueue.Count > MaxRequestingPacketCount)
            {
                Debug.LogWarning(string.Format("Warning : RequestQueue.Count({0}) > {1}", RequestQueue.Count, MaxRequestingPacketCount));
                return false;
            }

            // Every packet must carry an "a" entry; a missing one is refused here rather than when
            // the batch is built.
            if (Params == null || Params["a"] == null)
            {
                Debug.LogWarning("Warning : Params Error");
                return false;
            }

            RequestPacket Packet = new RequestPacket();
            Packet.Params = Params;
            Packet.Callback = Callback;

            RequestQueue.Enqueue(Packet);
            return true;
        }

        //요청 파이프라인 (리퀘스트가 1이하의 저사양 모바일에서는 여러개의 패킷을 묶어서 처리 하는 것이 중요하다)
        private static IEnumerator RequestRoutine()
        {
            while (true)
            {
                //상태가 다르거나 클라이언트 요청가능성이 큐에 없을경우 진행하지 않음
                if (ReqState == eReqState.Requesting || RequestQueue.Count == 0)
                {
                    yield return 0;
                    continue;
                }

                //매개변수 사전
                Hashtable Params = new Hashtable();

                //실제 전송할 스트림 버퍼
                string stream = "";

                //패킷 큐카운팅
                int qc = RequestQueue.Count;

                //버퍼 초기화
                ParamSB.Length = 0;

                //패킷 한개당 리스폰스 응답을 무조건 큐에 넣어 줌.
                if (qc > MaxRequestRetryCount)
                {
                    qc = MaxRequestRetryCount;
                }

                for (int i = 0; i < qc; i++)
                {
                    RequestPacket pk = RequestQueue.Dequeue();// 패킷을 큐에서 꺼낸다.

                    //패킷따기
                    if (i > 0)
                        ParamSB.Append(A);

                    // Only keys a and d to j are sent, always in this order; any other key in
                    // Params is dropped.
                    if (pk.Params.ContainsKey("a"))
                    { ParamSB.Append("a="); ParamSB.Append(pk.Params["a"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("d"))
                    { ParamSB.Append("d="); ParamSB.Append(pk.Params["d"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("e"))
                    { ParamSB.Append("e="); ParamSB.Append(pk.Params["e"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("f"))
                    { ParamSB.Append("f="); ParamSB.Append(pk.Params["f"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("g"))
                    { ParamSB.Append("g="); ParamSB.Append(pk.Params["g"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("h"))
                    { ParamSB.Append("h="); ParamSB.Append(pk.Params["h"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("i"))
                    { ParamSB.Append("i="); ParamSB.Append(pk.Params["i"]); ParamSB.Append(P); }
                    if (pk.Params.ContainsKey("j"))
                    { ParamSB.Append("j="); ParamSB.Append(pk.Params["j"]); ParamSB.Append(P); }

                    //응답이 있으면 액션 큐에 추가
                    ResponseQueue.Enqueue(pk.Callback);
                }

                Params["stream"] = stream = ParamSB.ToString();
                Params["c"] = AccountCode.ToString();

                //총 전송량
                SentBytes += Encoding.UTF8.GetByteCount(stream);
                // This loop has no yield, so it relies on DirectRequest setting ReqState to
                // Requesting at once. That stops a second batch being built in the same frame.
                DirectRequest(Params, null);
            }
        }

        //리쿼스트 전송
        private static void DirectRequest(Hashtable Params, ActionCallback DirectCallback)
        {
            Component.StartCoroutine(RequestAction(Params, DirectCallback));
        }

        //라이브 비동기 통신 (쿠폰,키값,DLC 대응!)
        private static IEnumerator RequestAction(Hashtable Params, ActionCallback DirectCallback)
        {
            // Set before the first yield so that RequestRoutine sees the busy state as soon as
            // StartCoroutine returns.
            ReqState = eReqState.Requesting;

            // Works on a copy, because the "stream" entry is trimmed as replies are handed out.
            Hashtable _Params = new Hashtable(Params);

            string Action = "";
            string ERROR = "";
            string ERRORMSG = "";

            //ErrorCode
            eErrorCode ErrorCode = eErrorCode.Success;

            //Retry횟수
            int RequestCount = 0;

            //요청 횟수만큼 반복 (반복문은 에러를 직접캐치 하지 않고, 조건문을 이용해 예외처리와 다음처리를 판별한다)
            for (RequestCount = 0; ; RequestCount++)
            {
                //Params["a"] 형태로 하려했기에 에러가 났었는데 stream을 보내지 않을경우 따로 확인해주는구문을 포함합니다.
                if (_Params.ContainsKey("stream"))
                {
                    Action = "stream";
                }
                else
                {
                    Action = (string)_Params["a"];
                }

                // A transport error never counts toward the retry limit. RequestCount goes back to
                // 0 and the send is retried every 2 seconds with no end, and Error is raised each
                // time.
                if (ERRORMSG.Length > 0)
                {
                    xDebug.Log("wwwErrorMessage : " + ERRORMSG + ", ReqCount : " + RequestCount);
                    Error((int)eErrorCode.WWW_ErrorReqFaild);
                    //Retry초기화
                    RequestCount = -1;
                    ERRORMSG = "";
                    //2초 딜레이후 재시도
                    yield return new WaitForSeconds(2.0f);
                    continue;
                }
                if (RequestCount > 0)
                {
                    if (DirectCallback != null && DirectCallback.Method != null)
                        xDebug.Log(string.Format("ReqCount===============================>{0}|{1}", RequestCount, DirectCallback.Method.Name));
                    else
                        xDebug.Log("ReqCount===============================>{0}" + RequestCount + ", Action : " + Action + ", ErrorMessage : " + ERROR);

                    // Only empty replies and exceptions reach this limit. When it is hit, the
                    // callbacks still waiting for this batch are dropped and ReqState goes back to
                    // Idle, so later requests are sent.
                    if (RequestCount >= MaxRequestRetryCount)
                    {
                        xDebug.LogError(string.Format("Recv[{0}] | {1} | {2}", RequestCount, Action, ERROR));
                        Error((int)eErrorCode.WWW_ReceiveRetryOverError);// RETRY 서버가 다운되었습니다.
                        ResponseQueue.Clear();
                        break;
                    }

                    //0.5초 딜레이후 재시도
                    yield return new WaitForSeconds(0.5f);
                }

                //Hashtable Params 파라미터를 Form변수에 대입합니다.
                WWWForm Form = new WWWForm();

                //로그를 최적화한다 (콜스택 계산량을 절약하여 실행성능을 향상시킨다)
                LogSB.Length = 0;
                LogSB.AppendFormat("Req : {0} (", Action);

                //파라미터 통신 및 암호화
                int c = 0;
                foreach (DictionaryEntry Entry in _Params)
                {
                    if (c > 0)
                        LogSB.Append(P);
                    LogSB.AppendFormat("{0}={1}", Entry.Key, Entry.Value);

                    //stream 키워즈는 암호화 처리를 한다.
                    if ((string)Entry.Key == "stream")
                        Form.AddField((string)Entry.Key, xCryptogram.EncryptString(Entry.Value.ToString(), AppIV, AppKey));
                    else
                        Form.AddField((string)Entry.Key, Entry.Value.ToString());

                    c++;
                }

                LogSB.Append(')');

                xDebug.Log(LogSB.ToString());

                #region 리얼 웹 요청
                //리얼 웹 요청
                //서버에 요청날린 시점에서의 시간 재기 시작합니다.
                float stime = Time.time;
                //웹리퀘스트에 Form을 추가해서 전송합니다.
                using (WWW www = new WWW(string.Format("{0}{1}", ServerURL, ServerURI), Form))
                {
                    yield return www;
                    while (!www.isDone)
                        yield return null;
                    float time = Time.time - stime;
                    #region Error Early
                    // The continue jumps to the loop step, so the next pass sees ERRORMSG set and
                    // takes the 2-second retry path.
                    if (www.error != null && www.error.Length > 0)
                    {
                        ErrorCode = eErrorCode.UnknownError;
                        ERROR = www.error;
                        ERRORMSG = www.error;
                        continue;
                    }
                    try
                    {
                        // Tells the error handler that a reply arrived and is being processed,
                        // even when nothing failed.
                        Error((int)eErrorCode.WWW_PacketProcessing);

                        string data = www.text;
                        xDebug.Log(string.Format("www.text : {0} : {1:f4}sec", data, time));

                        if (data == null || data.Length <= 0)
                        {
                            ErrorCode = eErrorCode.UnknownError;
                            ERROR = "www.text=0";
                            continue;
                        }

                        //데이터가 비어있지 않다면 처리 시작합니다.
                        data = xCryptogram.DecryptString(data, AppIV, AppKey);

                        // A reply that fails to decrypt is handled as a logout. No retry follows,
                        // and ReqState stays Requesting.
                        if (data == null || data.Length <= 0)
                        {
                            ErrorCode = eErrorCode.Logout;
                            ERROR = "error : Cryptogram.Decrypt";
                            Error((int)ErrorCode);
                            yield break;
                        }

                        //총 수신량
                        RecvBytes += Encoding.UTF8.GetByteCount(data);

                        //마지막 A 문자 이후를 제거합니다.
                        int LastVertexSearch = data.LastIndexOf(A);
                        if (LastVertexSearch != -1)
                            data = data.Remove(LastVertexSearch);

                        //패킷을 A문자로 스플릿합니다.
                        string[] Packets = data.Split(A);

                        for (int i = 0; i < Packets.Length; i++)
                        {
                            string packet = Packets[i];

                            // Each part goes to the next queued callback in order. Once the queue
                            // is empty, any parts left go to the direct callback, if one was
                            // given.
                            if (ResponseQueue.Count > 0)
                            {
                                ActionCallback Callback = ResponseQueue.Dequeue();

                                //stream 파라미터를 1개씩 전달함
                                if (_Params.ContainsKey("stream"))
                                {
                                    //데이터를 Vertex 단위로 파싱
                                    string stream = (string)_Params["stream"];
                                    // Drops the leading packet from the stored stream before its
                                    // callback runs, so that a retry after an exception, even one
                                    // the callback throws, does not resend packets whose replies
                                    // were already handed out.
                                    int vi = stream.IndexOf(A);

                                    if (vi != -1)
                                        _Params["stream"] = stream.Substring(vi + 1, stream.Length - (vi + 1));

                                }
                                Callback(packet);
                            }
                            else if (DirectCallback != null)
                                DirectCallback(packet);
                        }
                        // Leaving the loop here or at the retry limit resets ReqState to Idle.
                        break;
                    }
                    catch (Exception e)
                    {
                        ERROR = e.ToString();
                    }
                    #endregion
                }
                #endregion
            }

            ReqState = eReqState.Idle;
        }

        //요청중인지 확인
        public bool IsRequesting()
        {
            if (RequestQueue.Count > 0)
                return true;

            if (ReqState != eReqState.Idle)
                return true;

            return false;
        }

        //이미지 다운로드
        public void DownloadImage(string URL, ImageCallback Callback)
        {
            Debug.Log(string.Format("Req : Image : ({0})", URL));
            Component.StartCoroutine(ImageCoroutine(URL, Callback));
        }

        private IEnumerator ImageCoroutine(string URL, ImageCallback Callback)
        {
            using (WWW www = new WWW(URL))
            {
                yield return www;
                Debug.Log(string.Format("Recv : Image : ({0})", URL));
                if (Callback != null)
                    Callback(www.texture);
            }
        }

        public static void DownloadText(string URL, TextCallback Callback)
        {
            Debug.Log(string.Format("Req : Text : ({0})", URL));
            Component.StartCoroutine(TextCoroutine(URL, Callback));
        }

        private static IEnumerator TextCoroutine(string URL, TextCallback Callback)
        {
            using (WWW www = new WWW(URL))
            {
                yield return www;
                Debug.Log(string.Format("Recv : Text : ({0})", URL));
                if (Callback != null)
                    Callback(www.text);
            }
        }

        //MD5 해쉬코드 생성
        public string MD5Sum(string Encrypt)
        {
            MD5CryptoServiceProvider serviceProvider = new MD5CryptoServiceProvider();
            byte[] Data = serviceProvider.ComputeHash(new UTF8Encoding().GetBytes(Encrypt));
            string SubString = "";

            // Each byte is written as two lowercase hex digits; for example 0x0a gives "0a". That
            // makes 32 characters, so the final PadLeft never adds anything.
            for (int i = 0; i < Data.Length; i++)
                SubString += Convert.ToString(Data[i], 16).PadLeft(2, '0');

            return SubString.PadLeft(32, '0');
        }

        //델리게이트
        public delegate void ImageCallback(Texture2D Texture);
        public delegate void TextCallback(string Text);
        public delegate void ActionCallback(string data);
        public delegate void ErrorCallback(int ErrorCode);
    }
}
