/*
 * Shows a tutorial title banner, using the frame titleNum of the "title" clip. Create adds the
 * banner hidden to the overlay layer. Show plays a sound, then fades the banner in over 0.2 s
 * while it rises 15 px from y = 15 to y = 0. Remove reverses this, fading out while the banner
 * sinks back to y = 15, and then detaches it.
 */
using System.Collections;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
    public class HowToBattleTitle : DisplayObjectContainer
    {
		internal MovieClip asset;
        private HowToBattleTitle(MovieClip mc, int titleNum)
        {
            asset = mc;
            // titleNum is used as a frame number, not as a label.
            asset.gotoAndStop(titleNum);
            addChild(asset);
            visible = false;
        }

        public static HowToBattleTitle Create(int titleNum) 
        {
            var view = new HowToBattleTitle(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "title"), titleNum);
            UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);
            return view;
        }

        public IEnumerator Show()
        {
            return Routine2.Serial(
                Routine2.Func(() => 
                {
                    visible = true;                    
                    alpha = 0;  
                    asset.y = 15; 
                    AudioManager.PlayAudioEvent("sfx_sys005");
                }),
                Routine2.Parallel(
                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                    {
                        alpha = v;
                        asset.y = 15 - 15 * v;
                    }).ToRoutine()
                )
            );
        }

        public IEnumerator Remove()
        {
            return Routine2.Serial(
                Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                {
                    alpha = v;
                    // As v falls from 1 to 0, asset.y goes from 0 to 15, which mirrors Show.
                    asset.y = 15 + 15 * -v;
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
