/*
 * Right-aligned navigation bar subtitle that stays hidden while its text is empty. Its text fields
 * come from a static queue shared by all instances. CreateText builds a new field only when the
 * queue is empty, and Destroy returns the field with its text cleared, so later subtitles reuse
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;


namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarSubTitle : AppDisplayObjectContainer
	{
		private static Queue<UnityTTFBitmapTextField> mCachedTexts;
		
		private bool mDestroy;
		private UnityTTFBitmapTextField m_txt;

		static NavigationBarSubTitle()
		{
			mCachedTexts = new Queue<UnityTTFBitmapTextField>();
		}

		public NavigationBarSubTitle(MovieClip asset)
			: base(asset)
		{
			AddChildren();
			visible = false;
		}

		private static UnityTTFBitmapTextField CreateText()
		{
			if(mCachedTexts.Count == 0)
			{
				TextFormat format = new TextFormat()
				{
					size = 36F,
					color = ColorUtils.HexToColor(0x111312),
					font = ReversidText.FONT_MINCYO,
					align = TextFieldAlign.RIGHT
				};
				UnityTTFBitmapTextField text = ReversidText.CreateField(format);
				text.width = 300;
				mCachedTexts.Enqueue(text);
			}

			return mCachedTexts.Dequeue();
		}

		public override void Destroy()
		{
			// Stops a second Destroy from putting the same field into the queue twice.
			if(mDestroy)
			{
				return ;
			}
			mDestroy = true;
			mCachedTexts.Enqueue(m_txt);
			m_txt.text = string.Empty;
			base.Destroy();
		}

		public string Text
		{
			get
			{ 
				return m_txt.text;
			}
			set
			{ 
				// If the text is unchanged, the visibility update is skipped.
				if(m_txt.text == value)
				{
					return ;
				}

				visible = !string.IsNullOrEmpty(value);
				// Null or empty text hides the subtitle and is stored as an empty string.
				m_txt.text = visible ? value : string.Empty;
			}
		}


		//
		// p r i v a t e
		//

		private void AddChildren()
		{
			AddText();
		}

		private void AddText()
		{
			m_txt = CreateText();
			mAsset_mc.addChild(m_txt);
			m_txt.x = -15;
			m_txt.y = 17;
		}
	}
}
