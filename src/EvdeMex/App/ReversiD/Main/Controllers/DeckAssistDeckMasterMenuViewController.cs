/*
 * A radio menu for picking a deck master, with an info button on each row that shows an alert
 * describing that master. A row is enabled only when the card list gives no disable reasons for
 * it. ActiveDeckMaster tracks the pick, and Reset sets it to UNKNOWN.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class DeckAssistDeckMasterMenuViewController : RadioButtonMenuViewController
    {
        private List<DeckMaster> mList;
        private List<ImmutableCardModel> mCardList;

        public DeckAssistDeckMasterMenuViewController(DisplayObjectContainer container_mc, List<DeckMaster> deckMasterList, DeckMaster activeDeckMaster, List<ImmutableCardModel> cardList)
            : base(container_mc)
        {
            Title = "編組協助";
            mList = deckMasterList;
            // Set before the list is built so the matching entry starts out checked.
            ActiveDeckMaster = activeDeckMaster;
            mCardList = cardList;
            SelectMenuInfoList = CreateSelectMenuList();
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }

        /// <summary>
        /// 現在アクティブなデッキマスター。
        /// </summary>
        public DeckMaster ActiveDeckMaster
        {
            get;
            private set;
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            // Indexes mList directly because the entries were created from it in order.
            ActiveDeckMaster = mList[cell.Index];
            base.OnSelectMenuCell(cell);
        }

        protected override void OnSelectReset()
        {
            ActiveDeckMaster = DeckMaster.UNKNOWN;
            UncheckAll();
            base.OnSelectReset();
        }

        protected override DisplayObject CreateTitleIconAt(int index)
        {
            DeckMaster deckMaster = mList[index];
            return IconFactory.CreateDeckMaster(deckMaster, 56);
        }

        protected override MovieClip CreateRightIconButtonAtIndex(int index)
        {
            // Every row gets the same info icon button, which is routed to
            // OnSelectRightIconButton.
            return SelectMenuIconFactory.Info();
        }

        protected override void OnSelectRightIconButton(SelectMenuCell sender)
        {
            var deckMaster = mList[sender.Index];

            string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_EDIT);
            string message = DeckMasterHelper.GetDescription(deckMaster);

            // ボタンを押せない場合は警告を追加。
            if (!sender.ButtonEnabled)
            {
                var reasons = DeckMasterHelper.GetDeckMasterDisableReasons(deckMaster, mCardList);
                // For COMBINATION, CONTROL and BEATDOWN the message names one fixed attribute. For
                // DECK it lists each attribute that the reasons report as short.
                switch (deckMaster)
                {
                    case DeckMaster.COMBINATION:
                        message += "神屬性棋子未在十個以上，無法進行選擇。";
                        break;

                    case DeckMaster.CONTROL:
                        message += "魔屬性棋子未在十個以上，無法進行選擇。";
                        break;

                    case DeckMaster.BEATDOWN:
                        message += "龍屬性棋子未在十個以上，無法進行選擇。";
                        break;

                    case DeckMaster.DECK:
                        var discords = string.Empty;
                        if (reasons.Contains(DeckMasterDisableReason.SHORT_GOD))
                            discords += "神棋・";
                        if (reasons.Contains(DeckMasterDisableReason.SHORT_DEMON))
                            discords += "魔棋・";
                        if (reasons.Contains(DeckMasterDisableReason.SHORT_DRAGON))
                            discords += "龍棋・";
                        // Removes the separator left after the last name. Example: SHORT_GOD and
                        // SHORT_DRAGON build two names with a trailing separator, which is trimmed
                        // so only the one between them remains.
                        discords = discords.Trim('・');
                        message += discords + "不在四個以上，所以無法進行選擇。";
                        break;
                }
            }

            // The alert is shown whether or not the row is enabled; the base call then fires
            // SelectMenuCellRightIconCallback.
            Alert.Create(CameraHelper.AlertLayer, title, message, null, "關閉", "sfx_sys005");

            base.OnSelectRightIconButton(sender);
        }

        private List<ISelectMenuInfo> CreateSelectMenuList()
        {
            List<ISelectMenuInfo> ret = mList.Select(deckMaster =>
           {
               var info = CreateInfo(deckMaster);
               return info;
           }
            ).Cast<ISelectMenuInfo>().ToList();

            return ret;
        }

        private RadioButtonInfo CreateInfo(DeckMaster deckMaster)
        {
            var info = new RadioButtonInfo(DeckMasterHelper.GetName(deckMaster), false) { Checked = (ActiveDeckMaster == deckMaster) };
            // Without a card list, no reasons are computed and ButtonEnabled stays at
            // RadioButtonInfo's default.
            if (mCardList != null)
            {
                info.ButtonEnabled = DeckMasterHelper.GetDeckMasterDisableReasons(deckMaster, mCardList).Count == 0;
            }
            return info;
        }
    }
}
