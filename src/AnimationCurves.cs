/*
 * Holds named curve-and-duration entries set on a component and returns the first entry whose name
 * matches exactly, or null when none does.
 */
using System;
using UnityEngine;

[Serializable]
public class CurveAndDuration
{
	public string name;
	public AnimationCurve curve;
	public float duration;
}

public class AnimationCurves : MonoBehaviour
{
	public CurveAndDuration[] Curves;
	
	public CurveAndDuration GetCurve (string name)
	{
		return Array.Find (Curves, (c) => c.name == name);
	}
}
