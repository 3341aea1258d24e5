/*
 * Shows a splash object that survives the load of scene 1 started in Start and destroys itself
 * DelayTime seconds later.
 */
using System.Collections;
using UnityEngine;

namespace AlsaVik
{    
	public class xGUISplash : MonoBehaviour
	{
		
		public float DelayTime = 5;
	
		void Awake()
		{				
			gameObject.AddComponent<xDontDestroy>();					
		}		
		
		IEnumerator Start()
		{
			Application.LoadLevel(1);
			yield return new WaitForSeconds(DelayTime);
			Destroy(gameObject);			
		}
		
		public void	Close()
		{
			
		}		
	}
}
