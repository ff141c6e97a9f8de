/*
 * Pools bitmap text fields in one queue per TTFCacheKey. Get hands out a queued field, or creates
 * one tagged with its key in userData; Cache detaches a field, blanks its text and queues it again
 * under that key. COMMON fields are never queued back, so each Get for that key creates a field
 * and resets its format, visibility, alpha, position, scale and color.
 */
using System;
using System.Collections.Generic;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Caches {
	public static class TTFCache {
		
		private static Dictionary<TTFCacheKey, Queue<UnityTTFBitmapTextField>> mData;

		static TTFCache() {
			mData = new Dictionary<TTFCacheKey, Queue<UnityTTFBitmapTextField>>();
		}

		public static bool Empty(TTFCacheKey key) {
			return !mData.ContainsKey(key) || mData[key].Count == 0;
		}

		public static UnityTTFBitmapTextField Get(TTFCacheKey key, TextFormat format = null) {

			if (!mData.ContainsKey(key)) {
				mData[key] = new Queue<UnityTTFBitmapTextField>();
			}

			if (Empty(key)) {
				UnityTTFBitmapTextField txt = ReversidText.CreateField(format);
				txt.userData = key;
				mData[key].Enqueue(txt);

				if (format != null) {
					txt.textFormat = format;
				}
			}

			UnityTTFBitmapTextField ttf = mData[key].Dequeue();

			// ダイアログ内に使用することが多い透明度と色を初期化しておく
			if (key == TTFCacheKey.COMMON) {
				ReversidText.SetTextFormat(ttf, format);
				ttf.visible = true;
				ttf.alpha = 1.0f;
				ttf.x = 0.0f;
				ttf.y = 0.0f;
				ttf.scaleX = ttf.scaleY = 1.0f;
				ttf.colorTransform = UnityEngine.Color.white;
			}

			return ttf;
		}

		public static void Cache(UnityTTFBitmapTextField txt) {

			if (txt == null) {
				return;
			}

			if (txt.parent != null) {
				txt.parent.removeChild(txt);
				txt.parent = null;
			}
			TTFCacheKey key = (TTFCacheKey)txt.userData;
			if (key == TTFCacheKey.COMMON) {
				return;
			}

			if (!mData.ContainsKey(key)) {
				mData[key] = new Queue<UnityTTFBitmapTextField>();
			}

			txt.text = string.Empty;	
			// The Contains check means a field cached twice is queued only once, so it is never
			// handed out to two callers.
			if (!mData[key].Contains(txt)) {
				mData[key].Enqueue(txt);
			}
		}
	}
}
