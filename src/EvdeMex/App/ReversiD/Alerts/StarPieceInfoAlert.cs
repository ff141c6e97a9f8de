/*
 * Information dialog that shows two star piece counts, paid and free. It uses the
 * "StarPieceInfoAlertView" body and attaches its close button to the body's "close_btn" clip.
 * Unlike the other alerts here, it overrides no AlignAssets. Its two text fields are placed at
 * fixed coordinates on the body instead of being laid out relative to a message.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
	public class StarPieceInfoAlert: AbstractAlert
	{
		public StarPieceInfoAlert(int paid, int free, Action<IAlert, int> callback): base(callback)
		{
			InitBody(paid, free);
			Layout();
		}
		
		#region Containers
		protected override MovieClip CreateBody()
		{
			MovieClip swf = Linkage("StarPieceInfoAlertView");
			return swf.getChildByName<MovieClip>("body_mc");
		}
		#endregion
		
		#region Body
		private void InitBody(int paid, int free)
		{
			AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);
			// Each count has the counter 個 appended. Both fields share x 730 and right alignment
			// so the numbers line up, and the free count sits 65 px below the paid one.
			UnityTTFBitmapTextField amountTxt = CreateTextField(paid + "個", 730, 375);
			UnityTTFBitmapTextField freeAmountTxt = CreateTextField(free + "個", 730, 440);
			mBody_mc.addChild(amountTxt);
			mBody_mc.addChild(freeAmountTxt);
		}
		#endregion
		
		private UnityTTFBitmapTextField CreateTextField(string value, int toX, int toY)
		{
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 40, TextFieldAlign.RIGHT, false, 1.2f);
			UnityTTFBitmapTextField field = ReversidText.CreateField(format);
			field.x = toX;
			field.y = toY;
			field.text = value;
			return field;
		}
	}
}
