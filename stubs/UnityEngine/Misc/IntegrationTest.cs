// Stand-in for Unity Test Tools' IntegrationTest (not its code): a test scene reports its result; here
// the result is written to the console.
using UnityEngine;

public static class IntegrationTest
{
	public static void Pass(GameObject go) { Debug.Log("IntegrationTest passed: " + (go != null ? go.name : "")); }
}
