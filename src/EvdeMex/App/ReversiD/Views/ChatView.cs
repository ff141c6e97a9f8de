/*
 * Wraps one chat movie clip in a display container. Two factories build the player and the enemy
 * bubble and add each to the overlay layer. Show plays one named child clip through its frames
 * once, then hides it again.
 */
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using System.Collections;
using System;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;


namespace EvdeMex.App.ReversiD.Views
{
	public class ChatView : DisplayObjectContainer
	{
		protected MovieClip _asset;

		public ChatView (MovieClip asset)
		{

			_asset = asset;
			// Stops every timeline so nothing animates until Show runs.
			_asset.stopAll ();
			addChild (_asset);
		}

		public static ChatView CreatePlayersChatView ()
		{
			var chat = new ChatView (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CHAT, "chat_player"));
			chat.name = "playerChatUI";
			UniSWFUtils.AddToDisplayList (chat, true, Layer.OVERLAY);
			return chat;
		}

		public static ChatView CreateEnemyChatView ()
		{
			var enemyChat = new ChatView (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CHAT, "chat_enemy"));
			enemyChat.name = "enemyChatView";
			UniSWFUtils.AddToDisplayList (enemyChat, true, Layer.OVERLAY);
			return enemyChat;
		}

		protected static string TargetLinkage { get; set; }

		protected MovieClip TargetChat { get; set; }

		/// <summary>
		/// Only one playback runs per view, and a call made while TargetChat is set exits at once.
		/// The label is lowercased to find the child. Playback starts at frame 2 and advances one
		/// frame per yield: a 10-frame clip yields 8 times, then resets to frame 1 and hides.
		/// </summary>
		public System.Collections.IEnumerator Show (string frameLabel)
		{
		    
			if (TargetChat != null) {
				yield break;
			}
            TargetChat = _asset.getChildByName<MovieClip>(frameLabel.ToLowerInvariant());
			if (TargetChat == null) {
				yield break;
			}

			TargetChat.visible = true;
			TargetChat.gotoAndStop (2);

			while (TargetChat.currentFrame < TargetChat.totalFrames) {
				TargetChat.gotoAndStop (TargetChat.currentFrame + 1);
				yield return null;
			}

			TargetChat.gotoAndStop (1);
			TargetChat.visible = false;
			TargetChat = null;
		}
	}
}
