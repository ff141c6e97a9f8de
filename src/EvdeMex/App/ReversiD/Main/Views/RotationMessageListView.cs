/*
 * Rotates through a plain list of strings, one per call to GetCurrentMessage, wrapping to the
 * start. CreateCampaignBalloon builds a preset instance on a balloon asset with HTML text.
 */
using pumpkin.display;
using pumpkin.text;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class RotationMessageListView : AbstractRotationMessageView
    {
        /// <summary>
        /// Held by reference as passed to Update, and never copied.
        /// </summary>
        private List<string> mMessageList;

        public RotationMessageListView(
            MovieClip asset = null,
            float maxMessageWidth = 966)
            : base(asset, maxMessageWidth)
        {
            AddChildren();
        }

        public static RotationMessageListView CreateCampaignBalloon()
        {
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "CampaignBalloon");
            var view = new RotationMessageListView(mc, 900);
            // The message is offset to 45, 23 inside the balloon, and the text is treated as HTML.
            view.SetMessagePosition(45, 23);
            view.UseHtmlText = true;
            return view;
        }


        public void Update(List<string> messageList)
        {
            // The current index is not reset here, and GetCurrentMessage wraps it if the new list
            // is shorter.
            mMessageList = messageList;
            Update();
        }

        protected override string GetCurrentMessage()
        {
            if (mMessageList == null || mMessageList.Count == 0)
            {
                return string.Empty;
            }

            // An index past the end wraps to 0: with 3 messages, index 3 shows message 0.
            mCurrentMessageIndex = mMessageList.Count > mCurrentMessageIndex
                ? mCurrentMessageIndex
                : 0;

            var msg = mMessageList[mCurrentMessageIndex];
            mCurrentMessageIndex++;
            return msg;
        }

        protected override bool ExistMultiMessages()
        {
            if (mMessageList == null)
            {
                return false;
            }
            // Rotation is needed only when there are at least two messages.
            return mMessageList.Count > 1;
        }

    }
}
