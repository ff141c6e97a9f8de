/*
 * Exposes eight read-only ShaderProperty values: four Vert corners and four Round corners, named
 * TL, TR, BL and BR.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	internal interface IVerticle
	{
		ShaderProperty VertTL { get; } 
		ShaderProperty VertTR { get; } 
		ShaderProperty VertBL { get; } 
		ShaderProperty VertBR { get; } 
		ShaderProperty RoundTL { get; } 
		ShaderProperty RoundTR { get; }
		ShaderProperty RoundBL { get; } 
		ShaderProperty RoundBR { get; } 
	}
}
