/*
 * On start, creates a persistent PunSupportLogger object with a SupportLogging component that
 * receives LogTrafficStats, unless an object with that name already exists.
 */
using UnityEngine;

public class SupportLogger : MonoBehaviour
{
	public bool LogTrafficStats = true;
	
	public void Start()
	{
		GameObject logger = GameObject.Find("PunSupportLogger");
		if (logger == null)
		{
			logger = new GameObject("PunSupportLogger");
			DontDestroyOnLoad(logger);
			SupportLogging supportLogging = logger.AddComponent<SupportLogging>();
			supportLogging.LogTrafficStats = LogTrafficStats;
		}
	}
}
