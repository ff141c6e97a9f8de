/*
 * Turn-start banner drawn from an SWF movie clip, keeping one instance per player type and
 * re-adding it to the overlay layer each time Create is called. The constructor hides every part
 * of the clip, sets the label's frames from the player type and region, and records the resting y
 * of each "typo" child. Show runs the label and typo fade-in, a one second hold and the fade-out
 * side by side, then removes the banner and increments Counter. ShowIn and ShowOut run only the
 * first or second half, and only ShowOut removes and counts. Destroy clears the cache so the next
 * Create builds fresh instances.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static EvdeMex.App.ReversiD.Assets.LinkageSWF;

public class TurnStartDisplay : DisplayObjectContainer
{
    /// <summary>
    /// Keyed by player type only, so the region passed to the first Create for a type is kept for
    /// later calls with other regions.
    /// </summary>
    private static Dictionary<PlayerType, TurnStartDisplay> cache = null;
    /// <summary>
    /// Stagger between successive typo children, in tween progress units (0 to 1).
    /// </summary>
    protected readonly float dly = 0.07f;
    private List<DisplayObject> children;
    private Dictionary<DisplayObject, float> begin;
    /// <summary>
    /// Counts finished Show and ShowOut runs; Initialize overwrites it with the given value.
    /// </summary>
    public static int Counter { get; private set; }
    protected MovieClip _asset;
    protected MovieClip _label;
    private int labelY;

    public TurnStartDisplay(MovieClip asset, PlayerType type = PlayerType.UNKNOWN, Region region = Region.UNKNOWN)
    {
        _asset = asset;
        addChild(asset);
        _label = asset.getChildByName<MovieClip>("turnText");
        if (_label != null)
        {
            // Frames are picked by the enums' integer values.
            _label.gotoAndStop((int)type);
            _label.getChildByName<MovieClip>("piece").gotoAndStop((int)region);
            labelY = (int)_label.y;
        }
        children = UniSWFUtils.getAllChildren<DisplayObject>(_asset).ToList();
        // Every part is hidden first; the list is then replaced by the "typo" children alone.
        children.ForEach(d => d.visible = false);
        children = UniSWFUtils.GetAllChildrenByName<DisplayObject>(_asset, "typo").ToList();
        // Resting y per typo, the base for every offset applied in the tweens.
        begin = Enumerable.ToDictionary<DisplayObject, DisplayObject, float>(children, child => child, child => child.y);
        children.ForEach(typo => typo.visible = false);
    }

    public static void Initialize(int forceResetCounter)
    {
        Counter = forceResetCounter;
    }

    public static TurnStartDisplay Create(PlayerType type, Region region)
    {
        TurnStartDisplay disp = null;
        // Created lazily here and set back to null by Destroy.
        cache = cache ?? new Dictionary<PlayerType, TurnStartDisplay>();
        if (cache.ContainsKey(type))
        {
            disp = cache[type];
        }
        else 
        {
            string display = type == PlayerType.PLAYER ? "yourTurn" : "enemyTurn";
            disp = new TurnStartDisplay(LinkageSWF.CreateMovieClip(BATTLE_UI_COMMON, display), type, region);
            // Position comes from world point (0, 1.1, 0) projected to screen, set once when the
            // instance is built.
            Vector2 pos = UnityUtils.WorldToScreen(new Vector3(0, 1.1f, 0), null);
            disp.x = pos.x;
            disp.y = pos.y;
            cache[type] = disp;
        }
        UniSWFUtils.AddToDisplayList(disp, true, Layer.OVERLAY);
        return disp;
    }

    public static void Destroy()
    {
        if (cache == null)
        {
            return;
        }
        // Takes every cached banner off the display list before dropping the cache.
        cache.Values.ToList().ForEach(UniSWFUtils.RemoveFromDisplayList);
        cache = null;
    }

    public virtual IEnumerator Show(bool isPlayersTurn)
    {
        // The label, typo and sound steps run in parallel; removal and the Counter increment
        // follow after all of them finish.
        return Routine2.Serial(
            Routine2.Parallel(
                LabelAnimation(),
                TypoAnimation(),
                Routine2.Func(() =>
                {
                    if (isPlayersTurn)
                    {
                        AudioManager.PlayAudioEvent("sfx_btl049");
                    }
                })),
                Routine2.Func(() =>
                {
                    UniSWFUtils.RemoveFromDisplayList(this);
                    Counter++;
                }
            ));
    }
    public virtual IEnumerator ShowOut(bool isPlayersTurn)
    {
        return Routine2.Serial(
                Routine2.Parallel(
                  LabelAnimationOut(),
                  TypoAnimationOut()),
                  Routine2.Func(() =>
                  {
                    UniSWFUtils.RemoveFromDisplayList(this);
                    Counter++;
                  }));
    }

    public virtual IEnumerator ShowIn(bool isPlayersTurn)
    {
        // Leaves the banner on the display list and does not change Counter.
        return Routine2.Parallel(
                LabelAnimationIn(),
                TypoAnimationIn(),
                Routine2.Func(() =>
                {
                    if (isPlayersTurn)
                    {
                        AudioManager.PlayAudioEvent("sfx_btl049");
                    }
                }));
    }

    protected IEnumerator TypoAnimationIn()
    {
        return Tween.Create(0, 1, 0.3f, 0, Easing.linear)
            .OnStart(() =>
            {
                children.ForEach(typo =>
                {
                    typo.alpha = 0;
                    typo.visible = true;
                    typo.y = begin[typo];
                });
            })
            .OnUpdate(v =>
            {
              int dim = 1;
              for (var i = 0; i < children.Count; i++)
              {
                DisplayObject typo = children[i];
                // Example at v = 0.14: typo 0 gets 0.14, typo 1 gets 0.07, typo 2 gets 0 and the
                // return stops the loop, so it and all later typos are left as set in OnStart this
                // frame.
                var cv = v - (i * dly * dim);
                if (cv <= 0) {
                    return;
                }
                cv = cv > 1 ? 1 : cv;
                float ratio = EaseType.easeOutExpo(1, 0, cv);
                // With ratio 1 a typo sits 20 units past its rest y at alpha 0; with ratio 0 it is
                // at rest and fully opaque.
                typo.y = (ratio * 20) + begin[typo];
                typo.alpha = 1 - ratio;
              }
            })
            .ToRoutine();
    }

    protected IEnumerator TypoAnimationOut()
    {
        return Tween.Create(0, 1, 0.2f, 0, Easing.easeOutExpo)
            .OnUpdate(v =>
            {
              for (var i = 0; i < children.Count; i++)
              {
                DisplayObject typo = children[i];
                // Moves every typo together by up to 30 units the other way while fading it out;
                // OnComplete then hides them.
                typo.y = (v * -30) + begin[typo];
                typo.alpha = 1 - v;
              }
            })
            .OnComplete(() => {
                children.ForEach(typo =>
                {
                    typo.visible = false;
                });
            })
            .ToRoutine();
    }

    protected IEnumerator TypoAnimation()
    {
        return Routine2.Serial(
                TypoAnimationIn(),
                Routine2.Wait(1f),
                TypoAnimationOut()
            );
    }

    private IEnumerator LabelAnimationIn()
    {
        if (_label == null)
        {
            return Routine2.Empty();
        }
        return Tween.Create(0, 1, 0.3f, 0, Easing.easeOutExpo)
            .OnStart(() => 
            {
                _label.visible = true;
                _label.alpha = 0;
                _label.y = labelY + 20;
            })
            .OnUpdate(v =>
            {
                _label.alpha = v;
                // The y offset shrinks from 10 to 0 as the label fades in.
                _label.y = labelY  + (1 - v) * 10;
            })
            .ToRoutine();
    }

    private IEnumerator LabelAnimationOut()
    {
        if (_label == null)
        {
            return Routine2.Empty();
        }
        // The tween runs from 1 to 0, so v is the alpha and the y offset grows from 0 to -30 as
        // the label fades.
        return Tween.Create(1, 0, 0.2f, 0, Easing.easeOutExpo)
            .OnUpdate(v =>
            {
                _label.alpha = v;
                _label.y = labelY + (1 - v) * -30;
            })
            .ToRoutine();
    }

    private IEnumerator LabelAnimation()
    {
        if (_label == null)
        {
            return Routine2.Empty();
        }
        // Total 1.5 seconds: 0.3 in, 1 held, 0.2 out, matching TypoAnimation's steps.
        return Routine2.Serial(
                LabelAnimationIn(),
                Routine2.Wait(1f),
                LabelAnimationOut()
            );
    }
}
