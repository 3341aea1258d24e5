/*
 * Bridges Unity and an Android activity through string keys. Send forwards a key and its string
 * parameters to the current activity's OnUnity method; in the editor it echoes them straight back
 * instead. OnRecv takes a packet of fields joined by '¡' and hands the parameters to the callback
 * registered for its key, or else to the overridable OnAndroid.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlsaVik
{    
	public class xAndroidConnector : MonoBehaviour
	{
		/// <summary>
		/// Unity calls Reset when the component is added in the editor; Awake calls it again so the
		/// GameObject is also named "AndroidConnector" at run time.
		/// </summary>
		protected void Reset(){ name = "AndroidConnector"; }
		
		/// <summary>
		/// Fetched on the first device send and kept until OnDestroy disposes it.
		/// </summary>
		AndroidJavaObject MainActivity;
	
		protected virtual void Awake()
		{
			Reset();	
		}
		
		void OnDestroy()
		{
			if(MainActivity != null)
			{
				MainActivity.Dispose();
				MainActivity = null;				
			}				
		}
		
		public delegate void RecvCallback(params string[] Params);
		
		public Dictionary<string, RecvCallback> Callbacks = new Dictionary<string, RecvCallback>();
		
		public void Send(string Key, RecvCallback Callback, params string[] Params)
		{
			StartCoroutine(SendActivity(Key, Callback, Params));				
		}
		
		/// <summary>
		/// Nothing is awaited before yield break, so the whole body runs inside the StartCoroutine
		/// call. A callback given here replaces any earlier one for the same key.
		/// </summary>
		IEnumerator SendActivity(string Key, RecvCallback Callback, params string[] Params)
		{
			if(Callback != null){ Callbacks[Key] = Callback; }
			StringBuilder Buffer = new StringBuilder();
			Buffer.Append("xAndroidConnector.SendActivity : Key=");
			Buffer.Append(Key);
			Buffer.Append(",Params=");
			foreach(string Param in Params){ Buffer.Append(Param);} 
			xDebug.Log(Buffer.ToString());
			
			if(Application.isEditor)
			{
				StringBuilder Editor = new StringBuilder();
				// In the editor the call loops back: Send("Login", cb, "a", "b") builds
				// "Login¡a¡b", and cb gets ("a", "b") at once.
				Editor.Append(Key);
				foreach(string Param in Params)
				{ 
					Editor.Append('¡');
					Editor.Append(Param);
				}
				OnRecv(Editor.ToString());
			}
			else
			{
				// A failure here is only logged, and a callback registered above stays waiting for
				// its key.
				try
				{
					if(MainActivity == null)
					{
						using(AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
						{
							MainActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
						}
					}
					MainActivity.Call("OnUnity", Key, Params);
				} 
				catch { Debug.LogError("Error : " + Buffer.ToString()); }
			}		
			yield break;
		}
		
		public void OnRecv(string Packet)
		{
			xDebug.Log("xAndroidConnector.OnRecv : Packet="+Packet);
			if(Packet == null){ return; }
			string[] Pack = Packet.Split('¡');
			
			if(Pack.Length < 1){ return; }
			string Key = Pack[0];
			string[] Params = new string[Pack.Length-1];			
			for(int i=1;i<Pack.Length;i++){ Params[i-1] = Pack[i]; }
			
			// A matching callback is dropped, then gets the params, so one it sends again with the
			// same key stays; keys without one fall through to OnAndroid.
			if(Callbacks.ContainsKey(Key))
			{
				RecvCallback Callback = Callbacks[Key];
				Callbacks.Remove(Key);
				Callback(Params);
				return;				
			}
			else
			{
				OnAndroid(Key, Params);				
			}			
		}

		protected virtual void OnAndroid(string Key, params string[] Params)
		{
			xDebug.Log("xAndroidConnector.OnAndroid : Key="+Key+",Params="+Params);
			if(Params == null){ return; }
			if(Params.Length < 1){ return; }
		
		}	
	}
	
	/// <summary>
	/// Stores the strings given where the attribute is applied, in order, as Items.
	/// </summary>
	public class xStringEnumAttribute : PropertyAttribute
	{
		public string[] Items { get; private set; }

		public xStringEnumAttribute(params string[] Items) 
		{
		    this.Items = Items;
		}
	}
	
}
