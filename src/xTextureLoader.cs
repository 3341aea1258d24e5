using UnityEngine;

namespace AlsaVik
{		
	/// <summary>
	/// Texture loader that decodes non-bundle downloads into a per-platform compressed texture and
	/// notifies Callback.
	/// </summary>
	public class xTextureLoader : xAssetLoader
	{	
		public	delegate void LoadCallback(xTextureLoader Texture);
		public	LoadCallback Callback;
		public	Texture2D	 Texture;
		
		protected override void OnNotUnityLoad(WWW www)
		{
			if(www.texture != null)
			{
				TextureFormat Format = TextureFormat.RGBA32; 
				
				// DXT1 on Android and PVRTC_RGB4 on iOS; other platforms keep RGBA32.
				if(Application.platform == RuntimePlatform.Android)
				{
					Format = TextureFormat.DXT1;
				}
				else if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					Format = TextureFormat.PVRTC_RGB4;
				}
				
				Texture	= new Texture2D(www.texture.width, www.texture.height, Format, false);
				www.LoadImageIntoTexture(Texture);
				Asset = Texture;				
			}
		}
		
		protected override void OnFinish()
		{			
			base.OnFinish();
			if(Asset != null)
			{
				Texture = (Texture2D)Asset;
			}
			// Called on failure too, so check Texture for null in the callback.
			if(Callback != null){ Callback(this); }
		}

	}
}
