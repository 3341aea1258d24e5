/*
 * Destroys its GameObject LifeTime seconds after Start runs.
 */
using UnityEngine;

namespace AlsaVik
{	
	public class xAutoDestroy : xMonoBehaviour
	{	
		public float LifeTime = 1.0f;
	
		public void Start()
		{
			Destroy(gameObject, LifeTime);
		}
	}
}
