/*
 * Shows a star-stone reward, with a thumbnail and a count line, followed by a block of free text
 * and one centred close button. Init stores the inputs, builds the title, reward row and text,
 * adds a bottom divider clip and the close button, and then runs Layout. AlignAssets stacks the
 * divider under the reward row and the text under the divider. It also stretches the paper to fit
 * long text.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Alerts {

public class RewardLiliaNavAlert : AbstractAlert {
	// ------------------------------------------------
	// properties
	// ------------------------------------------------
	private string       mTitle;
	private string       mText;
	private int          mRewardVCCount;
	private DisplayObjectContainer mReward_mc;
	private DisplayObjectContainer mThumb_mc;

	private UnityTTFBitmapTextField mVCName_txt;
	private UnityTTFBitmapTextField mText_txt;

	private MovieClip mLine_mc;

	// ------------------------------------------------
	// construct/destruct
	// ------------------------------------------------
	public RewardLiliaNavAlert(string title, string text, int rewardVCCount, Action<IAlert, int> callback)
		: base(callback) {
		Init(title, text, rewardVCCount);
	}

	// ------------------------------------------------
	// public methods
	// ------------------------------------------------
	public override void ShowAt(DisplayObjectContainer target_mc, string se = "sfx_sys005") {
		// The se argument is ignored; this alert always plays "sfx_sys067_s" instead of the
		// default sound.
		base.ShowAt(target_mc, "sfx_sys067_s");
	}

	// ------------------------------------------------
	// protected methods
	// ------------------------------------------------
	protected override MovieClip CreateBody() {
		var view = Linkage("AlertView");
		return view.getChildByName<MovieClip>("body_mc");
	}

	protected override void AlignAssets() {
		AlignTitleLine();
		mLine_mc.y     = mReward_mc.y + mReward_mc.height + 15f;
		mText_txt.y    = mLine_mc.y + 40f;
		//初期文面の高さがこれより小さければそれは使われない
		var textMinHeight = 250f;
		//デフォルトの高さより長い2行以上のテキストの場合、背面の紙の高さを長くする
		var textHeight    = mText_txt.getTextContainer().height + 60f;
		//紙の高さ＝想定文字の元の高さかテキスト高さのどちらかの長い方
		var bgMinHeigth   = textHeight < textMinHeight ? textMinHeight : textHeight;
		// The space below the text's top is the larger of 250 and the text height plus 60. For
		// example, text 120 high gives 250, and text 300 high gives 360.
		mHLine_2_mc.y  = bgMinHeigth + mText_txt.y;
		var format     = mText_txt.textFormat;
		// The text is created centred in AddText and switched to left alignment each time
		// AlignAssets runs.
		format.align   = TextFieldAlign.LEFT;
		mText_txt.textFormat = format;
		AlignFooter(mHLine_2_mc);
	}

	// ------------------------------------------------
	// init
	// ------------------------------------------------
	private void Init(string title ,string text ,int rewardVCCount) {
		mTitle = title;
		mText = text;
		mRewardVCCount = rewardVCCount;
		InitBody();
		//最下部ライン追加
		mLine_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "AlertViewPaperHLine2");
		mBody_mc.addChild(mLine_mc);
		AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true);
		Layout();
	}

	private void InitBody() {
		InitLines();
		AddTitle(mTitle, titleSize: 53);
		AddStarPiece();
		AddText();
	}

	private void AddStarPiece() {
		mReward_mc    = new DisplayObjectContainer();
		mBody_mc.addChild(mReward_mc);
		// This is a fixed position; AlignAssets reads the row's y and height to place the divider
		// below it.
		mReward_mc.x  = 135f;
		mReward_mc.y  = 310f;
		//thumbnailHole
		var thumbHole = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ThumbnailHole");
		mReward_mc.addChild(thumbHole);
		mThumb_mc     = new Main.Views.StarPieceThumbnail(false);
		// The thumbnail sits 10 right of and 10 above the hole clip.
		mThumb_mc.x   = thumbHole.x + 10f;
		mThumb_mc.y   = thumbHole.y - 10f;
		mReward_mc.addChild(mThumb_mc);
		//starpiece数テキスト

		var numberFormat  = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.LEFT, true, 1.2f);
		mVCName_txt       = ReversidText.CreateField(numberFormat);
		mVCName_txt.width = 390f;
		// The label is the prefix followed by the VC count, placed right of the thumbnail inside
		// the reward row.
		mVCName_txt.text  = "星石×" + mRewardVCCount;
		mVCName_txt.x     = 230f;
		mVCName_txt.y     = 30f;
		mReward_mc.addChild(mVCName_txt);

	}

	private void AddText() {
		var format         = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 40, TextFieldAlign.CENTER, true, 1.4f);
		mText_txt          = ReversidText.CreateField(format);
		// The 20 offset and the 40 narrower width leave 20 on each side of the inner area. The
		// 1000 height leaves room for many lines, and AlignAssets measures the real height through
		// getTextContainer.
		mText_txt.x        = InnerLeft + 20f;
		mText_txt.width    = InnerWidth - 40f;
		mText_txt.height   = 1000;
		mText_txt.text     = mText;
		mBody_mc.addChild(mText_txt);
	}
}

}
