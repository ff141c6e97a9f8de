using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views.ClassMatch
{
    /// <summary>
    /// Notice of the class match achievements mastered in this battle: one plate for each of beat
    /// down, combo, control and variety, lit (frame 2) when the battle brought it to its maximum.
    /// The plate pops in and the lit achievements follow one after another.
    /// </summary>
    public class ClassMatchMasterPlateView : AppDisplayObjectContainer
    {
        private static readonly string[] ACHIEVEMENT_NAMES = { "beatDown", "combo", "control", "variety" };

        public ClassMatchMasterPlateView()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "masterPlate"));
            mAsset_mc.mouseEnabled = mAsset_mc.mouseChildrenEnabled = false;
            visible = false;
        }

        public IEnumerator Show(ClassMatchRegistDTO classup)
        {
            bool[] mastered = { classup.MasterBeatDown, classup.MasterCombo, classup.MasterControl, classup.MasterVariety };
            var steps = new IEnumerator[ACHIEVEMENT_NAMES.Length + 1];

            steps[0] = Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeOutBack)
                .OnStart(() =>
                {
                    AudioManager.PlayAudioEvent("sfx_sys061_s");
                    visible = true;
                })
                .OnUpdate((v) => { scaleX = scaleY = v; })
                .ToRoutine();

            for (int i = 0; i < ACHIEVEMENT_NAMES.Length; i++)
            {
                var plate_mc = AsMovieClip(mAsset_mc, ACHIEVEMENT_NAMES[i]);
                plate_mc.gotoAndStop(1);
                if (!mastered[i])
                {
                    steps[i + 1] = Routine2.Empty();
                    continue;
                }
                steps[i + 1] = Routine2.Serial(
                    Routine2.Wait(0.2f),
                    Routine2.Func(() =>
                    {
                        plate_mc.gotoAndStop(2);
                        AudioManager.PlayAudioEvent("sfx_sys062_s");
                    })
                );
            }
            return Routine2.Serial(steps);
        }
    }
}
