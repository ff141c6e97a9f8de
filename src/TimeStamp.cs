/*
 * Keeps a single real-time mark that both Reset and Dump move to now.
 */
using UnityEngine;


public static class TimeStamp
{
	static float time;


	public static void Reset()
	{
		time = Time.realtimeSinceStartup;
	}

	public static void Dump(string label)
	{
		float now = Time.realtimeSinceStartup;
		time = now;
	}
}
