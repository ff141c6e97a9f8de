/*
 * Draws a label over a black copy of itself, offset by (offsetX, offsetY), which defaults to 4
 * units down. The shadow is added first so it renders beneath the label. The Text setter writes to
 * both fields, so the two always show the same string.
 */
using UnityEngine;
using pumpkin.swf;
using pumpkin.text;

using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// 指定のTextFormatで影付きのテキストを表示する
    /// </summary>
	public class DropshadowTextView : AppDisplayObjectContainer
	{
		public DropshadowTextView (TextFormat labelFormat, float toWidth, float toHeight, float offsetX = 0, float offsetY = 4)
		{
			Label = ReversidText.CreateField(labelFormat);

            // The format is cloned so that turning the shadow black leaves the caller's format
            // unchanged.
            var shadowFormat = labelFormat.clone();
            shadowFormat.color = Color.black;
			Shadow = ReversidText.CreateField(shadowFormat);

			Label.width = toWidth;
            Shadow.width = toWidth;

			// A height of 0 or less keeps the fields' default heights.
			if (toHeight > 0) {
				Label.height = toHeight;
                Shadow.height = toHeight;
			}

			Shadow.x += offsetX;
            Shadow.y += offsetY;
            
            addChild (Shadow);
			addChild (Label);
		}
		
		public override void Destroy ()
		{
			Label = null;
			Shadow = null;
			base.Destroy();
		}
		
		public UnityTTFBitmapTextField Label { get; private set; }
		public UnityTTFBitmapTextField Shadow { get; private set; }
			
		public string Text {
			get { return Label.text; }
			set { Label.text = Shadow.text = value; }
		}
	}
}
