/*
 * Shows a text image in the centre of the screen, using frame textNum of the "preparationText"
 * clip. The constructor puts the container at the centre of the screen, so the clip's origin lands
 * there. Create adds the view hidden to the overlay layer. Show and Remove return routines that
 * fade over 0.4 s, and Remove then detaches the view through Destroy.
 */
using System.Collections;

using pumpkin.display;

using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
    public class PreparationText : DisplayObjectContainer
    {
		internal MovieClip asset;

        private PreparationText(MovieClip mc, int textNum)
        {
            asset = mc;
            addChild(asset);
            asset.gotoAndStop(textNum);
            visible = false;
            // On a 1280x720 screen, the container sits at (640, 360).
            x = UniSWFUtils.StageRef.screenWidth / 2;
            y = UniSWFUtils.StageRef.screenHeight / 2;
        }

        public static PreparationText Create(int textNum) 
        {
            var view = new PreparationText(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "preparationText"), textNum);
            UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);
            return view;
        }

        public IEnumerator Show()
        {
            return Routine2.Serial(
                Routine2.Func(() => 
                {
                    alpha = 0; 
                    visible = true;
                }),
                Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                {
                    alpha = v;
                }).ToRoutine()
            );
        }

        public IEnumerator Remove()
        {
            return Routine2.Serial(
                Tween.Create(1, 0, 0.4f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                {
                    alpha = v;
                }).ToRoutine(),
                Routine2.Func(Destroy)
            );
        }

        public void Destroy()
        {
            UniSWFUtils.RemoveFromDisplayList(this);
        }
    }
}
