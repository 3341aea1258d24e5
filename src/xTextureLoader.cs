/*
 * Loads a non-bundle download as a Texture2D and calls Callback each time loading finishes,
 * including on memory-cache hits.
 */
using UnityEngine;

namespace AlsaVik
{		
	public class xTextureLoader : xAssetLoader
	{	
		public	delegate void LoadCallback(xTextureLoader Texture);
		public	LoadCallback Callback;
		public	Texture2D	 Texture;
		
		protected override void OnNotUnityLoad(WWW www)
		{
			// Each read of www.texture decodes a new texture, so it is read once and freed below.
			Texture2D Downloaded = www.texture;
			if(Downloaded != null)
			{
				TextureFormat Format = TextureFormat.RGBA32; 
				
				if(Application.platform == RuntimePlatform.Android)
				{
					Format = TextureFormat.DXT1;
				}
				else if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					Format = TextureFormat.PVRTC_RGB4;
				}
				
				// LoadImageIntoTexture fills this new texture, so the platform format chosen above
				// applies to the texture that is kept.
				Texture	= new Texture2D(Downloaded.width, Downloaded.height, Format, false);
				www.LoadImageIntoTexture(Texture);
				Asset = Texture;				
				Destroy(Downloaded);
			}
		}
		
		protected override void OnFinish()
		{			
			base.OnFinish();
			if(Asset != null)
			{
				Texture = (Texture2D)Asset;
			}
			// The callback runs even when no asset was produced, so Texture may still be null;
			// after a download error it is not called.
			if(Callback != null){ Callback(this); }
		}

	}
}
