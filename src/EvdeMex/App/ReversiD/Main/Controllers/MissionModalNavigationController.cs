/*
 * Presents the mission screen as a modal navigation stack on the modal layer, then reports back
 * the chosen mission and a badge count. Create builds and shows the controller, raises the static
 * Presented flag, and supplies a closure that hides, reports and destroys it. Both the mission
 * view's own callback and the base Dismiss path run through mDismissCallback, which is cleared
 * after its first call so the teardown happens once.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class MissionModalNavigationController : ModalNavigationController
    {
		/// <summary>
		/// Static, so callers can check whether a mission modal is currently up without holding the
		/// instance.
		/// </summary>
		public static bool Presented { get; private set; }

		private bool mForceDisplay;
		private Action<IMission, int> mDismissCallback;
        private MissionViewController mController;
        private string mFirstMissionTabName;
        
        private MissionModalNavigationController(DisplayObjectContainer container, bool connectLiveServerOnDismiss, bool forceDisplay, string firstMissionTabName, Action<IMission, int> dismissCallback) : base(container, connectLiveServerOnDismiss) 
        {
            mForceDisplay = forceDisplay;
            mFirstMissionTabName = firstMissionTabName;
			mDismissCallback = dismissCallback;
        }

        public static MissionModalNavigationController Create(bool force, string firstMissionTabName, Action<IMission, int> dismissCallback)
        {
			// Declared before assignment so the closure can capture the variable and reach this
			// same instance when it later tears it down.
			MissionModalNavigationController controller = null;
			controller = new MissionModalNavigationController(CameraHelper.ModalLayer, true, force, firstMissionTabName, (selectedMission, newBadgeCount) =>
            {
				// Order matters: hide first, clear Presented, tell the caller, and only then
				// destroy the controller.
				controller.Disappear(true);
				Presented = false;
				dismissCallback(selectedMission, newBadgeCount);
				controller.Destroy();
				controller = null;
			});
			controller.Appear(true);
			Presented = true;
			return controller;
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
		
		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			// The mission view's result is forwarded through the same one-shot callback that
			// Dismiss uses.
			var controller = new MissionViewController(ContentView, mForceDisplay, mFirstMissionTabName, (selectedMission, newBadgeCount) =>
			{
                if (null != mDismissCallback)
                {
					mDismissCallback(selectedMission, newBadgeCount);
					mDismissCallback = null;
                }
			});
			mController = controller;
			return controller;
		}
		
		protected override void Dismiss()
		{
            if (null != mDismissCallback)
            {
				// Dismiss reports no mission (null) but still passes the badge total. This reads
				// mController, so CreateTopViewController must have run first.
				mDismissCallback(null, mController.GetTotalBadge());
				mDismissCallback = null;
            }
		}
    }
}
