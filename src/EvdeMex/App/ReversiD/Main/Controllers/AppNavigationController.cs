/*
 * Keeps a stack of view controllers inside one container and can add a navigation bar above a
 * content view. Push and the pop variants hide the outgoing top and destroy any popped controller.
 * They then show the new top and raise NavigationEvent with its Content. Every showing goes
 * through AppearViewController, which copies the controller's title and preferred styling onto the
 * bar, and the title setter refreshes the back flag from the stack depth. The bar's back action
 * and the Android back key both end in PopViewController, except that the back key at the root
 * switches tabs when a tab bar controller is set.
 */
using System;
using System.Collections;
using pumpkin;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers {

		public class AppNavigationController : AppViewController {
		#region Events
		/// <summary>
		/// Starts with an empty handler so DispatchEvent can raise it without a null check when
		/// nobody has subscribed.
		/// </summary>
		public event EventHandler<NavigationEventArgs> NavigationEvent = (sender, e)=>{};
		#endregion

		#region Views
		public AppDisplayObjectContainer ContentView { get; private set; }
		public NavigationBar NavigationBar { get; protected set; }
		#endregion

		#region Controllers
		#endregion

		#region Properties
		public virtual string Title {
			get {
				if(NavigationBar != null) {
					return NavigationBar.Title;
				}
				return string.Empty;
			}
			// Besides the text, the setter recomputes the back arrow. The arrow shows whenever
			// more than one controller is stacked, so assigning the title after a push or pop
			// keeps the bar in step with the depth.
			set {
				if(NavigationBar != null) {
					NavigationBar.Title = value;
					NavigationBar.IsBackable = !IsTop;
				}
				if (TabBarController != null) {
					TabBarController.CheckBackable ();
				}
			}
		}
        #endregion

        #region Fields
        /// <summary>
        /// Non-generic stack of controllers, cast back to AppViewController on every read. The top
        /// entry is the visible one.
        /// </summary>
        private Stack mStackViewControllers;
		/// <summary>
		/// The first constructor leaves this true, while the second defaults it to false, so no bar
		/// is created there unless asked for.
		/// </summary>
		private bool mNavigationBarRequired = true;
		#endregion

		#region Constructor
		public AppNavigationController(DisplayObjectContainer container) : base(container) {
            mStackViewControllers = new Stack();
			AddChildren();
			// Destroy removes this subscription again.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		public AppNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController, bool navigationBarRequired = false) : base(container) {
			mNavigationBarRequired = navigationBarRequired;
			TabBarController = tabBarController;
            mStackViewControllers = new Stack();
			AddChildren();
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		/// <summary>
		/// Teardown runs in this order: stop listening to user data and the back key, disappear and
		/// destroy every stacked controller, drop the bar, then run the base cleanup.
		/// </summary>
		public override void Destroy() {
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			EnabledBackHardKey(false);
			ClearStack ();
			RemoveChildren();
			base.Destroy();
		}
        #endregion

        #region public function:
        
        /// <summary>
        /// True for both zero and one entries, so the root counts as top and can never be popped.
        /// </summary>
        public bool IsTop {
			get {
                return (mStackViewControllers.Count == 1 || mStackViewControllers.Count == 0);
			} 
		}
		
		public bool IsEmptyViewController {
			get {
				return mStackViewControllers.Count == 0;
			}
		}
		
		public int StackCount {
			get {
				return mStackViewControllers.Count;
			}
		}
		
		public AppViewController CurrentViewController {
			get {
				if (IsEmptyViewController) {
					return null;
				}
                return mStackViewControllers.Peek() as AppViewController;
			}
		}

		/// <summary>
		/// Showing the container also shows whichever controller is on top. An empty stack only
		/// shows the container.
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);
			AppViewController topController = CurrentViewController;
			if (topController != null) {
				AppearViewController(topController, animated, destinationContent, navigationOptions);
			}
		}

		public override void Disappear(bool animated) {
			base.Disappear(animated);
			AppViewController topController = CurrentViewController;
			if (topController != null) {
				DisappearViewController(topController, animated);
			}
		}

		/// <summary>
		/// Pops until the top's Content equals toContent or only the root remains. Example: with
		/// root A, then B, then C on top, and toContent matching B, C is popped and destroyed, then
		/// B matches and is shown without animation. If the top already matches, nothing is popped
		/// and it is shown again.
		/// </summary>
		public void PopToViewController(Content toContent, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			if (IsEmptyViewController || IsTop) {
				return;
			}
            while(true) {
                if(CurrentViewController.Content == toContent) {
                    AppearViewController(CurrentViewController, false, destinationContent, navigationOptions);
                    break;
                } else {
                    var controller = mStackViewControllers.Pop() as AppViewController;
                    DisappearViewController(controller, false);
                    controller.Destroy();
                    // Reaching the root ends the search even when the root does not match. The
                    // root is then shown through Appear.
                    if(IsTop) {
    					Appear(false, destinationContent, navigationOptions);
                        break;
                    }
                }
            }
            DispatchEvent();
		}

		/// <summary>
		/// Pops and destroys every controller above the root without animation, then shows the
		/// container with the root on top. With one or zero entries it does nothing and raises no
		/// event.
		/// </summary>
		public virtual void PopToTopViewController(Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			if (IsEmptyViewController || IsTop) {
				return;
			}
             
            while(true) {
                AppViewController controller = mStackViewControllers.Pop() as AppViewController;
                DisappearViewController(controller, false);
                controller.Destroy();
                
                if(IsTop) {
                   Appear(false, destinationContent, navigationOptions);
                    break;
                }
            } 
            DispatchEvent();
		}

		/// <summary>
		/// Returns the popped controller after it has already been destroyed, and the uncovered
		/// controller reappears animated. At the root or on an empty stack it returns null and
		/// raises no event.
		/// </summary>
		public AppViewController PopViewController() {
			if (IsEmptyViewController || IsTop) {
				return null;
			}
			
            AppViewController controller = mStackViewControllers.Pop() as AppViewController;
			DisappearViewController(controller, false);
			controller.Destroy();
			AppViewController topController = CurrentViewController;
			if (topController != null) {
				AppearViewController(topController, true);
			}
			DispatchEvent();
			return controller;
		}

		/// <summary>
		/// The old top is only hidden, not destroyed, so it can reappear when the new one is
		/// popped. The new controller gets its navigation controller before the push, and it
		/// animates only when it is not the first entry.
		/// </summary>
		public AppViewController PushViewController(AppViewController newViewController, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			AppViewController topController = CurrentViewController;
			if (topController != null) {
				DisappearViewController(topController, false);
			}
			newViewController.SetUpNavigationController(this);
			mStackViewControllers.Push(newViewController);
			AppearViewController(newViewController, mStackViewControllers.Count > 1, destinationContent, navigationOptions);
			DispatchEvent();
			return newViewController;
		}

		public void SwapNavigationController(AppViewController newViewController, INavigationOptions options = null) {
			// This is true whenever the stack holds at least one entry, so the current top is
			// popped and destroyed and the new controller replaces it. On an empty stack this is a
			// plain push.
			if (!IsEmptyViewController || !IsTop) {
                var controller = mStackViewControllers.Pop() as AppViewController;
				DisappearViewController(controller, false);
				controller.Destroy();
			}
			PushViewController(newViewController, Content.UNKNOWN, options);
		}

		/// <summary>
		/// The visible controller can veto back navigation first. Otherwise HardKeyBackable
		/// decides.
		/// </summary>
		public override bool BackableByAndroidBackButton() {
			if(CurrentViewController != null && !CurrentViewController.BackableByAndroidBackButton()){
				return false;
			}
			return HardKeyBackable.BackableMainSceneNavigation(this);
		}

		public virtual bool GetSelectedTabLiliaNavIconRequired() {
			return false;
		}
        #endregion

        #region override function:
        protected override void LoadView() {
			base.LoadView();
			ContentView = new AppDisplayObjectContainer();
			mView_mc.addChild(ContentView);
		}
        #endregion

        #region override protect function:
        /// <summary>
        /// Overridable factory. The callback it receives is what the bar invokes for its back
        /// action.
        /// </summary>
        protected virtual NavigationBar CreateNavigationBar(Action<NavigationBar> callback) {
			return new NavigationBar(callback);
		}

		protected void EnabledBackHardKey(bool enabled) {
			if(HardKeyInputService.Instance == null) {
				return;
			}
			if(enabled) {
				HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent); 
			} else {
				HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
			}
		}

		protected virtual void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args) {
			if(MainScene.Instance == null) {
				return;
			}
			
			if(!BackableByAndroidBackButton()) {
				return;
			}
			
			// The root cannot be popped, so back at the root of a tab selects the PVP battle tab
			// instead.
			if(IsTop && TabBarController != null) {
				TabBarController.Select(TabContent.PVP_BATTLE);
			}else { 
				PopViewController();
			}
		}

		protected void ChangeTopViewController(AppViewController newViewController) {
			// ClearStack disposes every controller, so the new one becomes the sole root and
			// appears without animation.
			ClearStack();
			PushViewController(newViewController);

		}
        #endregion

        #region protect function:
        protected bool Contains<T>() where T : AppViewController {
            // Stack enumeration runs from top to bottom, so the most recently pushed match is
            // found first.
            foreach(AppViewController viewController in mStackViewControllers) {
				if(viewController is T){
                    return true;
                }
            }
            return false;
        }

		protected T GetViewController<T>() where T : AppViewController {
            foreach(AppViewController viewController in mStackViewControllers) {
				if(viewController is T){
                    return viewController as T;
                }
            }
            return null;
        }
        #endregion

        #region private function:
        /// <summary>
        /// Disappears and destroys each entry without raising NavigationEvent.
        /// </summary>
        private void ClearStack() {
            foreach(AppViewController viewController in mStackViewControllers){
                viewController.Disappear(false);
                viewController.Destroy();
            }
            mStackViewControllers.Clear();
        }

		private void AppearViewController(AppViewController viewController, bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			// Callers change the stack before getting here, so the back flag set by Title reflects
			// the new depth.
			Title = viewController.Title;
			viewController.Appear(animated, destinationContent, navigationOptions);
			// Bar styling is applied only when the controller being shown is the current top.
			if(NavigationBar != null && CurrentViewController == viewController) {
				NavigationBar.Style = viewController.PreferredNavigationBarStyle();
				NavigationBar.ShadowHidden = viewController.PreferredNavigationBarShadowHidden();
				NavigationBar.TitleIcon = viewController.PreferredNavigationBarTitleIcon();
				NavigationBar.SubTitle = viewController.PreferredNavigationBarSubTitle();
				NavigationBar.TitleColor = viewController.PreferredNavigationBarTitleColor();
			}
		}
		
		private void DisappearViewController(AppViewController viewController, bool animated) {
			viewController.Disappear(animated);
		}

		private void AddChildren() {
			AddNavigationBar();
		}
		
		private void RemoveChildren() {
			RemoveNavigationBar();
		}
		
		private void AddNavigationBar() {
			if(!mNavigationBarRequired) {
				return;
			}
			// The bar's back action pops one level. The bar starts hidden and sits in this
			// controller's own view.
			NavigationBar = CreateNavigationBar((_)=>{PopViewController();});
			NavigationBar.Hidden = true;
			mView_mc.addChild(NavigationBar);
		}
		
		private void RemoveNavigationBar() {
			if(NavigationBar != null) {
				NavigationBar.Destroy();
				mView_mc.removeChild(NavigationBar);
				NavigationBar = null;
			}
		}

		private void DispatchEvent() {
			// Reads Content from the top controller, so it needs a non-empty stack. Every caller
			// runs it after a push, or after pops that leave the root in place.
			NavigationEvent(this, new NavigationEventArgs(CurrentViewController.Content));
		}
		
		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args){
			if(NavigationBar != null) {
				NavigationBar.UpdateUserData(UserManager.Instance.User);
			}
		}
        #endregion
    }
}
