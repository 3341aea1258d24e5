using UnityEngine;

namespace AlsaVik
{
	public class xGUIFlicker : MonoBehaviour
	{
		public AnimationCurve	Animation;
			
		void Awake()
		{
			
		}
	
		// Update is called once per frame
		void Update ()
		{
		
			// The evaluated value is discarded, so this has no visible effect.
			Animation.Evaluate(Time.deltaTime%(Animation.length-1));
		}
		
		
		
		public void	Close()
		{
			
		}


	}
}
