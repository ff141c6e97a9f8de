/*
 * Maps audio enum values to file extensions and channel counts by position. The order of
 * AudioResourceFormat must match the extension array. An unknown extension gives -1 from IndexOf,
 * which Max turns into 0, so "mp3" maps to the first format. ToChannelCount adds one to the enum
 * value, so the first channel type gives 1.
 */
using System;

namespace EvdeMex.App.ReversiD.Assets
{
	using UnityEngine;

	public static class AudioDefinition
	{
		#region Public Static Fields

		public static readonly string[] AudioResourceFormatExtensions = new string[]{ "wav", "ogg" };

		#endregion

		#region Public Static Methods

		public static string ToExtension (this AudioResourceFormat audioResourceFormat)
		{
			return AudioResourceFormatExtensions[(int)audioResourceFormat];
		}

		public static AudioResourceFormat FromExtension (string extension)
		{
			var index = Mathf.Max(Array.IndexOf(AudioResourceFormatExtensions, extension), 0);

			return (AudioResourceFormat)index;
		}

		public static int ToChannelCount(this AudioChannelType audioChannelType)
		{
			return (int)audioChannelType + 1;
		}

		#endregion
	}
}
