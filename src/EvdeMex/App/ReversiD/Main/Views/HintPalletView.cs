/*
 * Shows a rotating tips panel under a target container. ShowAt parses the tips JSON, starts the
 * NEW mark blinking, starts the SetHint coroutine and attaches the view. SetHint filters tips by
 * hint type, prefers tips the user has not yet read, and records read ids in PlayerPrefs under
 * "_tips_" as a comma list. The three text fields are static and created once, so every instance
 * reuses and re-parents the same field objects. Destroy detaches the view, stops the coroutine and
 * removes the blink listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using pumpkin.text;
using pumpkin.swf;
using pumpkin.events;
using pumpkin.display;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Logger;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class HintPalletView : AppDisplayObjectContainer, IDestroyable
	{
		/// <summary>
		/// Number of seconds each tip stays on screen.
		/// </summary>
		private const float HINT_INTERVAL = 9;

		private static UnityTTFBitmapTextField mCachedTitle_txt;
		private static UnityTTFBitmapTextField mCachedDetail_txt;
		private static UnityTTFBitmapTextField mCachedNo_txt;

		protected DisplayObjectContainer mTarget_mc;

		private UnityTTFBitmapTextField mTitle_txt;
		private UnityTTFBitmapTextField mDetail_txt;
		private UnityTTFBitmapTextField mNo_txt;
		private MovieClip mNewMark_mc;

		private int mHintIndex = -1;
		/// <summary>
		/// おすすめTIPSの位置
		/// </summary>
		private float mFromBottom = 0;

		private bool mHintLoop = true;
		private JSONNode mTipsJSON;
		private HintType mHintType;

		private IEnumerator mHintTask;
		private bool mDestroyed;

		public HintPalletView(HintType hintType, float fromBottom = 504)
			: base(null)
		{
			mHintType = hintType;
			mFromBottom = fromBottom;

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			// Set first so that a later ShowAt on this instance returns without doing anything.
			mDestroyed = true;

			if(mTarget_mc != null)
			{
				mTarget_mc.removeChild(this);
				mTarget_mc = null;
			}

			UnityUtils.StopCoroutine(mHintTask);
			mHintLoop = false;

			if (mNewMark_mc != null)
			{
				mNewMark_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
			}

			base.Destroy();
		}

		public void ShowAt(string json, DisplayObjectContainer target_mc)
		{
			if (mDestroyed)
			{
				return;
			}
			
			mTarget_mc = target_mc;

			mHintLoop = true;
			ParseBundleJSON(json);
			BlinkNewMark();
			StartHintTask();
			mTarget_mc.addChild(this);
		}

		public void ShowAt(TextAsset tipsJSONTextAsset, DisplayObjectContainer target_mc)
		{
			if (mDestroyed)
			{
				return;
			}

			mTarget_mc = target_mc;

			mHintLoop = true;
			ParseBundleJSON(tipsJSONTextAsset);

			BlinkNewMark();
			StartHintTask();
			mTarget_mc.addChild(this);
		}

		protected override void Layout()
		{
			base.Layout();

			LayoutUtils.ScaleToStageScale(mAsset_mc);

			// Anchors the panel mFromBottom asset units above the stage bottom. With scale 0.5 and
			// the default 504, y = STAGE_H - 252.
			this.y = LayoutUtils.STAGE_H - mFromBottom * mAsset_mc.scaleX;
			this.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
		}

		private void ParseBundleJSON(TextAsset tipsJSONTextAsset)
		{
			if (tipsJSONTextAsset == null)
			{
				// Falls back to the tips asset shipped under Resources when no text asset is
				// given.
				mTipsJSON = JSON.Parse((Resources.Load("Jsons/tips") as TextAsset).text);
			}
			else
			{
				mTipsJSON = JSON.Parse(tipsJSONTextAsset.text);
			}
		}

		private void ParseBundleJSON(string json)
		{
			if (json == null)
			{
				mTipsJSON = JSON.Parse((Resources.Load("Jsons/tips") as TextAsset).text);
			}
			else
			{
				mTipsJSON = JSON.Parse(json);
			}
		}

		private void StartHintTask()
		{
			mHintTask = SetHint();
			UnityUtils.StartCoroutine(mHintTask);
		}

		private void BlinkNewMark()
		{
			float to = 0;
			float radiun = 0;
			// radiun grows 0.05 per frame, so alpha = |sin| repeats about every 63 frames (π /
			// 0.05).
			mNewMark_mc.addEventListener(CEvent.ENTER_FRAME, (e) =>
			{
				radiun += 0.05f;
				to = Mathf.Abs(Mathf.Sin(radiun));
				mNewMark_mc.alpha = to;
			});
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_DOWNLOAD_HINT, "HintPalleteView"));

			mNewMark_mc = AsMovieClip(mAsset_mc, "newMarkMc");
			mNewMark_mc.visible = false;

			AddTitleText();
			AddDetailText();
			AddNoText();
		}

		private void AddTitleText()
		{
			// Only the first instance builds the field; later ones take the cached one, so its
			// text is shared by every panel.
			if(mCachedTitle_txt == null)
			{
				var format = ReversidText.CreateFormat(
					ReversidText.FONT_MINCYO,
					ReversidText.COLOR_YELLOW_GRAY,
					48,
					TextFieldAlign.CENTER,
					true,
					1.2f
				);
				mTitle_txt = ReversidText.CreateField(format);
				mTitle_txt.width = 860;
				mTitle_txt.height = 90;
				mTitle_txt.x = 50;
				mTitle_txt.y = 75;
				mTitle_txt.mouseEnabled = false;

				mCachedTitle_txt = mTitle_txt;
			}
			else
			{
				mTitle_txt = mCachedTitle_txt;
			}
			mAsset_mc.addChild(mTitle_txt);
		}

		private void AddDetailText()
		{
			if(mCachedDetail_txt == null)
			{
				var format = ReversidText.CreateFormat(
					ReversidText.FONT_GOTHIC,
					ReversidText.COLOR_YELLOW_GRAY,
					36,
					TextFieldAlign.LEFT,
					true,
					1.52f
				);
				mDetail_txt = ReversidText.CreateField(format);
				mDetail_txt.width = 868;
				mDetail_txt.height = 200;
				mDetail_txt.x = 50;
				mDetail_txt.y = 158;
				mDetail_txt.mouseEnabled = false;

				mCachedDetail_txt = mDetail_txt;
			}
			else
			{
				mDetail_txt = mCachedDetail_txt;
			}
			mAsset_mc.addChild(mDetail_txt);
		}

		private void AddNoText()
		{
			if (mCachedNo_txt == null)
			{
				var format = ReversidText.CreateFormat(
					"Maverick",
					ReversidText.BLACK,
					30,
					TextFieldAlign.LEFT,
					true,
					1.2f
				);
				mNo_txt = ReversidText.CreateField(format);
				mNo_txt.width = 220;
				mNo_txt.height = 40;
				mNo_txt.x = 25;
				mNo_txt.y = 4;
				mNo_txt.mouseEnabled = false;

				mCachedNo_txt = mNo_txt;
			}
			else
			{
				mNo_txt = mCachedNo_txt;
			}
			mAsset_mc.addChild(mNo_txt);
		}

		/// <summary>
		/// Returns true only for a tip id that is in neither the read set nor a per-user
		/// PlayerPrefs flag. A flag of 1 is moved into the shared list: the key is deleted, the id
		/// is appended to both readflagstr and readflag, and the tip is reported as read.
		/// </summary>
		private bool ConvertAndGetNotAlreadyRead(ref HashSet<int> readflag, ref string readflagstr, int index)
		{
			int id = mTipsJSON[index]["id"].AsInt;
			if (readflag.Contains(id))
			{
				return false;
			}
			string uniqid = UserManager.Instance.User.UserId + "_tips_" + id;
			if (PlayerPrefs.GetInt(uniqid) == 1)
			{
				PlayerPrefs.DeleteKey(uniqid);
				readflagstr += id + ",";
				readflag.Add(id);
				return false;
			}
			else
			{
				return true;
			}

		}

		private IEnumerator SetHint()
		{
			var waitForSeconds = new WaitForSeconds(HINT_INTERVAL);

			List<JSONNode> tips = new List<JSONNode>();
			List<JSONNode> tipsNew = new List<JSONNode>();
			// Read ids persist across sessions in this single comma-separated string.
			string readflagstr = PlayerPrefs.GetString("_tips_", string.Empty);
			CrashlyticsLogger.Log(readflagstr);
			var readflag = new HashSet<int>();

			// A stored "3,7," splits into "3", "7" and an empty entry. The empty entry is skipped,
			// giving {3, 7}.
			var readlist = readflagstr.Split(',');
			for (int i = 0; i < readlist.Length; i++)
			{
				if (string.IsNullOrEmpty(readlist[i]))
				{
					continue;
				}
				readflag.Add(int.Parse(readlist[i]));
			}
			for (int i = 0; i < mTipsJSON.AsArray.Count; i++)
			{
				var tipNotRead = ConvertAndGetNotAlreadyRead(ref readflag, ref readflagstr, i);
				// category.ToString() keeps the JSON quotes, hence the quoted literals. MAIN takes
				// main; BATTLE takes battle, pvp and quest; PVP takes battle and pvp; QUEST takes
				// battle and quest; ALL takes every tip.
				if (mHintType == HintType.ALL
					|| (
						(mHintType == HintType.MAIN && mTipsJSON[i]["category"].ToString() == "\"main\"")
						|| (mHintType == HintType.BATTLE && (mTipsJSON[i]["category"].ToString() == "\"battle\"" || mTipsJSON[i]["category"].ToString() == "\"pvp\"" || mTipsJSON[i]["category"].ToString() == "\"quest\""))
						|| (mHintType == HintType.PVP && (mTipsJSON[i]["category"].ToString() == "\"battle\"" || mTipsJSON[i]["category"].ToString() == "\"pvp\""))
						|| (mHintType == HintType.QUEST && (mTipsJSON[i]["category"].ToString() == "\"battle\"" || mTipsJSON[i]["category"].ToString() == "\"quest\""))
				))
				{
					tips.Add(mTipsJSON[i]);
					if (tipNotRead)
					{
						tipsNew.Add(mTipsJSON[i]);
					}
				}
			}
			if (readlist.Length == 0 && !string.IsNullOrEmpty(readflagstr))
			{
				PlayerPrefs.SetString("_tips_", readflagstr);
			}
			while (mHintLoop)
			{
				var gettarget = tips;
				// Unread tips are shown first. Once tipsNew is empty, picks come at random from
				// every matching tip. The chosen list must be non-empty for the indexing below.
				if (tipsNew.Count != 0)
				{
					gettarget = tipsNew;
				}
				mHintIndex = UnityEngine.Random.Range(0, gettarget.Count);

				mTitle_txt.text = gettarget[mHintIndex]["title"];
				mDetail_txt.text = gettarget[mHintIndex]["text"];
				mNo_txt.text = "TIPS No." + FormatNumber(int.Parse(gettarget[mHintIndex]["id"]), 4);
				mNewMark_mc.visible = tipsNew.Count != 0;
				// A NEW tip is marked read as soon as it is shown: its id is appended and saved.
				// Removing it from tipsNew keeps it from coming up as new again.
				if (mNewMark_mc.visible)
				{
					readflagstr += tipsNew[mHintIndex]["id"].AsInt + ",";
					tipsNew.RemoveAt(mHintIndex);
					PlayerPrefs.SetString("_tips_", readflagstr);

				}
				// A change of mHintLoop to false is only seen after this wait ends.
				yield return waitForSeconds;
			}

			yield return null;
		}

		/// <summary>
		/// Left-pads n with zeros to keta digits. For n=7 and keta=4, a zero is prepended for each
		/// of 1000, 100 and 10 that n falls below, giving "0007". For n=42 the result is "0042".
		/// </summary>
		private string FormatNumber(int n, int keta)
		{
			string result = string.Empty;
			if (Math.Pow(10, keta) < n)
			{
				// 受け取ったそのままを返す
				result = string.Empty + n;
			}
			else
			{
				result = n + string.Empty;
			}

			// ketaの値が0になるまで繰り返し(ex.0001→001 0001→01 0001→1)
			for (int i = keta - 1; i > 0; i--)
			{
				double check = Math.Pow(10, i);
				if (n < check)
				{
					result = "0" + result;
				}
			}
			return result;
		}
	}
}
