using System.Linq;
using pumpkin.display;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    /// <summary>
    /// Job 3, as far as it goes: home -> VS CPU (/battle/vscpu) -> its quest button -> the quest list
    /// (/battle/quest) -> back home. The quest list's rows don't show yet (blank cells measure 0 high),
    /// so the stage screen, /battle/start and the Battle scene are not reached from the player.
    /// </summary>
    public class QuestTests
    {
        [Fact]
        public void VsCpuOpensQuestList()
        {
            Game.StartAtHome();
            // Popups left by login (login bonus, notices) are closed as a person would.
            Game.RunUntil(() => {
                var pop = Stage.VisibleNames().FirstOrDefault(n => n == "DailyLoginBonusView" || n.StartsWith("AlertButton_"));
                if (pop != null) { Stage.Tap(pop); Game.RunFor(0.5); }
                return Stage.VisibleNames().Contains("vs_cpu_btn");
            }, 30);
            Game.Tap("vs_cpu_btn");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("quest_btn"), 20), "no quest button on the VS CPU screen:\n" + Game.Texts);
            Assert.True(Game.Shows("單人遊玩"));

            Game.Tap("quest_btn");
            Assert.True(Game.RunUntil(() => Game.Shows("任務"), 20), "no quest list:\n" + Game.Texts);
            Assert.False(Stage.VisibleNames().Contains("quest_btn"));

            Game.Tap("TAB_PVP_BATTLE");
            Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("vs_cpu_btn"), 20), "not back home:\n" + string.Join(", ", Stage.VisibleNames()));
            Assert.True(SceneManager.GetSceneByName("Main").IsValid());
        }
    }
}
