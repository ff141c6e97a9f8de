/*
 * Provides the shared base for table cells. An optional callback is stored at construction and is
 * fired with this cell when the positive action is chosen. GetRect reports the cell's current
 * size. An icon can be attached to or removed from the asset clip on demand. Two helper methods
 * build cached message and rest-time text fields positioned near the bottom of the cell. Destroy
 * drops the callback and the icon before the base teardown.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using UnityEngine;
using DisplayObjectContainer = pumpkin.display.DisplayObjectContainer;

public abstract class AbstractCell : AppDisplayObjectContainer, ITableCell
{
    /// <summary>
    /// Gray tints that subclasses can use to dim a cell: 180/255 is about 0.71 for the background,
    /// and 150/255 is about 0.59, a darker tint, for text.
    /// </summary>
    protected static readonly Color DARK_CELL_COLOR = new Color(180 / 255f, 180 / 255f, 180 / 255f);
    protected static readonly Color DARK_TEXT_COLOR = new Color(150 / 255f, 150 / 255f, 150 / 255f);

    /// <summary>
    /// Gap in pixels between the cell's right edge and the right edge of the rest-time text.
    /// </summary>
    protected static readonly float REST_TIME_RIGHT_MARGIN = 25;

    /// <summary>
    /// ポジティブボタン押下時のコールバック
    /// </summary>
    protected Action<ITableCell> mPositiveCallback;

    /// <summary>
    /// Null whenever no icon is attached. AddLiliaIcon sets it and RemoveLiliaIcon clears it.
    /// </summary>
    protected LiliaIcon mLiliaIcon_mc;

    public AbstractCell() { }

    public AbstractCell(Action<ITableCell> positiveCallback)
    {
        mPositiveCallback = positiveCallback;
    }

    /// <summary>
    /// Origin is always (0, 0), and the size follows the current width and height, so it grows as
    /// children are added.
    /// </summary>
    public virtual Rect GetRect()
    {
        return new Rect(0, 0, this.width, this.height);
    }

    public int Index { get; set; }

    /// <summary>
    /// リリアのアイコンを表示するか
    /// 実装拡張はAddLiliaIcon()で行う
    /// </summary>
    public bool LiliaIconEnabled
    {
        // A created but hidden icon reads false, as does a missing one.
        get { return mLiliaIcon_mc != null && mLiliaIcon_mc.visible; }
        set
        {
            if (value)
            {
                // Setting true again replaces the icon, because AddLiliaIcon removes any existing
                // one first.
                AddLiliaIcon();
            }
            else
            {
                RemoveLiliaIcon();
            }
        }
    }

    public override void Destroy()
    {
        // Cleared first so the owner gets no selection from a cell that is being destroyed.
        mPositiveCallback = null;

        RemoveLiliaIcon();

        base.Destroy();
    }

    protected void SelectPositive()
    {
        if (mPositiveCallback != null)
        {
            mPositiveCallback(this);
        }
    }

    protected virtual void AddLiliaIcon()
    {
        // Without an asset clip there is nothing to attach to, so the field stays as it was.
        if (mAsset_mc == null)
        {
            return;
        }

        // Removing first keeps at most one icon under the asset clip.
        RemoveLiliaIcon();

        mLiliaIcon_mc = new LiliaIcon();
        mAsset_mc.addChild(mLiliaIcon_mc);
    }

    private void RemoveLiliaIcon()
    {
        // With no asset clip, an existing icon field is left in place.
        if (mAsset_mc == null)
        {
            return;
        }

        if (mLiliaIcon_mc != null)
        {
            mAsset_mc.removeChild(mLiliaIcon_mc);
            mLiliaIcon_mc.Destroy();
            mLiliaIcon_mc = null;
        }
    }

    protected UnityTTFBitmapTextField CreateMessageText(Color color)
    {
        var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 30, TextFieldAlign.LEFT, false, 1.2f);
        var txt = TTFCache.Get(TTFCacheKey.BASIC_BANNER_CELL_MESSAGE, format);
        txt.width = this.width;
        txt.x = 30;
        txt.width = this.width;
        txt.y = 235;
        txt.textFormat.color = color;
        return txt;
    }
    protected UnityTTFBitmapTextField CreateRestTimeText()
    {
        var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_BASIC, 30, TextFieldAlign.RIGHT, false, 1.2f);
        var txt = TTFCache.Get(TTFCacheKey.BASIC_BANNER_CELL_RESTTIME, format);
        txt.width = 300;
        // Right-aligned against the margin: for a cell 1000 wide, x = 1000 − 25 − 300 = 675, so
        // the text ends at 975.
        txt.x = this.width - REST_TIME_RIGHT_MARGIN - txt.width;
        txt.y = 235;
        return txt;
    }
}
