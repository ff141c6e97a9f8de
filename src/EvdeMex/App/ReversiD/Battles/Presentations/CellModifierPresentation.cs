/*
 * Plays the board animations for recorded cell changes. Presentation walks the registry's groups
 * in order. Within each group it runs one routine per changed cell in parallel, wrapped with
 * EndTime(0.7f), before moving to the next group. Each entry applies at most one change, by
 * priority: tribe first, then special cell type, then clearing the cell. An entry with none of
 * these plays nothing. The ChangeCell overloads play the same sound and update the matching
 * GameBoardView cell.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    public static class CellModifierPresentation
    {
        public static IEnumerator Presentation(CellModifyRegistroy registory, IBoard board)
        {
            GameBoardView boardView = GameBoardView.Instance;

            return Routine.Serial(
                registory.GetAllInfo()
                    .Select(info =>
                        Routine2.Parallel(
                            info.Select(mInfo => {
                                // The cell is looked up on the live board by the entry's location,
                                // and the view is then matched through that cell's location.
                                var c = board.GetCellByLocation(mInfo.cell.Location);
                                var l = c.Location;
                                // A missing location or view is logged and replaced with an empty
                                // routine, so the rest of the group still plays.
                                if (l == null)
                                {
                                    Debug.LogError(string.Format("cell.Location is null. {0},{1}", c.Col, c.Row));
                                    return Routine2.Empty();
                                }
                                var v = boardView.GetCellByLocation(l);
                                if (v == null)
                                {
                                    Debug.LogError(string.Format("cellView is null. {0},{1}", l.Col, l.Row));
                                    return Routine2.Empty();
                                }

                                // A tribe change wins over a special type, and both win over
                                // toEmpty.
                                if (mInfo.tribe != Common.Essentials.Tribe.None)
                                {
                                    return ChangeCell(l, mInfo.tribe, mInfo.owner);
                                }
                                else if (mInfo.special != Common.Essentials.SpecialCellType.None)
                                {
                                    return ChangeCell(l, mInfo.special, mInfo.owner);
                                }
                                else if (mInfo.toEmpty)
                                {
                                    return ChangeCell(l);
                                }

                                return Routine2.Empty();
                            })
                        ).EndTime(0.7f)
                    )
                    .Cast<IEnumerator>()
            );
        }

        /// <summary>
        /// This is an iterator, so the sound and the view changes happen when the routine first
        /// runs, not when it is called. It then yields one frame.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc, Common.Essentials.Tribe tribe, Common.Essentials.Region owner)
        {
            AudioManager.PlayAudioEvent("sfx_btl037");
            var cellView = GameBoardView.Instance.GetCellByLocation(loc);
            cellView.Tribe = tribe;
            cellView.SpecialCellOwner = owner;
            cellView.ShowCellModifyEffect(tribe, owner);
            yield return null;
        }

        /// <summary>
        /// Same as the tribe overload, except that it sets the special cell type and shows that
        /// effect.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc, Common.Essentials.SpecialCellType special, Common.Essentials.Region owner)
        {
            AudioManager.PlayAudioEvent("sfx_btl037");
            var cellView = GameBoardView.Instance.GetCellByLocation(loc);
            cellView.SpecialCellType = special;
            cellView.SpecialCellOwner = owner;
            cellView.ShowCellModifyEffect(special, owner);
            yield return null;
        }

        /// <summary>
        /// This is not an iterator, so the view lookup and null check happen as soon as it is
        /// called. The sound and effect run at once, and the tribe and special type are removed
        /// after Routine2.Then's 0.5 delay.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc)
        {
            var cellView = GameBoardView.Instance.GetCellByLocation(loc);
            if (cellView == null)
            {
                return Routine2.Empty();
            }

            return Routine2.Parallel(
                Routine2.Func(() =>
                {
                    AudioManager.PlayAudioEvent("sfx_btl037");
                    cellView.ShowCellModifyEffect();
                }),
                Routine2.Then(0.5f, 
                    Routine2.Func(() => { cellView.RemoveTribeAndSpecialCellType(); })
                )
            );
        }
    }
}
