/*
 * Keeps this object alive across scene loads by marking it during Awake.
 */
using UnityEngine;

public class TestDontDestroyOnLoad : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
