/*
 * Keeps the attached game object alive across scene loads.
 */
using UnityEngine;

namespace Norrarix.Helpers
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
