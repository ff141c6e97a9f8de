/*
 * Checks that ApplicationUpdateChecker.Check picks a forced, manual or no update from the current,
 * required and latest versions.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using Xunit;

namespace ReversiD.Tests
{
    // Every API reply passes its app_version through this check (AppAPI).
    public class ApplicationUpdateCheckerTests
    {
        /// <summary>
        /// Comparing the versions as text would fail here: 1.10.0 is newer than 1.3.0, and 1.10 is
        /// above 1.9.9 and counts as equal to 1.10.0.
        /// </summary>
        [Theory]
        [InlineData("1.2.0", "1.3.0", "1.3.0", ApplicationUpdateStatus.FORCE_UPDATE)]
        [InlineData("1.3.0", "1.3.0", "1.10.0", ApplicationUpdateStatus.MANUAL_UPDATE)]
        [InlineData("1.10", "1.9.9", "1.10.0", ApplicationUpdateStatus.NONE)]
        public void CheckComparesVersionsNumberByNumber(string current, string required, string latest, ApplicationUpdateStatus expected)
        {
            Assert.Equal(expected, ApplicationUpdateChecker.Check(current, required, latest));
        }
    }
}
