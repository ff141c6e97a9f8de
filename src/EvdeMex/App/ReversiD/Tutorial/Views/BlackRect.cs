/*
 * Builds a full-screen rectangle that fades in and out over other content. Create makes the view
 * from the "blackRect" clip, hides it and adds it to the overlay layer. Show and Remove only build
 * routines, so the caller has to run them. Remove fades the alpha to 0 and then detaches the view
 * through Destroy.
 */
using System.Collections;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
    public class BlackRect : DisplayObjectContainer
    {
		internal MovieClip asset;

        private BlackRect(MovieClip mc)
        {
            asset = mc;
            addChild(asset);
            visible = false;

            // The clip is made 40 px larger than the screen in each direction and then centred, so
            // 20 px overhang every edge; for a 1280-wide screen, width is 1320 and x = (1280 -
            // 1320) / 2 = -20.
            asset.width  = UniSWFUtils.StageRef.screenWidth  + 40;
            asset.height = UniSWFUtils.StageRef.screenHeight + 40;

            asset.x = (UniSWFUtils.StageRef.screenWidth  - asset.width)  / 2;
            asset.y = (UniSWFUtils.StageRef.screenHeight - asset.height) / 2;
        }

        public static BlackRect Create() 
        {
            var view = new BlackRect(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "blackRect"));
            UniSWFUtils.AddToDisplayList(view, false, Layer.OVERLAY);
            return view;
        }

        /// <summary>
        /// feedTime is the fade-in length in seconds. Alpha is set to 0 before the view becomes
        /// visible, so it never shows at its last alpha.
        /// </summary>
        public IEnumerator Show(float feedTime = 0.2f)
        {
            return Routine2.Serial(
                Routine2.Func(() => {
                    alpha   = 0;
                    visible = true;
                }),
                Tween.Create(0, 1, feedTime, 0, Easing.easeInOutExpo).OnUpdate(v => 
                {
                    alpha = v;
                }).ToRoutine()
            );
        }

        public IEnumerator Remove()
        {
            return Routine2.Serial(
                Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => 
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
