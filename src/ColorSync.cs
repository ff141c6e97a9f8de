/*
 * Drives a target's color transform from four guide display objects: each guide's alpha becomes
 * one channel of a Color, so animating the guides' alpha tints the target.
 */
using pumpkin.display;
using UnityEngine;

public class ColorSync
{
    public ColorSync(DisplayObject guide_R, DisplayObject guide_G, DisplayObject guide_B, DisplayObject guide_A)
    {
        // A null guide is replaced by a new DisplayObject so Sync can read every channel without a
        // null check.
        this.ctfm_R = guide_R ?? new DisplayObject();
        this.ctfm_G = guide_G ?? new DisplayObject();
        this.ctfm_B = guide_B ?? new DisplayObject();
        this.ctfm_A = guide_A ?? new DisplayObject();
    }

    public void Sync(DisplayObject target)
    {
        if (target == null) return;
        this._color.r = this.ctfm_R.alpha;
        this._color.g = this.ctfm_G.alpha;
        this._color.b = this.ctfm_B.alpha;
        this._color.a = this.ctfm_A.alpha;
        target.colorTransform = this._color;
    }
    
    private readonly DisplayObject ctfm_R;

    private readonly DisplayObject ctfm_G;

    private readonly DisplayObject ctfm_B;

    private readonly DisplayObject ctfm_A;

    private Color _color;
}
