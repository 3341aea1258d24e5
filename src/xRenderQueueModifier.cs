/*
 * Gives this renderer its own copy of its shared material with RenderQueue set, so other users of
 * the shared material keep theirs, and destroys the copy with the component.
 */
using UnityEngine;

namespace AlsaVik
{
	public class xRenderQueueModifier : xMonoBehaviour
	{
		public int RenderQueue = 10000;
		
		Material mMaterial = null;

		void Start () 
		{
			Renderer Renderer = GetComponent<Renderer>();
			mMaterial 		  = new Material (Renderer.sharedMaterial);
			mMaterial.renderQueue = RenderQueue;
			Renderer.material 	  = mMaterial;
		}
		
		void OnDestroy()
		{
			if (mMaterial != null){ Destroy(mMaterial); }
		}
	}
}
