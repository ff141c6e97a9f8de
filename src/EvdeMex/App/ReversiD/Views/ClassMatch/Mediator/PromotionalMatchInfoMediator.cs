/*
 * Builds the promotion part of the class-match result screen from a DTO snapshot and queues all of
 * its animations into one serial routine. The constructor creates the PromonalMatchStageEffectView
 * on this clip and queues one of three promotion effects: clear, fail, or the in-progress step. It
 * then appends a class-up effect after a one-second wait, or a class-down effect. Nothing plays
 * until the caller iterates the enumerator from StartEffect, and Dispose releases both child
 * views. The DTO copies class IDs, promotion progress and the end/clear and up/down flags out of a
 * ClassMatchRegistProxy, so the mediator reads only those copied values.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views.ClassMatch.StageEffect;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views.ClassMatch.Mediator {
    public class PromotionalMatchInfoMediator : MovieClip {
        public PromotionalMatchInfoMediator(PromotionalMatchInfoMediatorDTO dto) {
            _promotionalView = new PromonalMatchStageEffectView(this,
                LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "PromotionalBattle"));
            // Build must run before any Show* call, because ShowPromotionMatchClear reads the aura
            // that Build creates at the moment the routine is composed.
            _promotionalView.Build(new PromotionalBattleDTO(dto.PromotionalBattleBefore, dto.PromotionalBattleResult));

            // Ended and cleared gives the clear effect, ended and not cleared gives the fail
            // effect, and a series still in progress only animates the newly decided icon.
            var PromotionalEffect = dto.IsPromotionalMatchEnd
                ? dto.IsPromotionalMatchClear ? _promotionalView.ShowPromotionMatchClear() : _promotionalView.ShowPromotionMatchFail()
                : _promotionalView.ShowStageEffect();
            
            // The promotion effect is queued first, so any class plate effect plays only after it
            // finishes.
            _effectTask.Add(PromotionalEffect);
            
            _classPlateStageEffect = new ClassPlateStageEffect(this);
            _classPlateStageEffect.SetClassId(dto.ClassMatchIdBefore);

            // Class-up is checked first, so if both flags were true only the class-up effect would
            // be queued; if neither is true, no plate effect is built.
            if (dto.IsClassUp) {
                _classPlateStageEffect.BuildForClassUP(dto.ClassMatchIdAfter);
                // Only class-up gets this one-second pause; class-down starts as soon as the
                // promotion effect ends.
                _effectTask.Add(Routine2.Wait(1f));
                _effectTask.Add(_classPlateStageEffect.StartClassUpEffect());
            } else if (dto.IsClassDown) {
                _classPlateStageEffect.BuildForClassDown(dto.ClassMatchIdAfter);
                _effectTask.Add(_classPlateStageEffect.StartClassDownEffect());
            }
            
            // This call comes after the effects are composed, which works because the target icon
            // is looked up lazily when its routine runs, not when it is built.
            _promotionalView.AddChildrenResultIconList();

            // Turns off mouse input on this clip and all its children, so the result display never
            // catches clicks.
            mouseEnabled = mouseChildrenEnabled = false;
        }
        
        /// <summary>
        /// Returns the same Routine2 instance on every call, so it should be iterated only once;
        /// after Dispose this returns null.
        /// </summary>
        public IEnumerator StartEffect() { return _effectTask; }
        
        public void Dispose() {
            // The child views are disposed before removeAllChildren runs, and each is nulled so a
            // second Dispose call skips it.
            if (_classPlateStageEffect != null) {
                _classPlateStageEffect.Dispose();
                _classPlateStageEffect = null;
            }
            
            if (_promotionalView != null) {
                _promotionalView.Dispose();
                _promotionalView = null;
            }

            _effectTask = null;

            removeAllChildren();
        }

        private ClassPlateStageEffect _classPlateStageEffect;
        private PromonalMatchStageEffectView _promotionalView;
        private Routine2 _effectTask = Routine2.Serial();
    }

    public class PromotionalMatchInfoMediatorDTO
    {
        /// <summary>
        /// Reads the before and after registrations for class IDs and the result registration for
        /// promotion progress, so the DTO does not depend on the proxy after construction.
        /// </summary>
        public PromotionalMatchInfoMediatorDTO(ClassMatchRegistProxy proxy) {
            ClassMatchIdBefore = proxy.ClassMatch.ClassMatchRegistBefore.ClassID;
            ClassMatchIdAfter = proxy.ClassMatch.ClassMatchRegistAfter.ClassID;
            IsClassUp = proxy.IsClassUp;
            IsClassDown = proxy.IsClassDown;
            ClassMatchRegistDTO = new ClassMatchRegistDTO(proxy.ClassMatch);
            PromotionalBattleBefore = proxy.ClassMatch.ClassMatchRegistBefore.PromotionalBattle;
            PromotionalBattleResult = proxy.ClassMatch.ClassMatchRegistResult.PromotionalBattle;
            IsPromotionalMatchEnd = proxy.ClassMatch.IsPromotionalMatchEnd;
            IsPromotionalMatchClear = proxy.ClassMatch.IsPromotionalMatchClear;
        }

        public PromotionalBattleVO PromotionalBattleBefore { get; private set; }
        public PromotionalBattleVO PromotionalBattleResult { get; private set; }
        public bool IsPromotionalMatchEnd { get; private set; }
        public bool IsPromotionalMatchClear { get; private set; }

        public ClassMatchId ClassMatchIdBefore { get; private set; }
        public ClassMatchId ClassMatchIdAfter { get; private set; }
        public bool IsClassUp { get; private set; }
        public bool IsClassDown { get; private set; }
        public ClassMatchRegistDTO ClassMatchRegistDTO { get; private set; }
        
        /// <summary>
        /// Lists every captured value for logging or debugging.
        /// </summary>
        public override string ToString() {
            return string.Format("[PromotionalMatchInfoMediatorDTO: PromotionalBattleBefore={0}, PromotionalBattleResult={1}, IsPromotionalMatchEnd={2}, IsPromotionalMatchClear={3}, ClassMatchIdBefore={4}, ClassMatchIdAfter={5}, IsClassUp={6}, IsClassDown={7}, ClassMatchRegistDTO={8}]", 
                PromotionalBattleBefore,
                PromotionalBattleResult,
                IsPromotionalMatchEnd,
                IsPromotionalMatchClear,
                ClassMatchIdBefore,
                ClassMatchIdAfter,
                IsClassUp,
                IsClassDown,
                ClassMatchRegistDTO);
        }
    }
}
