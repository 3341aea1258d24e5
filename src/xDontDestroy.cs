/*
 * Keeps its GameObject alive across scene loads from Awake on.
 */
using UnityEngine;

namespace AlsaVik
{    
	public class xDontDestroy : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(this);	
		}

	}
}
