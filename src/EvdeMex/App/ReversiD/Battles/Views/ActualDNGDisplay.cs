/*
 * Pops up a red damage number next to an HP bar, shakes it and fades it out. Create runs the shake
 * and the fade together and destroys the number only after both have finished.
 */
using System;
using System.Collections;
using System.Linq;    
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Battles.Views {
    public class ActualDNGDisplay {
               public static void Create(Vector2 loc, HpBar hpbar, int dmg, PlayerType type) {
            var disp = new ActualDNGDisplay(loc, hpbar, dmg, type);            
            UnityUtils.StartCoroutine (Routine2.Serial (new IEnumerator[]{
                Routine2.Parallel (new IEnumerator[]{
                    disp.Show(),
                    disp.Hide()
                }),
                Routine2.Func(disp.Destroy)
            }));
        }

        BitmapFontDisplay actualDisp;
        float initX;
        float initY;

        public ActualDNGDisplay(Vector2 loc, HpBar hpbar, int dmg, PlayerType type) {
            actualDisp = BitmapFontDisplay.Create(LinkageSWF.BATTLE_HP_BAR, NumberStyle.RED126, Align.CENTER, 0.8f);
            actualDisp.Size = 84f;
            // The damage is shown as a negative number, so a damage of 30 reads -30.
            actualDisp.Num = -dmg;
            actualDisp.x = loc.x;
            actualDisp.name = "actualDisp";
            // Player numbers sit 60 units above the bar and all others 15 units below it, measured
            // in the bar parent's coordinates and then converted to screen space.
            var y = (float)(type == PlayerType.PLAYER ? hpbar.y - 60 : hpbar.y + 15);
            var ypos = hpbar.parent.localToGlobal (new Vector2 (0, y));
            actualDisp.y = ypos.y;
            // Every damage number on the overlay, the new one included, is removed and re-added in
            // ascending x order, so their stacking follows their horizontal position.
            var list = UniSWFUtils.getAllChildren<DisplayObject>(UniSWFUtils.GetLayer(Layer.OVERLAY)).Where(disp => disp.name == "actualDisp").ToList();
            list.Add (actualDisp);
            list.Sort ((a, b) => a.x == b.x ? 0 : a.x > b.x ? 1 : -1);
            list.ForEach (disp => {
                UniSWFUtils.RemoveFromDisplayList(disp);
                UniSWFUtils.AddToDisplayList (disp, true, Layer.OVERLAY);
            });
            UniSWFUtils.ForceInStageRect (actualDisp);

            // Rest position after the number is clamped into the stage; the shake moves around
            // this point.
            initX = actualDisp.x;
            initY = actualDisp.y;
        }
        IEnumerator Show() {
            var t = 0f;
            var strength = 2f;
            // Strength falls from 2 by 0.05 per frame, so the shake lasts about 40 frames.
            // Stepping t by 1.57 swings the cosine roughly through 1, 0, -1 and 0, and adding
            // strength keeps x at or to the right of initX.
            while (strength > 0 && actualDisp != null) {
                actualDisp.x = initX + Mathf.Cos (t) * strength + strength;
                actualDisp.y = initY + Mathf.Cos (t + 0.2f) * strength;
                strength -= 0.05f; t += 1.57f;
                yield return null;
            }
        }
        IEnumerator Hide() {
            // Fades from full opacity to none over 0.4 seconds, after a 0.7-second wait.
            return Tween.Create (1, 0, 0.4f, 0.7f, Easing.easeInOutExpo)
                .OnUpdate (v => actualDisp.alpha = v)
                .ToRoutine ();
        }
        void Destroy() {
            actualDisp.Destroy ();
            actualDisp = null;
        }
    }
}
