/*
 * Base for the screens of the PvP ready flow. It reads its match state from the enclosing
 * PvPReadyNavigationController and uses ReadyType to choose the navigation bar text, colour and
 * icon and the board to play. The property getters and the forwarding actions first check for a
 * missing controller, and then give null or do nothing. Subclasses set ReadyType and call the
 * protected actions, which pass cancel, close, fail and invite-cancel requests on to the
 * controller.
 */
using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Main.PvP;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractPvPReadyViewController : AppViewController
    {
        /// <summary>
        /// Set by subclasses. It drives the three navigation bar switches below and GetBoaradId.
        /// </summary>
        public PvPReadyType ReadyType { get; protected set; }

        public AbstractPvPReadyViewController(DisplayObjectContainer container) : base(container)
        {
        }

        /// <summary>
        /// Null when there is no navigation controller, or when it is of another type, because of
        /// the as cast.
        /// </summary>
        public PvPReadyNavigationController Controller
        {
            get
            {
                return NavigationController as PvPReadyNavigationController;
            }
        }

        public PvPReady Ready
        {
            get
            {
                return Controller == null ? null : Controller.Ready;
            }
        }

        /// <summary>
        /// Null unless both the controller and its ReadyInfo exist; PvPGroup below follows the same
        /// rule.
        /// </summary>
        public BattleAreaModel TargetBattleArea
        {
            get
            {
                return (Controller != null && Controller.ReadyInfo != null) ? Controller.ReadyInfo.TargetBattleArea : null;
            }
        }

        public string PvPGroup
        {
            get
            {
                return (Controller != null && Controller.ReadyInfo != null) ? Controller.ReadyInfo.PvPGroup : null;
            }
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// FD, FL, FN and QU share one subtitle, and CS, CP and BW share another. SLEEPING and any
        /// type not listed give an empty string.
        /// </summary>
        public override string PreferredNavigationBarSubTitle()
        {
            string subTitle = string.Empty;

            switch (ReadyType)
            {
                case PvPReadyType.FD:
                case PvPReadyType.FL:
                case PvPReadyType.FN:
                    subTitle = "練習戰";
                    break;
                case PvPReadyType.CM:
                    subTitle = "階級對戰";
                    break;
                case PvPReadyType.QU:
                    subTitle = "練習戰";
                    break;
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.BW:
                    subTitle = "活動";
                    break;
                case PvPReadyType.CB:
                    subTitle = "自訂大會";
                    break;
                case PvPReadyType.SLEEPING:
                    subTitle = string.Empty;
                    break;
                default:
                    break;
            }

            return subTitle;
        }

        /// <summary>
        /// The groups match the subtitle switch. For example, CM gives BLUE, SLEEPING gives BROWN,
        /// and a type not listed stays UNKNOWN.
        /// </summary>
        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            var style = NavigationBarStyle.UNKNOWN;
            switch (ReadyType)
            {
                case PvPReadyType.FD:
                case PvPReadyType.FL:
                case PvPReadyType.FN:
                    style = NavigationBarStyle.GREEN;
                    break;
                case PvPReadyType.CM:
                    style = NavigationBarStyle.BLUE;
                    break;
                case PvPReadyType.QU:
                    style = NavigationBarStyle.GREEN;
                    break;
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.BW:
                    style = NavigationBarStyle.PURPLE;
                    break;
                case PvPReadyType.CB:
                    style = NavigationBarStyle.THICK_ORANGE;
                    break;
                case PvPReadyType.SLEEPING:
                    style = NavigationBarStyle.BROWN;
                    break;
                default:
                    break;
            }

            return style;
        }

        /// <summary>
        /// SLEEPING sets no icon, so it returns UNKNOWN, the same as a type not listed.
        /// </summary>
        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            var titleIcon = NavigationBarTitleIcon.UNKNOWN;
            switch (ReadyType)
            {
                case PvPReadyType.FD:
                case PvPReadyType.FL:
                case PvPReadyType.FN:
                    titleIcon = NavigationBarTitleIcon.PRACTICE;
                    break;
                case PvPReadyType.CM:
                    titleIcon = NavigationBarTitleIcon.CLASS_MATCH;
                    break;
                case PvPReadyType.QU:
                    titleIcon = NavigationBarTitleIcon.PRACTICE;
                    break;
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.BW:
                    titleIcon = NavigationBarTitleIcon.EVENT;
                    break;
                case PvPReadyType.CB:
                    titleIcon = NavigationBarTitleIcon.CUSTOM_BATTLE;
                    break;
                case PvPReadyType.SLEEPING:
                    break;
                default:
                    break;
            }

            return titleIcon;
        }

        /// <summary>
        /// Chooses where the board id comes from. CM takes the fixed id from ReadyInfo. CS, CP and
        /// BW draw a random PvP board for TargetBattleArea. CB picks from ReadyInfo.BoardIdList.
        /// FD, FL, FN and QU use the practice board. Any other type, SLEEPING included, draws a
        /// random PvP board with no area.
        /// </summary>
        protected string GetBoaradId()
        {
            switch (ReadyType)
            {
                case PvPReadyType.CM:
                    return Controller.ReadyInfo.BoardId;
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.BW:
                    return BattleBoardJSON.GetRandomPvPBoardId(TargetBattleArea);
                case PvPReadyType.CB:
                    return BattleBoardJSON.GetBoardId(Controller.ReadyInfo.BoardIdList);
                case PvPReadyType.FD:
                case PvPReadyType.FL:
                case PvPReadyType.FN:
                case PvPReadyType.QU:
                    return BattleBoardJSON.GetPracticeBoardId();
                default:
                    return BattleBoardJSON.GetRandomPvPBoardId();
            }
        }

        /// <summary>
        /// Asks the controller to stop the search. The connecting screen's cancel callback and back
        /// key both lead here.
        /// </summary>
        protected void CancelReady()
        {
            if (Controller == null)
            {
                return;
            }

            Controller.CancelSearch();
        }

        /// <summary>
        /// Passes forcePlay straight through to the controller's CloseReady. Like the other
        /// actions, it does nothing without a controller.
        /// </summary>
        protected void CloseReady(bool forcePlay = false)
        {
            if (Controller == null)
            {
                return;
            }

            Controller.CloseReady(forcePlay);
        }

        protected void FailReady(PvPFailureReason reason)
        {
            if (Controller == null)
            {
                return;
            }

            Controller.FailReady(reason);
        }

        /// <summary>
        /// Sends a timeout to the controller by the same route as any other failure, using the
        /// TIMEOUT reason.
        /// </summary>
        protected void TimeoutReady()
        {
            FailReady(PvPFailureReason.TIMEOUT);
        }

        protected void CancelInvite()
        {
            if (Controller == null)
            {
                return;
            }

            Controller.CancelInvite();
        }
    }
}
