using System;
using UnityEngine;

public class SupportLogger : MonoBehaviour
{
	public bool LogTrafficStats = true;
	
	public void Start()
	{
		GameObject gameObject = GameObject.Find("PunSupportLogger");
		// The logger object survives scene loads, so this lookup keeps a later scene from adding a
		// second one.
		if (gameObject == null)
		{
			gameObject = new GameObject("PunSupportLogger");
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			SupportLogging supportLogging = gameObject.AddComponent<SupportLogging>();
			supportLogging.LogTrafficStats = this.LogTrafficStats;
		}
	}
}
