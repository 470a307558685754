using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests {
    /// <summary>Starts a program of this solution as the README does and feeds it commands.</summary>
    internal static class GameRun {
        internal const string ToOption = "wait 60\nOne A\nwait 100\n";
        internal const string ToColour = ToOption + "One A\nwait 160\n";
        internal const string ToBoard = ToColour + "One A\nwait 70\nTwo A\nwait 100\n";
        internal const string ToGame = ToBoard + "One A\nwait 100\n";

        internal static string Play(string commands, string language = "en_US.UTF-8", string program = "ELECTRONZ.dll",
                                    string folder = null) {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(folder ?? System.AppContext.BaseDirectory, program)) {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            start.Environment["LANG"] = start.Environment["LC_ALL"] = language;
            using (Process process = Process.Start(start)) {
                try { process.StandardInput.Write(commands); process.StandardInput.Close(); }
                catch (IOException) { }
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>The draws of each "screen" command; each frame of the game starts with the stars.</summary>
        internal static List<List<string>> Screens(string output) {
            List<List<string>> screens = new List<List<string>>();
            foreach (string line in output.Split('\n'))
                if (line.StartsWith("points ")) screens.Add(new List<string> { line });
                else if (screens.Count > 0 && (line.StartsWith("sprite ") || line.StartsWith("text ") || line.StartsWith("mesh ")))
                    screens.Last().Add(line);
            return screens;
        }

        /// <summary>Asserts that the lines stand in the output in this order.</summary>
        internal static void InOrder(string output, params string[] lines) {
            int at = 0;
            foreach (string line in lines) {
                at = output.IndexOf(line + "\n", at);
                Xunit.Assert.True(at >= 0, "\"" + line + "\" missing or out of order");
            }
        }

        /// <summary>The lines of a screen that draw the named asset, effect parameters left out.</summary>
        internal static List<string> Draws(List<string> screen, string asset) {
            return screen.Where(line => line.Contains(" " + asset + " ")).Select(line => line.Split(" effect ")[0]).ToList();
        }
    }
}
