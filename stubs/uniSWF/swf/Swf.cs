// Stand-in for uniSWF's pumpkin.swf (not uniSWF's code): the text fields drawn from TTF and
// bitmap fonts (text kept, nothing drawn), the player that loads SWF files (here art is missing:
// clips are blank placeholders, so there is nothing to load or unload) and the texture manager.
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.swf
{
	public class UnityTTFBitmapTextField : pumpkin.text.TextField
	{
	}

	public class BitmapTextField : pumpkin.text.TextField
	{
	}

	/// <summary>An SWF library; with no art there are no symbols in it.</summary>
	public class SWFLib
	{
	}

	public class Linkage
	{
	}

	/// <summary>Where the player looks for SWF files: the asset bundles added to it.</summary>
	public class BuiltinResourceLoader
	{
		public readonly List<AssetBundle> bundles = new List<AssetBundle>();

		public void addAssetBundle(AssetBundle bundle)
		{
			if (!bundles.Contains(bundle)) { bundles.Add(bundle); }
		}

		public void removeAssetBundle(AssetBundle bundle)
		{
			bundles.Remove(bundle);
		}
	}

	public static class MovieClipPlayer
	{
		public static object rootResourceLoader = new BuiltinResourceLoader();

		/// <summary>Frees a loaded SWF; none is ever loaded, so there is nothing to free.</summary>
		public static void unloadSwf(string swfName) { }
	}

	public class TextureManager
	{
		public static TextureManager instance { get; private set; }

		/// <summary>How many dynamic materials may stay before unused ones are purged.</summary>
		public int dynamicMaterialPurgeTrigger = 100;

		public TextureManager()
		{
			instance = this;
		}

		private static Shader sBaseBitmapShader;

		public static Shader baseBitmapShader
		{
			get
			{
				if (sBaseBitmapShader == null) { sBaseBitmapShader = Shader.Find("pumpkin/BaseBitmap"); }
				return sBaseBitmapShader;
			}
		}
	}
}
