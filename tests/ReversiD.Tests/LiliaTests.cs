/*
 * Runs one end-to-end flow in the running game. It swaps in a new member by clearing the saved
 * UUID and salt and setting the new-player variable, then advances that member's steps through the
 * game's own API calls. It drives the screens by tapping named display objects and waits on polled
 * conditions. The finally block always writes the first member's keys back and logs in again, so
 * the game ends with that member at home.
 */
using System;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Lilia's navigation, which the server keeps for a new member, ends with its
    // device-change panel once its last step is done.
    public class LiliaTests
    {
        /// <summary>
        /// The test sets this to "1" only for the first re-login, which must then reach IntroView
        /// as a new member, and clears it straight after, so the next logins keep that member.
        /// </summary>
        private const string NEW_PLAYER_SETTING = "REVERSID_NEW_PLAYER";

        /// <summary>
        /// Re-creates the session, restarts the app through a coroutine and waits for the title
        /// scene with start_btn, taps it, then waits for arrived. Each failure message lists the
        /// visible names, and the last one also gives the texts shown, so a stuck screen can be
        /// read from the test output.
        /// </summary>
        private static void LogInAgain(Func<bool> arrived)
        {
            UserManager.Instance.InitWithSession(new ImmutableSessionModel());
            ApplicationMain.Instance.StartCoroutine(ApplicationMain.Instance.Restart(TabContent.UNKNOWN, false));
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName(ApplicationMain.TITLE_SCENE).IsValid() && Stage.VisibleNames().Contains("start_btn"), 30), "no title screen");
            Game.Tap("start_btn");
            Assert.True(Game.RunUntil(arrived, 60), "not arrived: " + string.Join(", ", Stage.VisibleNames()) + "\n" + Game.Texts);
        }

        /// <summary>
        /// A new member's navigation (all six steps to do); its first play ended and five steps
        /// done through the game's own calls (/member/firstplaylog, /member/liliaprogress); at home
        /// the Lilia button opens the navigation, whose class match step, tried by taps, is done
        /// there (Lilia's reward); the navigation, all done, closes to its device-change panel.
        /// </summary>
        [Fact]
        public void TheLastStepDoneTheNavigationClosesToItsDeviceChangePanel()
        {
            Game.StartAtHome();
            // These are saved before the keys are deleted, because the finally block needs them to
            // log the first member back in.
            string uuid = UserManager.Instance.Session.UUID;
            string salt = UserManager.Instance.Session.Salt;
            // The starting member must not already count as a Lilia user, so the navigation seen
            // later belongs to the new member.
            Assert.False(LiliaNavHelper.IsValidUser);
            try
            {
                Environment.SetEnvironmentVariable(NEW_PLAYER_SETTING, "1");
                // With the saved UUID and salt gone and the variable set, the next login cannot
                // reuse the old member.
                PlayerPrefs.DeleteKey(ImmutableSessionModel.UUID_KEY);
                PlayerPrefs.DeleteKey(ImmutableSessionModel.SALT_KEY);
                LogInAgain(() => Stage.VisibleNames().Contains("IntroView"));
                Environment.SetEnvironmentVariable(NEW_PLAYER_SETTING, null);
                // Six digits, one for each step, and none is done yet.
                Assert.Equal("000000", UserManager.Instance.User.LiliaStatus);

                // The flag is reset before each call and polled by RunUntil, so each wait covers
                // only its own reply. The error callback does nothing, so a failed call shows up
                // as a timeout.
                bool answered = false;
                var log = new FirstPlayLogAPI(UserManager.Instance.Session);
                log.RegisterCallback((api, node) => answered = true, (api, error) => { });
                log.Send(FirstPlayLogId.FIRST_PLAY_END);
                Assert.True(Game.RunUntil(() => answered, 15), "the first play's end not answered");
                foreach (var bit in new[] { LiliaStatusBit.LILIA_GACHA, LiliaStatusBit.QUICK_BATTLE, LiliaStatusBit.QUEST, LiliaStatusBit.POWER_UP, LiliaStatusBit.DAIRY_COLOSSEUM })
                {
                    answered = false;
                    UserManager.Instance.ProgressLiliaStatus(bit, LiliaNavHelper.COMPLETED, progress => answered = true);
                    Assert.True(Game.RunUntil(() => answered, 15), "step " + bit + " not answered");
                }
                // The five completed steps now read 2, and the class match step still reads 0.
                Assert.Equal("222220", UserManager.Instance.User.LiliaStatus);

                LogInAgain(() => SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"));
                Game.ClosePopupsUntil("LiliaNavButton");
                // MissionButton must stay hidden while the navigation runs. The finally block
                // waits for it once the first member is back.
                Assert.DoesNotContain("MissionButton", Game.Names());
                Game.Tap("LiliaNavButton");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("LiliaNavMainPanelView") && Stage.VisibleNames().Contains("try_btn"), 20), "no navigation:\n" + Game.Texts);
                // Only the class match's step is left to try.
                Assert.Single(Stage.VisibleNames().Where(n => n.StartsWith("try_btn")));
                Game.Tap("try_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("LiliaNavPanelView_6"), 30), "no class match step:\n" + Game.Texts);
                Game.Tap("ok_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("莉莉亞的任務達成！"), 30), "no reward:\n" + Game.Texts);
                // After the class match step everything counts as done, and the closing panels
                // follow from here.
                Assert.True(LiliaNavHelper.IsAllCompleted);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("MissionAllCompleted"), 20), "not all completed:\n" + string.Join(", ", Stage.VisibleNames()));
                Game.Tap("ok_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("LiliaChangeDevicePanelView"), 20), "no device-change panel:\n" + string.Join(", ", Stage.VisibleNames()));
                // The incentive is still to be had: its note shows.
                Assert.Contains("incentive_mc", Stage.VisibleNames());
                Game.Tap("ok_btn");
                Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("LiliaChangeDevicePanelView") && !Stage.VisibleNames().Contains("LiliaNavMainPanelView"), 20), "the panels stay:\n" + string.Join(", ", Stage.VisibleNames()));
            }
            finally
            {
                // This runs even when an assertion fails. The keys are written back and saved
                // before the re-login, so that login picks up the first member.
                Environment.SetEnvironmentVariable(NEW_PLAYER_SETTING, null);
                PlayerPrefs.SetString(ImmutableSessionModel.UUID_KEY, uuid);
                PlayerPrefs.SetString(ImmutableSessionModel.SALT_KEY, salt);
                PlayerPrefs.Save();
                LogInAgain(() => SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"));
                Game.ClosePopupsUntil("MissionButton");
            }
        }
    }
}
