/*
 * Checks for login bonuses at fixed six-hour boundaries and, when new ones arrive, shows each of
 * them in turn. Check asks CheckLoginBonusDate whether the stored next-check time has passed. If
 * so, it calls the login bonus API, merges the result into the user, stores the next check time,
 * and builds a list of ITask steps that run one after another as coroutines. Each view task shows
 * a bonus view and then its reward alerts, waiting on flags that their callbacks clear. The last
 * task calls Complete, which clears IsActive and fires the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using pumpkin.display;

using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class LoginBonusController : AppViewController
	{
		private Action mCompleteCallback;
		private ImmutableLoginBonusModel mNormalLoginBonus;
		private int mSpecialBonusIndex;
		private List<ITask> TaskList = new List<ITask>();

		/// <summary>
		/// Set true by the display task and by each bonus view, and set false when a reward alert
		/// opens, when a view is removed, and by Complete and Destroy.
		/// </summary>
		public static bool IsActive { get; internal set; }

		public LoginBonusController(DisplayObjectContainer container) : base(container)
		{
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
			mCompleteCallback = null;

			IsActive = false;

			TaskList.Clear();
			TaskList = null;

			base.Destroy();
		}

		public void Check(Action completeCallback)
		{
			mCompleteCallback = completeCallback;

			// When no check is due, the callback fires at once and no request is made.
			if (Required)
			{
				RetreiveLoginBonus();
			}
			else
			{
				Complete();
			}
		}

		private void RetreiveLoginBonus()
		{
			// The scene stays locked from here until a LoginBonusViewTask unlocks it as its view
			// appears.
			MainScene.Instance.Lock(true);

			var api = new LoginBonusAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, loginBonus) =>
				{
					// After every successful response the gacha list cache is dropped, and the top
					// info cache is dropped too when an othelloto reward came with the response.
					APICacheTable.Unset("GACHA_LIST");
					if (loginBonus != null && loginBonus.ExistOthellotoRewardModel)
					{
						APICacheTable.Unset("TOP_INFO");
					}

					UserManager.Instance.MergeLoginBonus(loginBonus);

					mNormalLoginBonus = loginBonus;

					// Only new bonuses start the display coroutine; otherwise the caller's
					// callback runs right away.
					if (mNormalLoginBonus != null && mNormalLoginBonus.ExistNewLoginBonus())
					{
						UnityUtils.StartCoroutine(StartLoginBonusDisplayTask());
					}
					else
					{
						Complete();
					}

					// The next check time is stored only on success; after an error the stored
					// time stays in the past, so the next Check calls the API again.
					SetNextCheckTime();
				}, (sender, apiError) =>
				{
					Complete();
				});
			api.Send();
		}

		private IEnumerator StartLoginBonusDisplayTask()
		{
			IsActive = true;

			MainScene.Instance.Lock(true);

			// The login bonus SWF bundles finish loading before any view is built.
			yield return LoadSwfBundles(LinkageSWF.LOGIN_BONUS);

			CreateTask();
			DoTask();
		}

		private void DoTask()
		{
			// The tasks' Execute routines are passed to Routine2.Serial in list order; because
			// Select is lazy, each Execute is called only when the sequence is enumerated.
			UnityUtils.StartCoroutine(Routine2.Serial(TaskList.Select(task => task.Execute())));
		}

		private void Complete()
		{
			IsActive = false;

			// Clearing the callback after the call means a later Complete does not fire it again.
			if (mCompleteCallback != null)
			{
				mCompleteCallback();
				mCompleteCallback = null;
			}
		}

		#region "ログインボーナスタスク作成"

		private bool Required
		{
			get
			{
				return CheckLoginBonusDate.ReqruiredAccess();
			}
		}

		private void SetNextCheckTime()
		{
			UserPrefs.LoginBonusNextCheckTime = CheckLoginBonusDate.GetNextCheckDate();
		}


		/// <summary>
		/// Tasks are queued in display order: the daily bonus with its continuous bonus, the timed
		/// bonus, the seven-day bonus, each special bonus that has a reward, the othelloto reward,
		/// and last the CompleteTask, so the caller's callback fires only after every earlier
		/// task's routine has run.
		/// </summary>
		private void CreateTask()
		{
			/* デイリー
			   -----------------------------------------------------------------------
			   当日用 +　連続用 */
			// ログインボーナス
			if (mNormalLoginBonus.ExistDayilyLoginBonusModel)
			{
				TaskList.Add(new LoginBonusViewTask(new DailyLoginBonusView(mNormalLoginBonus.DayilyLoginBonusModel, mNormalLoginBonus.ContinuousLoginBonusModel), mNormalLoginBonus.DayilyLoginBonusModel, mNormalLoginBonus.ContinuousLoginBonusModel));
			}

			// ログインボーナス(時間指定)
			if (mNormalLoginBonus.ExistTimelyLoginBonusModel)
			{
				TaskList.Add(new LoginBonusViewTask(new TimelyLoginBonusView(mNormalLoginBonus.TimelyLoginBonus), mNormalLoginBonus.TimelyLoginBonus.TargetLoginBonusModel));
			}

			// ７日ごとログインボーナス
			if (mNormalLoginBonus.ExistSevenDaysLoginBonusModel)
			{
				TaskList.Add(new LoginBonusViewTask(new SevenDaysLoginBonusView(mNormalLoginBonus.SevenDaysLoginBonusModel), mNormalLoginBonus.SevenDaysLoginBonusModel));
			}

			// 【イベント】期間限定ログインボーナス
			if (mNormalLoginBonus.ExistNewSpecialLoginBonus)
			{
				// Specials without a DistReward are skipped; each remaining special gets its own
				// task.
				mNormalLoginBonus.Specials.FindAll(x => x.DistReward != null).ForEach(x =>
				{
					TaskList.Add(new LoginBonusViewTask(new SpecialLoginBonusView(x), x));
				});
			}

			// オセロト
			if (mNormalLoginBonus.ExistOthellotoRewardModel)
			{
				TaskList.Add(new OthellotoRewardViewTask(mNormalLoginBonus.OthellotoRewardModel, mNormalLoginBonus.DistRewards));
			}

			// 終了
			TaskList.Add(new CompleteTask(Complete));
		}



		#endregion
	}

	/// <summary>
	/// Shows one bonus view on the modal layer, then the reward alert for its bonus, then an alert
	/// for the continuous bonus when that bonus has a reward, waiting each time until a callback
	/// clears Waiting.
	/// </summary>
	class LoginBonusViewTask : ITask
	{
		private ILoginBonusView LoginBonusView;
		private ImmutableLoginBonusBaseModel BonusModel;
		private ImmutableContinuouslyLoginBonusModel ContinuousModel;

		private bool Waiting = true;

		public LoginBonusViewTask(ILoginBonusView loginBonusView, ImmutableLoginBonusBaseModel bonusModel)
		{
			LoginBonusView = loginBonusView;
			BonusModel = bonusModel;
		}

		public LoginBonusViewTask(ILoginBonusView loginBonusView, ImmutableLoginBonusBaseModel bonusModel, ImmutableContinuouslyLoginBonusModel continuousModel)
		{
			LoginBonusView = loginBonusView;
			BonusModel = bonusModel;
			ContinuousModel = continuousModel;
		}

		public IEnumerator Execute()
		{
			// The view is added and the scene unlocked together, so the lock taken for the request
			// ends when the first view appears.
			CameraHelper.ModalLayer.addChild((AppDisplayObjectContainer)LoginBonusView);  //スキンも含めて表示
			MainScene.Instance.Unlock();

			HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackButton);

			LoginBonusController.IsActive = true;

			// ログインボーナスを作る
			LoginBonusView.Build();

			// ログインボーナスを表示し、その後、次の報酬
			LoginBonusView.Show(() =>
			{
				Waiting = false;
			});
			// Waits frame by frame until the view's Show callback clears Waiting; the flag is then
			// reset to true so the next wait blocks again.
			while (Waiting)
			{
				yield return null;
			}
			Waiting = true;
			CameraHelper.ModalLayer.removeChild((AppDisplayObjectContainer)LoginBonusView);

			LoginBonusController.IsActive = false;

			// 獲得報酬
			ShowReward(BonusModel.Title, BonusModel.DistReward);
			while (Waiting)
			{
				yield return null;
			}
			Waiting = true;

			// 連続報酬があれば
			if (ContinuousModel != null && ContinuousModel.DistReward != null)
			{
				// Only the daily task is built with a continuous model, so only it can reach this
				// second alert.
				ShowReward(ContinuousModel.Title, ContinuousModel.DistReward);

				while (Waiting)
				{
					yield return null;
				}
			}

			Destroy();
		}

		private void ShowReward(string title, ImmutableRewardModel rewards)
		{
			LoginBonusController.IsActive = false;
			var rewardAlert = new RewardAlert(title, rewards, (sender, index) =>
			{
				Waiting = false;
			});
			rewardAlert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
		}

		private void OnHardKeyBackButton(object sender, HardKeyBackEventArgs args)
		{
			// A back press sets Waiting to true, so it never ends a wait; only the view and alert
			// callbacks do.
			Waiting = true;
		}

		private void Destroy()
		{
			if (LoginBonusView != null)
			{
				LoginBonusView = null;
			}

			if (BonusModel != null)
			{
				BonusModel = null;
			}

			if (ContinuousModel != null)
			{
				ContinuousModel = null;
			}

			// Unhooks the back key handler registered in Execute.
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackButton);
		}
	}

	class OthellotoRewardViewTask : ITask
	{
		private ImmutableRewardModel mOthellotoRewardModel;
		private ImmutableDistRewardsModel mDistRewards;
		private bool mWaiting = true;
		public OthellotoRewardViewTask(ImmutableRewardModel othellotoRewardModel, ImmutableDistRewardsModel distRewards)
		{
			mOthellotoRewardModel = othellotoRewardModel;
			mDistRewards = distRewards;
		}
		public IEnumerator Execute()
		{
			// 獲得オセロトシーズンの表示
			string title ="オセロト";
			// A season string of at least four characters gets a dot after its fourth character;
			// for example, 123456 appears in the title as 1234.56.
			var hasOthellotoSeason = mDistRewards != null && mDistRewards.OthellotoTicketSeason.Length >= 4;
			if (hasOthellotoSeason)
			{
				title += " " + mDistRewards.OthellotoTicketSeason.Insert(4, ".");
			}

			var alert = new RewardAlert(title, mOthellotoRewardModel, (sender, index) =>
			{
				mWaiting = false;
			});
			alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
			// Waits until the alert's button callback clears mWaiting.
			while (mWaiting)
			{
				yield return null;
			}
		}
	}


	class CompleteTask : ITask
	{
		Action CallBack;
		public CompleteTask(Action callBack)
		{
			CallBack = callBack;
		}

		public IEnumerator Execute()
		{
			// The returned routine calls the callback and then drops the reference to it.
			return Routine2.Func(() => 
				{
					CallBack();
					Destroy();
				});
		}
		public void Destroy()
		{
			CallBack = null;
		}
	}

	public static class CheckLoginBonusDate
	{
		private static DateTime Now
		{
			get
			{
				// Server clock time from APIClock converted to local time, evaluated again on
				// every access.
				return DateTimeUtils.FromUnixTime(APIClock.Instance.Now).ToLocalTime();
			}
		}
		/// <summary>
		/// UNIX EPOCH 1970/01/01 00:00:00 UTCから6時間毎の時刻を入れておく
		/// </summary>
		private static DateTime Midnight = DateTimeUtils.UnixEpoch;
		/// <summary>
		/// The four six-hour boundaries on the epoch day; only their time of day is used.
		/// </summary>
		private static DateTime Morning = DateTimeUtils.UnixEpoch.AddHours(6);
		private static DateTime Noon = DateTimeUtils.UnixEpoch.AddHours(12);
		private static DateTime Night = DateTimeUtils.UnixEpoch.AddHours(18);
		/// <summary>
		/// 6時間置きの時刻を格納しておく
		/// </summary>
		private static List<DateTime> DateList = new List<DateTime>()
		{
			Midnight, Morning, Noon, Night
		};

		/// <summary>
		/// Moves the current local time of day onto the epoch day and takes the first boundary
		/// strictly after it, placed on today's date; when none is left, the first boundary of the
		/// next day is used. At 13:20 the result is 18:00 today, at exactly 12:00:00 it is also
		/// 18:00, and at 19:05 it is 00:00 tomorrow.
		/// </summary>
		public static double GetNextCheckDate()
		{
			// 比較用の日(UNIX EPOCH + 現在の時刻)
			var targetDate =
				new DateTime(
					DateTimeUtils.UnixEpoch.Year, DateTimeUtils.UnixEpoch.Month, DateTimeUtils.UnixEpoch.Day,
					Now.Hour, Now.Minute, Now.Second);

			// 6時間単位のリストの中から next を探す
			// 現在の時刻を過ぎていない時刻が存在したら next で取得。存在しない場合 default。
			var nextChekDate = DateList.FirstOrDefault(x => targetDate < x);

			// default(DateTime) の場合は翌日の先頭
			var nextDate = nextChekDate != default(DateTime)
				// next の場合は 今日 & next
				? new DateTime(Now.Year, Now.Month, Now.Day, nextChekDate.Hour, nextChekDate.Minute, nextChekDate.Second)
				// default の日は翌日 & リストの先頭
				: 
				new DateTime(Now.Year, Now.Month, Now.Day, DateList[0].Hour, DateList[0].Minute, DateList[0].Second).AddDays(1);

			// 次回の時刻が決まったのでUNIX時刻にして返す
			return (DateTimeUtils.ToUtcUnixTime(nextDate));
		}

		/// <summary>
		/// Returns true once the stored next-check time is at or before now, which makes Check call
		/// the API.
		/// </summary>
		public static bool ReqruiredAccess()
		{
			// prefsから次回チェック時刻を取得
			var nextCheckDate = DateTimeUtils.FromUnixTime(UserPrefs.LoginBonusNextCheckTime).ToLocalTime();

			// 現在時刻を取得して比較
			var access = nextCheckDate <= Now;

			// trueを返したらアクセスする
			return access;
		}
	}
}
