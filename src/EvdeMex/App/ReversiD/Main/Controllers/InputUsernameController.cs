/*
 * Asks the user for a username, optionally together with acceptance of terms, confirms it, and
 * sends it to UserManager. Create and CreateWithTerms build the controller, show it at once, and
 * wrap the caller's callback so the controller destroys itself after reporting. In terms mode,
 * each empty name, unchecked box or declined confirmation rebuilds the alert with the entered name
 * and checkbox state, so that flow completes only after the update request returns. Complete
 * reports whether the name changed, together with the username now stored in UserManager.
 */
using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class InputUsernameController : AppViewController
	{
		/// <summary>
		/// Holds the wrapped callback from the factory methods; reporting through it also destroys
		/// this controller. Destroy clears it.
		/// </summary>
		private System.Action<bool, string> mComplete;
		private bool mRequiredTerms;

		private InputUsernameController(DisplayObjectContainer container, bool requiredTerms, System.Action<bool, string> callback) : base(container)
		{
			mRequiredTerms = requiredTerms;
			mComplete = callback;
		}

		public static InputUsernameController Create(DisplayObjectContainer container, System.Action<bool, string> callback)
		{
			InputUsernameController controller = null;
			// The delegate captures the local, which is assigned as soon as the constructor
			// returns and before Appear shows any alert that could call back.
			controller = new InputUsernameController(container, false, delegate (bool changed, string newUsername) {
				if (callback != null)
				{
					callback(changed, newUsername);
				}

				controller.Destroy();
				controller = null;
			});

			controller.Appear(true, Content.UNKNOWN);

			return controller;
		}

		public static InputUsernameController CreateWithTerms(DisplayObjectContainer container, System.Action<bool, string> callback)
		{
			InputUsernameController controller = null;
			controller = new InputUsernameController(container, true, delegate (bool changed, string newUsername) {
				if (callback != null)
				{
					callback(changed, newUsername);
				}

				controller.Destroy();
				controller = null;
			});

			controller.Appear(true, Content.UNKNOWN);

			return controller;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			if (mRequiredTerms)
			{
				PresentTermsAlert();
			} else
			{
				PresentAlert();
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();

			mComplete = null;
		}

		// HANDLE PRIVATE API

		private void PresentAlert()
		{
			AlertsFactory.CreateInputUsername(CameraHelper.AlertLayer, UserManager.Instance.User.Username, delegate (IAlert sender, int index) {
				if (sender.IsSelectPositive)
				{
					string newUsername = (sender as InputUsernameAlert).Username;
					// An empty name simply reopens the input alert.
					if (string.IsNullOrEmpty(newUsername))
					{
						PresentAlert();
					} else
					{
						Confirm(newUsername, delegate ()
						{
							Complete(false);
						});
					}
				} else
				{
					Complete(false);
				}
			});
		}

		/// <summary>
		/// The defaults give an empty field and an unchecked box on first show. Later calls pass
		/// back the values the user had entered.
		/// </summary>
		private void PresentTermsAlert(string username = "", bool checkedTerm = false)
		{
			InputUsernameAndTermsAlert alert = null;
			alert = AlertsFactory.CreateInputUsernameAndTerms(CameraHelper.AlertLayer, delegate (IAlert sender, int index)
			{
				string newUsername = alert.Username;
				bool isChecked = alert.CheckedTerm;

				// Index 10 shows the terms web view. When that closes, this alert is reopened with
				// the same name and checkbox state.
				if (index == 10)
				{
					PresentModalWebViewController(CameraHelper.AlertLayer, Content.WEBVIEW_TERMS, null, delegate (object param)
					{
						PresentTermsAlert(newUsername, isChecked);
					});
				} else if (sender.IsSelectPositive)
				{
					if (string.IsNullOrEmpty(newUsername))
					{
						PresentTermsAlert(string.Empty, isChecked);
					} else
					{
						if (alert.CheckedTerm)
						{
							Confirm(newUsername, delegate ()
							{
								PresentTermsAlert(newUsername, isChecked);
							});
						} else
						{
							InvalidCheckTerms(newUsername, isChecked);
						}
					}
				}
			});
			alert.Username = username;
			alert.CheckedTerm = checkedTerm;
			// The hardware back key cannot close this alert.
			alert.HardKeyBackable = false;
		}

		private void InvalidCheckTerms(string username, bool isCheckedTerm)
		{
			Alert.Create(CameraHelper.AlertLayer, null, "請確認並同意使用者條款", delegate (IAlert alert, int index)
			{
				PresentTermsAlert(username, isCheckedTerm);
            }, "關閉", "sfx_sys005");
		}

		/// <summary>
		/// noCallback decides what declining the confirmation means: the plain flow completes
		/// unchanged, and the terms flow reopens the terms alert.
		/// </summary>
		private void Confirm(string newUsername, System.Action noCallback)
		{
			AlertsFactory.CreateUsernameConfirm(CameraHelper.AlertLayer, newUsername, delegate (IAlert sender, int index)
			{
				if (sender.IsSelectPositive)
				{
					Register(newUsername);
				} else
				{
					noCallback();
				}
			});
		}

		// HANDLE FUNCTION

		private void Register(string newUsername)
		{
			// Read before the request is sent, so the branch below uses the first-play state from
			// before the name was registered.
			bool isFirstPlay = FirstPlayHelper.RequiredRegisterUsername;

			System.EventHandler<UserDataUpdateEventArgs> handler = null;
			handler = delegate (object s, UserDataUpdateEventArgs args)
			{
				UserManager.Instance.UpdateUserDataEvent -= handler;

				MainScene.Instance.Unlock();

				if (args.IsSucceedAPI)
				{
					if (isFirstPlay)
					{
						// A first registration completes straight away and logs an event, with no
						// success alert. Later renames show a success alert and complete when it
						// is dismissed.
						Complete(true);
						SDKWrapper.Instance.LogEvents("ican_create", string.Empty, 0);
					} else
					{
						AlertsFactory.CreateChangeUsernameSuccess(CameraHelper.AlertLayer, delegate (IAlert sender, int index)
						{
							Complete(true);
						});
					}
				}
				else
				{
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, args.APIError, delegate (IAlert alert, int index)
					{
						Complete(false);
					}, "關閉");
				}
			};

			MainScene.Instance.Lock(true);

			// EVENT

			UserManager.Instance.UpdateUserDataEvent += handler;

			// API

			UserManager.Instance.ChangeUsername(newUsername);
		}

		private void Complete(bool changed)
		{
			if (mComplete != null)
			{
				mComplete(changed, UserManager.Instance.User.Username);
			}
		}
	}
}
