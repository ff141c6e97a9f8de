using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views.ClassMatch.StageEffect
{
    /// <summary>
    /// The class plate of the result screen: it shows the class before the battle, and a class-up
    /// or class-down effect turns it to the class after. Given a parent, it adds itself to it.
    /// </summary>
    public class ClassPlateStageEffect : AppDisplayObjectContainer, IStageEffect
    {
        private ClassMatchIconView mIcon_mc;
        private ClassMatchId mClassIdAfter;
        private ClassUpLabelEffect mClassUpLabel_mc;

        public ClassPlateStageEffect(DisplayObjectContainer parent)
        {
            AddAsset(null);
            mIcon_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN);
            mAsset_mc.addChild(mIcon_mc);
            mouseEnabled = mouseChildrenEnabled = false;

            if (parent != null)
            {
                parent.addChild(this);
            }
        }

        public void SetClassId(ClassMatchId classId)
        {
            mIcon_mc.Show(classId);
        }

        public void BuildForClassUP(ClassMatchId classIdAfter)
        {
            mClassIdAfter = classIdAfter;
            if (mClassUpLabel_mc == null)
            {
                mClassUpLabel_mc = new ClassUpLabelEffect();
                mClassUpLabel_mc.x = mIcon_mc.width * 0.5f;
                mClassUpLabel_mc.y = mIcon_mc.height;
                addChild(mClassUpLabel_mc);
            }
        }

        public void BuildForClassDown(ClassMatchId classIdAfter)
        {
            mClassIdAfter = classIdAfter;
        }

        /// <summary>
        /// The plate shrinks, turns to the new class and grows back, then the class-up label drops
        /// in; the routine ends with the label.
        /// </summary>
        public IEnumerator StartClassUpEffect()
        {
            bool labelDone = mClassUpLabel_mc == null;
            return Routine2.Serial(
                ChangePlate(),
                Routine2.Func(() =>
                {
                    AudioManager.PlayAudioEvent("sfx_sys062_s");
                    if (mClassUpLabel_mc != null)
                    {
                        mClassUpLabel_mc.StartAnimation(() => { labelDone = true; });
                    }
                }),
                WaitUntil(() => labelDone)
            );
        }

        /// <summary>
        /// The experience bar, when given, first runs down to the lower class, then the plate turns
        /// to it.
        /// </summary>
        public IEnumerator StartClassDownEffect(ClassMatchExpView expView = null, ClassMatchRegistDTO classup = null)
        {
            return Routine2.Serial(
                (expView != null && classup != null) ? expView.UpdateBarInClassDown(classup) : Routine2.Empty(),
                ChangePlate()
            );
        }

        public void Dispose()
        {
            RemoveTweens(mIcon_mc);
            if (mIcon_mc != null)
            {
                mIcon_mc.Destroy();
            }
            UniSWFUtils.RemoveFromDisplayList(this);
        }

        private IEnumerator ChangePlate()
        {
            return Routine2.Serial(
                Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInExpo)
                    .OnUpdate((v) => { mIcon_mc.scaleY = v; })
                    .ToRoutine(),
                Routine2.Func(() => { mIcon_mc.Show(mClassIdAfter); }),
                Tween.Create(0f, 1f, 0.3f, 0f, Easing.easeOutBack)
                    .OnUpdate((v) => { mIcon_mc.scaleY = v; })
                    .ToRoutine()
            );
        }

        private static IEnumerator WaitUntil(System.Func<bool> done)
        {
            while (!done())
            {
                yield return null;
            }
        }
    }
}
