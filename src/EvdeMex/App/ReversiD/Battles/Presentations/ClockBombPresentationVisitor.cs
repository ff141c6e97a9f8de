/*
 * Replaces the base visitor's phased presentation with a fixed sequence of six clock-bomb slots
 * followed by a shared cleanup. AddPresentation stores at most one routine per recognised timing
 * code into its slot. The constructor's sequence reads each slot through a lambda, so a slot
 * assigned after construction still plays if it is set before the sequence reaches it. Slots left
 * unassigned play Routine2.Empty().
 */
namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public class ClockBombPresentationVisitor : PresentationVisitor
    {
        /// <summary>
        /// One slot per timing code; a second AddPresentation for the same code overwrites the
        /// first rather than queueing it.
        /// </summary>
        System.Collections.IEnumerator presentation_2D = EvdeMex.App.ReversiD.Utils.Routine2.Empty();
        System.Collections.IEnumerator presentation_5H = EvdeMex.App.ReversiD.Utils.Routine2.Empty();
        System.Collections.IEnumerator presentation_5F = EvdeMex.App.ReversiD.Utils.Routine2.Empty();
        System.Collections.IEnumerator presentation_7A = EvdeMex.App.ReversiD.Utils.Routine2.Empty();
        System.Collections.IEnumerator presentation_8F = EvdeMex.App.ReversiD.Utils.Routine2.Empty();
        System.Collections.IEnumerator presentation_9A = EvdeMex.App.ReversiD.Utils.Routine2.Empty();

        /// <summary>
        /// The base call passes a null flip list, so Location stays unset, and false for
        /// isDrawPhase.
        /// </summary>
        public ClockBombPresentationVisitor(int waveId, bool isPlayersTurn, bool isPassTraverse) : base(waveId, null, isPlayersTurn, false)
        {
            // Playback order is 5H, 5F, 7A, 8F, 9A and then 2D, not the order the fields are
            // declared in. The cleanup runs after all six slots, and Routine2.Wait(1) is appended
            // only when it is neither the player's turn nor a pass traversal.
            Presentation = EvdeMex.App.ReversiD.Utils.Routine2.Serial(
                EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => presentation_5H),
                EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => presentation_5F),
                EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => presentation_7A),
                EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => presentation_8F),
                EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => presentation_9A),
                EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => presentation_2D),
                // 処理が重なるものを並列処理するようにしたRoutine
                EvdeMex.App.ReversiD.Utils.Routine2.Parallel(// 1ターンごとの継続防御演出をリフレッシュする
                    EvdeMex.App.ReversiD.Utils.Routine2.Lazy(BattlePresentation.RefreshKeepProtectionEffects),// ライトマネージャをリバート
                    // クロックボムによるバフ付きで演出をしてしまっているのでデジットの表現のバフをもとに戻す
                    EvdeMex.App.ReversiD.Utils.Routine2.Lazy(() => EvdeMex.App.ReversiD.Utils.Routine2.Serial(
                        LightsManager.Revert(),
                        EvdeMex.App.ReversiD.Utils.Routine2.Parallel(
                            EvdeMex.App.ReversiD.Views.SkillIconLv.ShowAll(),
                            EvdeMex.App.ReversiD.Battles.Views.AbstractClockView.ShowAll()
                        )
                    ))
                ),

                // 攻撃を受ける側のターンの場合はクールタイムを足して隙ができないようにする
                // 自分のターンの場合にはパス猶予がある
                (!isPlayersTurn && !isPassTraverse) ? EvdeMex.App.ReversiD.Utils.Routine2.Wait(1) : EvdeMex.App.ReversiD.Utils.Routine2.Empty()
            );
        }

        /// <summary>
        /// Unlike the base method, nothing is wrapped with BattleAnimationScheduler.AttachEndTime,
        /// and turnCount and visitor are not read. Any code other than the six listed is silently
        /// dropped; for example, "7E" changes nothing.
        /// </summary>
        public override void AddPresentation(string at, System.Collections.IEnumerator presentation, int turnCount, EvdeMex.App.ReversiD.Battles.Core.Models.RoutingVisitor visitor)
        {
            switch (at)
            {
                case "2D":
                    presentation_2D = presentation;
                    break;
                case "5H":
                    presentation_5H = presentation;
                    break;
                case "5F":
                    presentation_5F = presentation;
                    break;
                case "7A":
                    presentation_7A = presentation;
                    break;
                case "8F":
                    presentation_8F = presentation;
                    break;
                case "9A":
                    presentation_9A = presentation;
                    break;
            }
        }
    }
}
