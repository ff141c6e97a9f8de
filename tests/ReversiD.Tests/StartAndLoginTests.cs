using EvdeMex.App.ReversiD.Main.Models;
using Xunit;

namespace ReversiD.Tests
{
    // Job 1: the title screen, a session and the user's data from the server, then the Main scene.
    public class StartAndLoginTests
    {
        [Fact]
        public void StartLogsInAndLoadsTheUsersData()
        {
            Game.StartAtHome();
            Assert.True(UserManager.Instance.HaveValidSession);
            Assert.StartsWith("sess-", UserManager.Instance.Session.Session);
            Assert.Equal(UserManager.Instance.Session.UserId, UserManager.Instance.User.UserId);
            Assert.Equal(Game.ServerData("/member/getuserdata")["rank"].AsInt, UserManager.Instance.User.Rank);
        }
    }
}
