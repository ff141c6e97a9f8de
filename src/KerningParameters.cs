/*
 * Stores entries of float offsets as a Unity ScriptableObject asset; both indexers read and write
 * datas and offset directly.
 */
using System;
using UnityEngine;

public class KerningParameters : ScriptableObject
{
	public entry[] datas;

	public entry this[int pos]
	{
		get
		{
			return datas[pos];
		}
		set
		{
			datas[pos] = value;
		}
	}

	[Serializable]
	public struct entry
	{
		public float[] offset;

		public float this[int pos]
		{
			get
			{
				return offset[pos];
			}
			set
			{
				offset[pos] = value;
			}
		}
	}
}
