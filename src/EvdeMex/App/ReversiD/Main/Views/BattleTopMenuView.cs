/*
 * Wires the battle-top menu buttons to caller-supplied actions and switches the indicator children
 * under each button on or off. Setup must run first, because it caches the buttons that
 * UpdateIcons and ActivateLiliaNavButton use. Indicators are found by child name under a button,
 * and a missing child is skipped. The Lilia nav and Othelloto buttons are looked up on each call,
 * and every call adds its callback as a further listener.
 */
using UnityEngine;
using UnityEngine.UI;
using EvdeMex.App.ReversiD.UGUI;
using UnityEngine.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using TMPro;
using EvdeMex.App.ReversiD.Common.Essentials;
using Zenject;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleTopMenuView : UGUIView
    {
        Button mNewsButton;
        Button mChannelButton;
        Button mGiftboxButton;
        Button mMissionButton;
        Button mVSCPUButton;
        Button mVSPlayerButton;
        Transform mCharaDescriptionButton;

        /// <summary>
        /// A null callback leaves that button without a listener, but the button is still looked up
        /// and cached.
        /// </summary>
        public void Setup(UnityAction newsSelectCallback, UnityAction channelSelectCallback, UnityAction giftBoxSelectCallback, UnityAction missionSelectCallback, UnityAction vsCPUSelectCallback, UnityAction vsPlayerSelectCallback)
        {
            Setup(); // UGUIView setup

            mNewsButton = GetChildByName<Button>("NewsButton");
            if (newsSelectCallback != null)
            {
                mNewsButton.onClick.AddListener(newsSelectCallback);
            }

            mChannelButton = GetChildByName<Button>("ChannelButton");
            if (channelSelectCallback != null)
            {
                mChannelButton.onClick.AddListener(channelSelectCallback);
            }

            mGiftboxButton = GetChildByName<Button>("GiftboxButton");
            if (giftBoxSelectCallback != null)
            {
                mGiftboxButton.onClick.AddListener(giftBoxSelectCallback);
            }

            mMissionButton = GetChildByName<Button>("MissionButton");
            if (missionSelectCallback != null)
            {
                mMissionButton.onClick.AddListener(missionSelectCallback);
            }

            mVSCPUButton = GetChildByName<Button>("VSCPUButton");
            if (vsCPUSelectCallback != null)
            {
                mVSCPUButton.onClick.AddListener(vsCPUSelectCallback);
            }

            mVSPlayerButton = GetChildByName<Button>("VSPlayerButton");
            if (vsPlayerSelectCallback != null)
            {
                mVSPlayerButton.onClick.AddListener(vsPlayerSelectCallback);
            }

            // The channel button is hidden right after it is wired, yet UpdateIcons still toggles
            // its NewIcon.
            mChannelButton.gameObject.SetActive(false);

            mCharaDescriptionButton = GetChildByName<Transform>("CharaDescription");
        }

        /// <summary>
        /// Replaces the mission button with the Lilia nav button in the same menu. This relies on
        /// Setup having cached mMissionButton.
        /// </summary>
        public void ActivateLiliaNavButton(UnityAction liliaNavSelectCallback)
        {
            mMissionButton.gameObject.SetActive(false);

            var liliaNavButton = GetChildByName<Button>("LiliaNavButton");
            liliaNavButton.gameObject.SetActive(true);

            if (liliaNavSelectCallback != null)
            {
                liliaNavButton.onClick.AddListener(liliaNavSelectCallback);
            }
        }

        public void UpdateIcons(ImmutableTopInfoModel topInfo)
        {
            // The VS CPU button's Lilia icon follows only the quest bit.
            var isQuestRequiredLilia = LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST);
            UpdateIcon(mVSCPUButton, "Lilia", isQuestRequiredLilia);

            // The PvP Lilia icon shows if any one of the three PvP-related bits requires it.
            var isPvpRequiredLilia = LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE)
                    || LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM)
                    || LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH);
            UpdateIcon(mVSPlayerButton, "Lilia", isPvpRequiredLilia);
            // The Lilia icon takes precedence over the Event icon. If a PvP campaign exists and
            // the class-match bit is required, Lilia is shown and Event is hidden.
            UpdateIcon(mVSPlayerButton, "Event", !isPvpRequiredLilia && topInfo.ExistsPvPCampaign);

            // New marks for news and channel come from the user summary, while those for the gift
            // box and missions come from topInfo.
            var summary = UserManager.Instance.User.Summary;
            UpdateIcon(mNewsButton, "NewIcon", summary.NewsUpdate);
            UpdateIcon(mChannelButton, "NewIcon", summary.ReversiChannelUpdate);

            UpdateIcon(mGiftboxButton, "NewIcon", topInfo.GiftBoxInfo.IsNew);
            UpdateBadge(mGiftboxButton, topInfo.GiftBoxInfo.Badge);

            UpdateIcon(mMissionButton, "NewIcon", topInfo.MissionInfo.IsNew);
            UpdateBadge(mMissionButton, topInfo.MissionInfo.Badge);

            // Highlight particles are set independently of the other icons, so they can show
            // alongside a Lilia or New icon.
            UpdateIcon(mVSCPUButton, "HighlightParticle", MenuHighlightScheduler.VsCpuEnabled);
            UpdateIcon(mVSPlayerButton, "HighlightParticle", MenuHighlightScheduler.VsPlayerEnabled);
        }

        public void UpdateOthellotoButton(IOthellotoTicketInfo othellotoTicket, double now, UnityAction othellotoCallback)
        {
            var button = GetChildByName<Button>("OthellotoButton");
            button.gameObject.SetActive(true);

            // Both flags are evaluated against the caller's now value, so the New and End markers
            // can be shown together.
            UpdateIcon(button, "NewIcon", othellotoTicket.IsNew(now));
            UpdateIcon(button, "End", othellotoTicket.IsNearEnd(now));

            // Passing true includes inactive children, so the ticket count is written even if its
            // text object is currently hidden.
            var text = button.GetComponentInChildren<TextMeshProUGUI>(true);
            if (text != null)
            {
                text.text = othellotoTicket.Ticket.ToString();
            }

            var se = button.GetComponent<ButtonSE>();
            if (se != null)
            {
                se.Setup();
            }

            if (othellotoCallback != null)
            {
                button.onClick.AddListener(othellotoCallback);
            }
        }

        public void UpdateFavoriteTutorial(bool isActive)
        {
            if (mCharaDescriptionButton != null)
            {
                mCharaDescriptionButton.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Finds only a direct child with this exact name and does nothing if it is absent.
        /// </summary>
        static void UpdateIcon(Component view, string iconName, bool isActive)
        {
            var icon = view.transform.Find(iconName);
            if (icon != null)
            {
                icon.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// The badge is shown only for a positive count; zero or a negative count hides it and
        /// leaves its text unchanged.
        /// </summary>
        void UpdateBadge(Component view, int num)
        {
            var badgeTrans = view.transform.Find("Badge");

            if (badgeTrans != null)
            {
                var isActive = num > 0;
                badgeTrans.gameObject.SetActive(isActive);

                if (isActive)
                {
                    var container = badgeTrans.GetComponent<PrefabContainer>();
                    // This runs before the text lookup, so any text it instantiates is included in
                    // that search.
                    container.InstantiateIfRequired();

                    var text = badgeTrans.GetComponentInChildren<TextMeshProUGUI>(true);
                    if (text != null)
                    {
                        text.text = num.ToString();
                    }
                }
            }
        }
    }
}
