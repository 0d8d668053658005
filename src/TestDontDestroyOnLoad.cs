using System;
using UnityEngine;

public class TestDontDestroyOnLoad : MonoBehaviour
{
	private void Awake()
	{
		// Keeps this whole GameObject alive when a new scene loads.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}
}
