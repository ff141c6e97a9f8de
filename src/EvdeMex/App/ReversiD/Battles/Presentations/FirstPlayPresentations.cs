using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Tutorial.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// The presentation of a turn of the first play and the how-to battle: a turn as usual, the
    /// guide's lines coming between its steps. A move the scenario (Jsons/senario) gives a
    /// "guide" is followed by it, step by step: a title ("title", its frame), a line of the guide
    /// ("message", its id), the preparation text ("preparation"), the revenge balloon
    /// ("revenge"), a reward ("reward": GOLD or STAR) or a ring ("ring": NORMAL, WIDE or SQUARE)
    /// over the cell of the scenario's next move. They stay until the next move.
    /// </summary>
    public class FirstPlayPresentationVisitor : PresentationVisitor
    {
        public FirstPlayPresentationVisitor(int waveId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase)
            : base(waveId, fList, isPlayersTurn, isDrawPhase)
        {
            if (isDrawPhase || Location == null)
            {
                return;
            }
            var turn = BattleScenario.GetTurn(waveId, isPlayersTurn, Location.Col, Location.Row);
            Presentation = Routine2.Serial(
                FirstPlayUIPresentation.RemoveGuide(),
                Presentation,
                turn == null ? Routine2.Empty() : FirstPlayUIPresentation.Guide(turn["guide"], BattleScenario.GetTurn(waveId, turn["turn"].AsInt + 1))
            ).IgnoreChildrenEndTime();
        }
    }

    /// <summary>
    /// The screens of the first play.
    /// </summary>
    public static class FirstPlayUIPresentation
    {
        // The guide's views shown, each with its removal.
        private static readonly List<KeyValuePair<DisplayObject, Func<IEnumerator>>> sShown = new List<KeyValuePair<DisplayObject, Func<IEnumerator>>>();

        /// <summary>
        /// The end of the opening battle of the first play: the guide shown goes, and the
        /// scenario's "end" steps are shown.
        /// </summary>
        public static IEnumerator OpeningBattleEnd()
        {
            return Routine2.Serial(RemoveGuide(), Guide(BattleScenario.GetEnd(1), null), Routine2.Wait(0.5f), RemoveGuide());
        }

        /// <summary>
        /// The steps of a guide, in their order; next is the scenario's next move (where a ring
        /// points).
        /// </summary>
        public static IEnumerator Guide(JSONNode steps, JSONNode next)
        {
            if (steps == null)
            {
                return Routine2.Empty();
            }
            return Routine2.Serial(steps.Childs.Select(step => Routine2.Lazy(() => Step(step, next))).ToArray());
        }

        private static IEnumerator Step(JSONNode step, JSONNode next)
        {
            if (step["title"] != null)
            {
                var title = HowToBattleTitle.Create(step["title"].AsInt);
                Shown(title, title.Remove);
                return title.Show();
            }
            if (step["message"] != null)
            {
                var message = HowToMessage.Create(step["message"].Value);
                message.name = step["message"].Value;
                Shown(message, message.Remove);
                return message.Show();
            }
            if (step["preparation"] != null)
            {
                var text = PreparationText.Create(step["preparation"].AsInt);
                Shown(text, text.Remove);
                return text.Show();
            }
            if (step["revenge"] != null)
            {
                var balloon = RevengeBalloon.Create();
                Shown(balloon, balloon.Remove);
                return balloon.Show();
            }
            if (step["reward"] != null)
            {
                var reward = RewardDisplay.Create((RewardDisplay.Type)Enum.Parse(typeof(RewardDisplay.Type), step["reward"].Value));
                Shown(reward, reward.Remove);
                return reward.Show();
            }
            if (step["ring"] != null && next != null && GameBoardView.Instance != null)
            {
                var cell = GameBoardView.Instance[next["col"].AsInt, next["row"].AsInt];
                if (cell == null)
                {
                    return Routine2.Empty();
                }
                var ring = RingPointer.Create((RingPointer.Type)Enum.Parse(typeof(RingPointer.Type), step["ring"].Value));
                ring.name = "ring" + cell.name;
                var location = UnityUtils.WorldToScreen(cell.transform.position, null);
                ring.x = location.x;
                ring.y = location.y;
                Shown(ring, ring.Remove);
                return ring.Show();
            }
            return Routine2.Empty();
        }

        private static void Shown(DisplayObject view, Func<IEnumerator> remove)
        {
            sShown.Add(new KeyValuePair<DisplayObject, Func<IEnumerator>>(view, remove));
        }

        /// <summary>
        /// The guide's views still shown go.
        /// </summary>
        public static IEnumerator RemoveGuide()
        {
            return Routine2.Lazy(() =>
            {
                var shown = sShown.Where(view => view.Key.parent != null).ToList();
                sShown.Clear();
                return Routine2.Parallel(shown.Select(view => view.Value()).ToArray());
            });
        }
    }
}
