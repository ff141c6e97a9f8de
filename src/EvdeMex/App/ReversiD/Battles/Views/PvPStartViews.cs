/*
 * Builds the opening screen of a PvP match from an animation clip plus one text field holding the
 * two names. Create on either subclass picks the clip, "PvPStart2" or "PvPStart3", through a
 * private constructor. Callers then run Build's routine to fill in the names, run Show's routine
 * to put the view on the overlay layer, and call Destroy to take it off. Build and Show change
 * nothing until their returned routines run.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System;
    using System.Collections;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.PvPs;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.text;
    using UnityEngine;

    /// <summary>
    /// The start of a PvP match: both players, their tribes and ranks, face to face.
    /// </summary>
    public abstract class PvPStartViewBase : DisplayObjectContainer, IPvPStartView
    {
        private readonly TextField _names;

        /// <summary>
        /// assetName names both this container and the clip taken from the BATTLE_PVP_START
        /// linkage.
        /// </summary>
        protected PvPStartViewBase(string assetName)
        {
            name = assetName;
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP_START, assetName);
            asset.name = "asset";
            addChild(asset);
            _names = new TextField();
            _names.name = "names";
            addChild(_names);
            visible = false;
        }

        public string PlayerName { get; private set; }
        public string OpponentName { get; private set; }

        public IEnumerator Build(Tribe playerTribe, Tribe opponentTribe, string playerName, string opponentName, bool isPlayerOfficial,
                                 bool isOpponentOfficial, Texture2D tex_player, Texture2D tex_opposite, PvPType pvpType = PvPType.UNKNOWN,
                                 string playerClassMatchId = null, string bossClassMatchId = null,
                                 int playerContinuousWinCount = 0, int playerRanking = 0,
                                 int opponentContinuousWinCount = 0, int opponentRanking = 0,
                                 string playerClassRankId = null, string oppositeClassRankId = null,
                                 BWMatchTeam bwOwnerTeam = BWMatchTeam.UNKNOWN,
                                 BWMatchTeam bwOpponentTeam = BWMatchTeam.UNKNOWN)
        {
            return Routine2.Func(() =>
            {
                PlayerName = playerName;
                OpponentName = opponentName;
                _names.text = string.Format("{0}  VS  {1}", playerName, opponentName);
                // A BW battle's teams by the names of the match (PvP's BlackTeamName, WhiteTeamName).
                if (bwOwnerTeam != BWMatchTeam.UNKNOWN)
                {
                    // The opponent's team also goes through TeamName, so an UNKNOWN opponent team
                    // shows as the white team's name.
                    _names.text += string.Format("\n{0}  VS  {1}", TeamName(bwOwnerTeam), TeamName(bwOpponentTeam));
                }
            });
        }

        /// <summary>
        /// B and BLACK map to the black team's name. Every other value, UNKNOWN included, maps to
        /// the white team's.
        /// </summary>
        private static string TeamName(BWMatchTeam team)
        {
            return team == BWMatchTeam.B || team == BWMatchTeam.BLACK ? PvP.Instance.BlackTeamName : PvP.Instance.WhiteTeamName;
        }

        /// <summary>
        /// Each time the routine runs, it adds the view to the overlay layer, shows it, waits one
        /// second and then calls callback if one was given. The view stays shown afterwards.
        /// </summary>
        public IEnumerator Show(Action callback = null)
        {
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    UniSWFUtils.AddToDisplayList(this, true, Layer.OVERLAY);
                    visible = true;
                }),
                Routine2.Wait(1.0f),
                Routine2.Func(() =>
                {
                    if (callback != null) callback();
                }));
        }

        /// <summary>
        /// Only removes the view from the display list; the names set by Build stay on the object.
        /// </summary>
        public void Destroy()
        {
            UniSWFUtils.RemoveFromDisplayList(this);
        }
    }

    public class PvPStartView2Layers : PvPStartViewBase
    {
        private PvPStartView2Layers() : base("PvPStart2") { }

        /// <summary>
        /// The constructor is private, so this is the only way to get the two-layer view.
        /// </summary>
        public static IPvPStartView Create()
        {
            return new PvPStartView2Layers();
        }
    }

    public class PvPStartView3Layers : PvPStartViewBase
    {
        private PvPStartView3Layers() : base("PvPStart3") { }

        /// <summary>
        /// Works like the two-layer factory, but with the three-layer clip.
        /// </summary>
        public static IPvPStartView Create()
        {
            return new PvPStartView3Layers();
        }
    }
}
