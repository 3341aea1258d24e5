/*
 * Keeps loaded assets by path with a reference count. Each frame it destroys at most one asset
 * that has no references and has not been added again for LifeTime units of xTime.Now().
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlsaVik
{	
	public class xAssetCache : xMonoBehaviour
	{		
		public static xAssetCache Instance;	
		const double LifeTime = 10.0;
		
		public class Info
		{
			public int 		RefCount;
			public double	AccessTime;
			public UnityEngine.Object	Asset;		
			
			public Info(UnityEngine.Object Asset)
			{
				this.RefCount	= 0;
				this.AccessTime = xTime.Now();
				this.Asset	    = Asset;
			}
		}
		
        public void Awake()
        {
            // The first instance becomes Instance; every instance survives scene loads.
            if(Instance == null)
            {
                Instance = this;                
            }            
            DontDestroyOnLoad(gameObject);
        }
			
 		private Dictionary<string, Info>	MemoryCaches = new Dictionary<string, Info>();
 		
		public Info Get(string AssetPath)
		{			
			try
			{ 
				// A missing path throws inside the indexer and ends as null.
				return MemoryCaches[AssetPath];
			}
			catch{}
			return null;
		}	
			
		public Info Add(string AssetPath, UnityEngine.Object Asset)
		{
			Info CacheInfo = null;
			MemoryCaches.TryGetValue(AssetPath, out CacheInfo);					
			if(CacheInfo == null)
			{
				CacheInfo 		= new Info(Asset);
				MemoryCaches[AssetPath]	= CacheInfo;
			}			
			CacheInfo.RefCount++;
			CacheInfo.AccessTime = xTime.Now();
			return CacheInfo;
		}
		
		public void	Remove(string AssetPath)
		{
			Log("AssetCache.Remove"+AssetPath);
			try
			{		
				MemoryCaches[AssetPath].RefCount--;
			}
			catch {}
		}			

		public void	Update()
		{
			string	  RemoveKey  = null;
			Info	  RemoveInfo = null;						
			double	  Time		 = xTime.Now();
			
			foreach(KeyValuePair<string, Info> Item in MemoryCaches)
			{
				// AccessTime moves only in Add: an asset added at 5 and released at 8 is destroyed
				// on the first frame at or after 15.
				if(Item.Value != null && Item.Value.RefCount <= 0 && Time-Item.Value.AccessTime >= LifeTime)
				{
					RemoveKey 	= Item.Key;
					RemoveInfo	= Item.Value;
					// Only one entry is removed per frame, and the loop breaks first because a
					// Dictionary cannot be changed while it is enumerated.
					break;
				}				
			}
						
			if(RemoveKey != null)
			{
				Log(string.Format("AssetCache.Remove = {0}", RemoveKey));		
				MemoryCaches.Remove(RemoveKey);				
				Destroy(RemoveInfo.Asset);
			}
		}
	}	
}
