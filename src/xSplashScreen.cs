/*
 * Shows one randomly chosen background image as a centred GUITexture sized by ScaleType. It
 * survives the load of scene 1 started in Start and destroys itself DelayTime seconds later; Close
 * removes the image earlier.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AlsaVik
{    
	public class xSplashScreen : MonoBehaviour
	{
		public static xSplashScreen Instance = null;
	
		public enum	eScaleType
		{
			Center,
			ScaleToFit,
			ScaleToFill,
		}				
		
		public eScaleType	ScaleType = eScaleType.ScaleToFit;
		public float DelayTime = 5;
		
		public Texture2D[]	BGImages;
		GUITexture			BGTexture;
	
		void Awake()
		{	
			Instance = this;
			gameObject.AddComponent<xDontDestroy>();		
			
			// Without a first image nothing is shown, yet Start still loads the scene and removes
			// the object.
			if(BGImages == null || BGImages.Length == 0 || BGImages[0] == null){ Debug.LogError("BGImages == 0"); return; }
			
			BGTexture = gameObject.AddComponent<GUITexture>();				
			// Empty slots are passed over; the first is known to hold an image.
			Texture2D[] Images = Array.FindAll(BGImages, Image => Image != null);
			BGTexture.texture = Images[UnityEngine.Random.Range(0, Images.Length)];						
			BGTexture.transform.position = new Vector3(0.5f, 0.5f, 0.0f);
			// With zero scale at the viewport centre, pixelInset alone sets the on-screen size.
			BGTexture.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);	
			
			float width = 0, height = 0;			
			switch(ScaleType)
			{
			// Center uses the image's own pixel size.
			case eScaleType.Center :
				width	  = BGTexture.texture.width;
				height	  = BGTexture.texture.height;					
				break;
			case eScaleType.ScaleToFit :
				// An image at least as wide as the screen, for its height, fits the width, any other
				// the height; e.g. 1280x720 screen, 1024x512 image gives 1280x640.
				if(BGTexture.texture.width * Screen.height >= BGTexture.texture.height * Screen.width)
				{
					width 	  = Screen.width;
					height	  = width	  * BGTexture.texture.height / BGTexture.texture.width; 					
				}
				else
				{
					height 	  = Screen.height;
					width 	  = height    * BGTexture.texture.width / BGTexture.texture.height; 					
				}					
				break;
				
			// ScaleToFill stretches the image to the screen regardless of its aspect ratio.
			case eScaleType.ScaleToFill :
				width = Screen.width;
				height = Screen.height;
				break;
			}
			
			// Offsetting by half the size centres the inset; a 1280x640 image gives (-640, -320,
			// 1280, 640).
			float x = -width  /2;
			float y = -height /2;		
			BGTexture.pixelInset = new Rect(x, y, width, height);
			
			Debug.Log("xSplashScreen.ScreenRange="+BGTexture.pixelInset);
		}		
		
		IEnumerator Start()
		{
			Application.LoadLevel(1);
			yield return new WaitForSeconds(DelayTime);
			Destroy(gameObject);			
		}
		
		public void	Close()
		{
			Destroy(BGTexture);
		}
	}
}
