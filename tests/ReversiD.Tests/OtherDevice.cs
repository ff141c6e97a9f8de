using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ReversiD.Tests
{
    /// <summary>
    /// A second device of a two-device test: a `player` process on this test run's server stand-in
    /// (the server and protocol key the started game was given), played through its standard input
    /// as a person does (tap NAME, touch NAME); what it shows is read from its `names` answers.
    /// </summary>
    internal sealed class OtherDevice : IDisposable
    {
        private readonly Process mProcess;
        private readonly bool mPaced;
        private readonly List<string> mLog = new List<string>();
        private string mNames = string.Empty;
        private DateTime mAsked = DateTime.MinValue;
        // Lists asked for and not answered yet, and how many of those answers come from before a tap.
        private int mUnanswered, mStale;
        private static readonly string[] Echoes = { "> tapped ", "> touched ", "> typed ", "> no ", "> page sent ", "> commands:" };
        public string[] All { get { lock (mLog) { return mLog.ToArray(); } } }

        /// <param name="paced">
        /// Its frames at the app's frame rate, in real time, and this game's too while a test waits
        /// with it (Wait, Tap): two devices count down alike (an invitation's 30 s on the inviter,
        /// its 15 s on the invited, the 40 s for the other's deck), as they do in hand; else its
        /// frames one after another at once, as this test's own game runs them.
        /// </param>
        /// <param name="dataDir">Its data folder (PlayerPrefs, persistent data): a device started again on the one of a device that quit is that device; else a new one.</param>
        public OtherDevice(bool paced, string dataDir = null)
        {
            mPaced = paced;
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "player.dll") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "reversid-other-" + Guid.NewGuid().ToString("N"));
            info.Environment["UNITY_STANDIN_DATA"] = DataDir;
            if (!paced) { info.Environment["REVERSID_UNPACED"] = "1"; }
            mProcess = Process.Start(info);
            mProcess.OutputDataReceived += (s, e) => Keep(e.Data, true);
            mProcess.ErrorDataReceived += (s, e) => Keep(e.Data, false);
            mProcess.BeginOutputReadLine();
            mProcess.BeginErrorReadLine();
        }

        private void Keep(string line, bool output)
        {
            if (line == null) { return; }
            lock (mLog)
            {
                if (output && line.StartsWith("> ") && !Echoes.Any(line.StartsWith))
                {
                    // A list of names: one asked before the last tap tells what showed before it.
                    mUnanswered = Math.Max(0, mUnanswered - 1);
                    if (mStale > 0) { mStale--; }
                    else { mNames = ", " + line.Substring(2) + ", "; }
                }
                mLog.Add((output ? "" : "E ") + line);
                if (mLog.Count > 4000) { mLog.RemoveAt(0); }
            }
        }

        public string DataDir { get; private set; }

        public string Log { get { lock (mLog) { return string.Join("\n", mLog.Skip(Math.Max(0, mLog.Count - 40))); } } }

        public void Send(string line)
        {
            mProcess.StandardInput.WriteLine(line);
            mProcess.StandardInput.Flush();
        }

        /// <summary>Whether its last list of tappable names (asked again every half second) holds name.</summary>
        public bool Shows(string name)
        {
            if ((DateTime.UtcNow - mAsked).TotalSeconds > 0.5)
            {
                mAsked = DateTime.UtcNow;
                lock (mLog) { mUnanswered++; }
                Send("names");
            }
            lock (mLog) { return mNames.Contains(", " + name + ", "); }
        }

        /// <summary>Forgets the last list of names (a tap changes what shows).</summary>
        public void Forget()
        {
            lock (mLog) { mNames = string.Empty; mStale = mUnanswered; }
        }

        /// <summary>The first name of its last list that starts so, or null.</summary>
        public string ShownStartingWith(string prefix)
        {
            Shows(prefix);
            lock (mLog) { return mNames.Split(", ").FirstOrDefault(n => n.StartsWith(prefix)); }
        }

        /// <summary>
        /// Runs this game's frames until done() or the time (real seconds) is over, as Game.RunUntil
        /// does; paced, one frame (a 30th of a second of the game's time) each 30th of a real second.
        /// </summary>
        public bool Wait(Func<bool> done, double seconds)
        {
            if (!mPaced) { return Game.RunUntil(done, seconds); }
            var clock = Stopwatch.StartNew();
            var frames = 0;
            return Game.RunUntil(() => {
                var ahead = frames++ / 30.0 - clock.Elapsed.TotalSeconds;
                if (ahead > 0) { Thread.Sleep(TimeSpan.FromSeconds(ahead)); }
                return done();
            }, seconds);
        }

        /// <summary>Taps name once it shows; this game's frames run meanwhile.</summary>
        public void Tap(string name, double seconds = 60)
        {
            Assert.True(Wait(() => Shows(name), seconds), "the other device shows no " + name + ":\n" + Log);
            Send("tap " + name);
            Forget();
            Wait(() => false, 0.5);
        }

        /// <summary>Logs in and closes the login's popups until the home screen shows.</summary>
        public void LogIn(double seconds)
        {
            Tap("start_btn");
            Assert.True(Game.RunUntil(() => {
                foreach (var popup in new[] { "DailyLoginBonusView", "AlertButton_LIGHT_BROWN_2" })
                {
                    if (Shows(popup)) { Tap(popup, 5); }
                }
                return Shows("VSPlayerButton");
            }, seconds), "the other device is not home:\n" + Log);
        }

        public void Dispose()
        {
            try
            {
                Send("quit");
                if (!mProcess.WaitForExit(5000)) { mProcess.Kill(); }
            }
            catch (Exception) { }
            mProcess.Dispose();
        }
    }
}
