/*
 * Asks for birth year and month, with two tappable pulldown areas plus input-complete and close
 * buttons, all on named clips of "SakashoSetBirthdayAlertView". Tapping a pulldown only reports
 * YEAR_PULLDOWN_INDEX or MONTH_PULLDOWN_INDEX through the base callback. The shown values are read
 * and written through Year and Month, which wrap the text fields AddPulldownDetail builds.
 * AlignAssets only aligns the title line, so every other position comes from the asset.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts {

public class SakashoSetBirthdayAlert : AbstractAlert {
	/// <summary>
	/// These are the indexes reported to the callback. INPUT_COMPLETE_INDEX is the confirm button;
	/// the close button uses CLOSE_INDEX from the base.
	/// </summary>
	public const int YEAR_PULLDOWN_INDEX = 0;
	public const int MONTH_PULLDOWN_INDEX = 1;
	public const int INPUT_COMPLETE_INDEX = 2;

	// ------------------------------------------------
	// properties
	// ------------------------------------------------
	private UnityTTFBitmapTextField mYear_txt;
	private UnityTTFBitmapTextField mMonth_txt;

	private MovieClip mYearPulldown_mc;
	private MovieClip mMonthPulldown_mc;

	/// <summary>
	/// This is the year field's text, which reads "3000" until something sets it; Month works the
	/// same way.
	/// </summary>
	public string Year
	{
		get { return mYear_txt.text; }
		set { mYear_txt.text = value; }
	}

	public string Month
	{
		get { return mMonth_txt.text; }
		set { mMonth_txt.text = value; }
	}

	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public SakashoSetBirthdayAlert(Action<IAlert, int> callback)
		: base(callback) {
		InitBody();
		Layout();
	}

	public override void Destroy() {
		base.Destroy();
	}

	// ------------------------------------------------
	// protected methods
	// ------------------------------------------------
	protected override void AlignAssets() {
		AlignTitleLine();
	}

	protected override MovieClip CreateBody() {
		var view = Linkage("SakashoSetBirthdayAlertView");
		return view.getChildByName<MovieClip>("body_mc");
	}

	private void InitBody() {
		InitLines();

		AddTitle("年齢確認", titleSize:53);
		AddMessage("あなたの年齢によって『星のかけら』を買える金額が決まっています。生年月を入力してください。", textWidth: 305f);
		AddFooterButtons();
		AddPulldowns();
	}

	private void AddPulldowns() {
		mYearPulldown_mc  = mBody_mc.AsMovieClip("yearPulldown_mc");
		AddPulldownDetail(YEAR_PULLDOWN_INDEX, mYearPulldown_mc, "【西暦】", ref mYear_txt);

		mMonthPulldown_mc = mBody_mc.AsMovieClip("monthPulldown_mc");
		AddPulldownDetail(MONTH_PULLDOWN_INDEX, mMonthPulldown_mc, "【月】", ref mMonth_txt);
	}

	private void AddFooterButtons() {
		var inputComplete = AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE);
		var close         = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);

		var inputComplete_btn = AddAlertButton(INPUT_COMPLETE_INDEX, inputComplete, AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("yes_btn"));
		var       closeButton       = AddAlertButton(CLOSE_INDEX,          close, AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("no_btn"));
	}

	private void AddPulldownDetail(int btnIndex, MovieClip pulldown_mc, string label, ref UnityTTFBitmapTextField txt) {
		// タイトル
		var titleFormat  = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.CENTER, true, 1.2f);
		var title     = ReversidText.CreateField(titleFormat);
		title.text    = label;
		title.x       = pulldown_mc.x - 20f;
		// The caption sits 60 above the pulldown, shifted 20 left, centred across the pulldown's
		// width.
		title.y       = pulldown_mc.y - 60f;
		title.width   = pulldown_mc.width;
		mBody_mc.addChild(title);

		// テキスト出力用
		var numFormat = titleFormat.clone();
		numFormat.align = TextFieldAlign.LEFT;
		// txt refers to mYear_txt or mMonth_txt, so this assignment fills the field that Year or
		// Month reads.
		txt       = ReversidText.CreateField(numFormat);
		pulldown_mc.addChild(txt);
		txt.x     = 30f;
		txt.y     = 40f;
		txt.width = pulldown_mc.width;
		txt.text  = "3000";

		// 選択用ボタン
		var numberButton = UIShiftDownButton.Create(pulldown_mc, (sender) => {
			Select(btnIndex);
		});
		numberButton.PressedColor = UnityEngine.Color.white;

	}
}

}
