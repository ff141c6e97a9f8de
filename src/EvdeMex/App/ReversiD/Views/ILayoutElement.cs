/*
 * A layout element with a settable ReqLayout flag and a read-only map from Vector3 keys to Vector2
 * values.
 */
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Views
{
	public interface ILayoutElement
	{
        bool ReqLayout { get; set; }

		Dictionary<Vector3, Vector2> Vertices3DTo2D { get; }
	}
}
