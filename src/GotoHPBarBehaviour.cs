/*
 * Flies a damage display from where it sits to a point on an HP bar, shrinking it to nothing, then
 * passes the damage to the bar. Behave chains a delayed 0.45 s tween, the bar's Damaged routine,
 * and a final step that unregisters the display and fires the reached callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Battles.Views;

public class GotoHPBarBehaviour
{
    readonly HpBar _dest;
    DisplayObject _dmgDisp;
    float _dmgDispInitScale;

    Vector2 destLoc;
    Vector2 _begin = Vector2.zero;

    public GotoHPBarBehaviour(HpBar dest, DisplayObject dmgDisp)
    {
        this._dest = dest;
        this._dmgDisp = dmgDisp;
        // The shrink is relative to the scale at construction.
        this._dmgDispInitScale = _dmgDisp.scaleX;
    }

    internal IEnumerator Behave(float delay, int turnCount, HP_DamagePresentationVO damageVO, Action onStart = null, Action ReachedHPBar = null)
    {
        return Routine2.Serial
        (
            Tween.Create(0, 1, 0.45f, delay, Easing.easeInBack)
                .OnStart(() =>{
                    
                    if (onStart != null) onStart();
                    
                    // Read when the tween starts, not at construction, so the flight begins where
                    // the display sits after the delay.
                    _begin = new Vector2(_dmgDisp.x, _dmgDisp.y);

                    // Only a value of 1 skips registering the display with the bar and targets the
                    // damage-display point.
                    if (damageVO.Value_Protection == 1)
                    {
                        destLoc = _dest.DamageDisplayDestination;
                    }
                    else
                    {
                        _dest.RegisterProgressDmgDisp(_dmgDisp);

                        destLoc = _dest.ProtectionDestination;
                    }
                })
                .OnUpdate(t => _GotoLocation(t, _begin))
                .ToRoutine(),

            Routine2.Lazy(()=> 
                _dest.Damaged(turnCount, _dmgDisp, damageVO)
            ),

            Routine2.Func(()=>{

                _dest.RemoveProgressDmgDisp(_dmgDisp);

                if(ReachedHPBar != null)
                    ReachedHPBar();
            })
        );
    }

    void _GotoLocation(float v, Vector2 begin)
    {
        var pos = Vector2.Lerp(begin, destLoc, v);

        _dmgDisp.x = pos.x;
        _dmgDisp.y = pos.y;

        // At v = 0.5 the display is halfway to destLoc at half its initial scale; at v = 1 its
        // scale is zero.
        var scale = (1 - v) * _dmgDispInitScale;
        _dmgDisp.scaleX = scale;
        _dmgDisp.scaleY = scale;
    }
}
