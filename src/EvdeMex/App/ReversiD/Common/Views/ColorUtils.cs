/*
 * Unpacks hex integers into Unity Colors: the int and enum overloads read 0xRRGGBB with alpha left
 * at one, while the uint overload reads 0xRRGGBBAA.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Common.Views
{
	public static class ColorUtils
	{
		public static Color HexToColor(ReversidColor color)
		{
			int value = (int)color;
			int red = value >> 16;
			int green = (value & 0xFF00) >> 8;
			int blue = value & 0xFF;
			return new Color((float)red / 255f, (float)green / 255f, (float)blue / 255f);
		}

		public static Color HexToColor(int hex)
		{
			int red = hex >> 16;
			int green = (hex & 0xFF00) >> 8;
			int blue = hex & 0xFF;
			return new Color((float)red / 255f, (float)green / 255f, (float)blue / 255f);
		}

		public static Color HexToColor(uint hex)
		{
			// Example: 0xFF800040 gives red 255, green 128, blue 0 and alpha 64, each divided by
			// 255.
			uint red = hex >> 24;
			uint green = (hex & 0xFF0000) >> 16;
			uint blue = (hex & 0xFF00) >> 8;
			uint alpha = hex & 0xFF;
			return new Color((float)red / 255f, (float)green / 255f, (float)blue / 255f, (float)alpha / 255f);
		}
	}
}
