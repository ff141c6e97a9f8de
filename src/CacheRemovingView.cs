/*
 * Shows a progress label reading "REMOVING:<n>%" inside the asset clip. The constructor builds a
 * 30-point grey centered text field, adds it and positions it, and callers then push values
 * through the write-only Progress setter.
 */
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using System;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;

public class CacheRemovingView : AppDisplayObjectContainer
{
    private float progress;
    ///<summary>
    ///テキスト
    ///</summary>
    private UnityTTFBitmapTextField mText;

    /// <summary>
    /// 初期化
    /// </summary>
    public CacheRemovingView()
    {
        progress = 0.0f;

        // テキスト
        TextFormat tf = new TextFormat();
        tf.size = 30;
        tf.color = ColorUtils.HexToColor( 0xCCCCCC );
        tf.font = ReversidText.FONT_GOTHIC;
        tf.align = TextFieldAlign.CENTER;
        mText = ReversidText.CreateField( tf );
        mText.width = 600;
        AddAsset();
        mAsset_mc.addChild( mText );

        Layout();
    }

    public float Progress
    {
        set
        {
            // The label is rewritten only when the whole-number part changes, so 12.3 then 12.9
            // keep the same text and only 13.0 updates it; values that fail this check are not
            // stored either.
            if ((int)progress != (int)(value))
            {
                progress = value;
                mText.text = "REMOVING:" + progress.ToString("F0") + "%";
            }
        }
    }

    /// <summary>
    /// レイアウト処理
    /// </summary>
    protected override void Layout()
    {
        base.Layout();
        // The top edge sits half the text height below the stage middle, and x centers the
        // 600-wide field, e.g. a 1000-wide stage gives x = 200.
        mText.y = LayoutUtils.STAGE_H * 0.5f + mText.height * 0.5f;
        mText.x = LayoutUtils.STAGE_W * 0.5f - mText.width * 0.5f;
    }
}
