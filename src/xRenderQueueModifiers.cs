/*
 * For this object and each child renderer found, it makes a private copy of the renderer's shared
 * material, sets RenderQueue on that copy and assigns it back. All copies are destroyed in
 * OnDestroy.
 */
using UnityEngine;

namespace AlsaVik
{
	public class xRenderQueueModifiers : xMonoBehaviour
	{
		public int RenderQueue = 10000;
		
		Material[] mMaterials = null;

		void Start () 
		{
			Renderer[] Renderers = GetComponentsInChildren<Renderer>();
			mMaterials			 = new Material[Renderers.Length];
			for(int i=0;i < Renderers.Length;++i)
			{
				mMaterials[i] 		   = new Material (Renderers[i].sharedMaterial);
				mMaterials[i].renderQueue = RenderQueue;
				Renderers[i].material 	  = mMaterials[i];
			}			
		}
		
		void OnDestroy()
		{
			if (mMaterials != null)
			{
				foreach(var Item in mMaterials)
				{
					Destroy(Item);
				}
			}
		}
	}
}
