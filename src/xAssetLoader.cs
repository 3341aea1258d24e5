/*
 * Loads one asset per component, polled from Update. A memory-cache hit finishes at once;
 * otherwise a coroutine fetches the asset from AssetURL plus AssetPath, either as an asset bundle
 * or through the OnNotUnityLoad hook, or from Resources as a Texture2D. OnFinish registers the
 * result in xAssetCache and sets IsLoad, and while IsLoad stays false, Update tries again on a
 * later frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlsaVik
{	
	public class xAssetLoader : xMonoBehaviour
	{		
		public string  AssetPath;
		
		
		public  bool	UseUnityAsset;			
		public	string	AssetName;
		public	bool	UseFileCache	= true;
		public int		AssetVersion	= 1;
		public	bool	UseMemoryCache	= true;
		public 	bool	UseExternal    	= false;
		
		public	static string	AssetURL;
		
		public	bool 	IsLoad 	= false;
		public	float	Progress=0.0f;
		bool			IsLoading = false;
		
		protected UnityEngine.Object		Asset	 = null;
		public xAssetCache.Info				CacheInfo= null;
		
		public void Update()
		{			
			if(IsLoad == true || IsLoading){ return; }					
			Progress = 0.0f;
			
			if(UseMemoryCache)
			{
				CacheInfo = xAssetCache.Instance.Get(AssetPath);			
			}
			else
			{
				CacheInfo = null;
			}

			if(CacheInfo != null)
			{
				Asset = CacheInfo.Asset;			
				OnFinish();
			}
			else
			{
				// IsLoading keeps a second load from starting while this one runs.
				IsLoading = true;
				StartCoroutine(LoadAsset());
			} 
		}

		IEnumerator LoadAsset()
		{				
			if(UseExternal)
			{
				WWW Loader = null;
				string LoadPath = string.Format("{0}{1}", AssetURL, AssetPath);
				if(UseFileCache)
				{
					if(!Caching.enabled){ Caching.enabled = true; }
					while(!Caching.ready){ yield return null; }				
 					// The disk cache is keyed by URL and AssetVersion, so raising AssetVersion
 					// makes the file download again.
 					Loader = WWW.LoadFromCacheOrDownload(LoadPath, AssetVersion);
				}
				else
				{									
					Log(LoadPath);
					Loader = new WWW(LoadPath);
				}				
				
				while(!Loader.isDone){ Progress = Loader.progress; yield return null; }
				Progress = Loader.progress;
				
				if(Loader.error != null)
				{
				 	Error(Loader.error);
					Loader.Dispose();
					Loader = null; 
					// OnFinish is not called, so IsLoad stays false and the next Update starts a
					// fresh load.
					IsLoading = false;
					yield break;
				}
				
				if(UseUnityAsset)
				{
					var assetBundle = Loader.assetBundle;
		            if(assetBundle != null)
		            {
		                if (string.IsNullOrEmpty(AssetName)) 
						{ 
							Asset = assetBundle.mainAsset;
						} 
						else 
						{ 
							Asset = assetBundle.Load(AssetName); 
						}
		                // Unload(false) frees the bundle but keeps the asset just taken from it.
		                assetBundle.Unload(false);                
		            }					
				}
				else
				{		
					OnNotUnityLoad( Loader );
				}				
	
				Loader.Dispose();
				Loader = null;			
			}
			else
			{
				Log(AssetPath + ">>>>>>>>>>>>>>>>>>");
				// Only a Texture2D under a Resources folder is found here.
				Asset = Resources.Load<Texture2D>(AssetPath);
				Log(AssetPath + ">>>>>>>>>>>>>>>>>>" + Asset);
			}		        
            IsLoading = false;
            OnFinish();
			yield break;
		}

		protected virtual void OnNotUnityLoad(WWW www)
		{
		}
		
		protected virtual void OnFinish()
		{			
			if(Asset != null)
			{
				if(UseMemoryCache)
				{
			    	// Each loader adds one reference, including one served by a cache hit in
			    	// Update, and its OnDestroy gives it back through Remove.
			    	CacheInfo = xAssetCache.Instance.Add(AssetPath, Asset);
				}
				IsLoad = true;	
			}
			// Progress ends at 1 even when no asset was produced.
			Progress	= 1.0f;
		}
				
		void OnDestroy()
		{
			// Release follows how the asset was obtained: cached ones drop a reference, downloaded
			// ones are destroyed here and a project asset from Resources is unloaded.
			if(Asset != null)
			{
				if(UseMemoryCache)
				{				
					xAssetCache.Instance.Remove(AssetPath);
				}
				else if(UseExternal)
				{
					Destroy(Asset, 1.0f);					
				}
				else
				{
					Resources.UnloadAsset(Asset);
				}
				Asset = null;
			}
		}
	}
}
