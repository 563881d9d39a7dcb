/*
 * Runs the built Host.dll as a child process, feeds it a script of console commands on standard
 * input and asserts on all of standard output. Start closes input after writing so the host
 * reaches end of input, then reads the output to its end before waiting for exit. Count matches
 * whole lines only. The tests cover the mod browser with terms of use accepted or declined, plus a
 * status given on the command line followed by commands that fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the start as its own process, as the README's start command does, so that sign-in
    /// state begins anew for each test.
    /// </summary>
    public class HostTests
    {
        private static string Start(UserFolder folder, string input, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            startInfo.ArgumentList.Add(folder.Path);
            // Extra arguments go after the folder path; for example, the status test passes
            // "None".
            arguments.ToList().ForEach(startInfo.ArgumentList.Add);
            using var process = Process.Start(startInfo);
            process.StandardInput.Write(input);
            // Closing stdin marks the end of the script, so the host stops reading commands once
            // they are used up.
            process.StandardInput.Close();
            // Output is read to its end before WaitForExit, so a child that fills the output pipe
            // cannot block both processes.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        private static int Count(string output, string line)
        {
            // Splits on '\n' only; a line counts only if it equals the text exactly.
            return output.Split('\n').Count(x => x == line);
        }

        [Fact]
        public void ModsWithTheTermsAcceptedSignsInShowsTheTranslatedBrowserAndReturnsToTheMainMenu()
        {
            using var folder = new UserFolder();

            // Script: open mods, accept the terms with y, open mods a second time, then quit.
            var output = Start(folder, "mods\ny\nmods\nquit\n");

            Assert.Contains("Terms of Use\n", output);
            // Both sign-in messages must appear in one run, since the browser is opened twice.
            Assert.Contains("Mod service: signed in with a Steam ticket", output);
            Assert.Contains("Mod service: signed in with stored credentials", output);
            Assert.Equal(2, Count(output, "Search mods -> Find content"));
            Assert.Contains("Mod browser opened: Workshop\nSort options: Most liked, Newest first\nTag category: Kind of content\nTag: Map collection\n", output);
            Assert.Contains("Tag category: Languages\nTag: English\nTag: Deutsch\n", output);
            Assert.Contains("Mod details tag: Map collection\nMod details tag: Total Conversion\n", output);
            Assert.Equal(2, Count(output, "Loading scene Main"));
            // After the browser closes, the run must end with a mod reload and a return to the
            // Main scene.
            Assert.EndsWith("Mod browser closed\nReloading mods\nResolving/applying mods. Allowed mods All.\nMod query completed without errors\nLoading scene Main\n", output);
        }

        [Fact]
        public void ModsWithTheTermsDeclinedFailsSignInButStillOpensTheMenuAndReturns()
        {
            using var folder = new UserFolder();

            // Declining with n ends input early; the run must still close the browser and go back
            // to Main.
            var output = Start(folder, "mods\nn\n");

            Assert.Contains("[y] I Agree / [n] No, Thanks", output);
            Assert.DoesNotContain("signed in", output);
            Assert.Contains("Mod browser closed", output);
            Assert.Equal(4, Count(output, "Reloading mods"));
            Assert.Contains("Loading scene Main", output);
        }

        [Fact]
        public void StatusFromTheCommandLineAndAFailingCommandThatDoesNotStopTheLoop()
        {
            using var folder = new UserFolder().Write("Mods/Tales/campaign.json", "{\"type\": \"campaign\"}");

            // The host starts with status None; "Sometimes" is not a valid status and "fly" is not
            // a command, yet "allow All" after them must still run.
            var output = Start(folder, "allow Sometimes\nfly\nallow All\n", "None");

            // The bad allow value must be the first thing printed, as an exception line, and the
            // loop carries on after it.
            Assert.StartsWith("Exception: System.ArgumentException", output);
            Assert.Contains("Unknown command fly", output);
            // Only one reload appears in the whole run, so the failing allow command must not
            // cause one.
            Assert.Equal(1, Count(output, "Reloading mods"));
            Assert.Contains("Tales mod successfully installed with tags: Campaign", output);
        }
    }
}
