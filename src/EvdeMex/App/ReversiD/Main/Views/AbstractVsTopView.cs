/*
 * Base view that keeps menu highlights current. A subclass calls RegisterMenuHighlightEvent to
 * subscribe to MenuHighlightScheduler and overrides CheckMenuHighlights, which then runs at once
 * and on every highlight event until Destroy unsubscribes. Two helpers attach badge icons to a
 * button as children.
 */
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Events;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;


namespace EvdeMex.App.ReversiD.Main.Views
{
	public class AbstractVsTopView : AppDisplayObjectContainer
	{
		public override void Destroy ()
		{
			UnregisterMenuHighlightEvent ();
			base.Destroy ();
		}

		protected override void Layout ()
		{
			base.Layout ();
		}

		protected void RegisterMenuHighlightEvent ()
		{
			MenuHighlightScheduler.RegisterEvent (OnMenuHighlightEvent);
			// Checking right after subscribing shows the current state without waiting for the
			// next event.
			CheckMenuHighlights ();
		}

		protected void UnregisterMenuHighlightEvent ()
		{
			MenuHighlightScheduler.UnregisterEvent (OnMenuHighlightEvent);
		}

		protected virtual void CheckMenuHighlights ()
		{
		}

		protected void AddLiliaIconToButton (DisplayObjectContainer target, float iconY = 26f)
		{
			LiliaIcon liliaIcon = new LiliaIcon ();
			// Placed 60 units left of the target's right edge, using the target's width at the
			// time of the call.
			liliaIcon.x = target.width - 60f;
			liliaIcon.y = iconY;
			target.addChild (liliaIcon);
		}

		protected void AddNotificationIconToButton (DisplayObjectContainer target, float iconX, float iconY)
		{
			NotificationIconView notificationIconView = new NotificationIconView ();
			notificationIconView.Update (true);
			notificationIconView.x = iconX;
			notificationIconView.y = iconY;
			target.addChild (notificationIconView);
		}

		private void OnMenuHighlightEvent (object sender, MenuHighlightEventArgs args)
		{
			CheckMenuHighlights ();
		}
	}
}
