/*
 * Tests how the launcher picks a browser and starts it. One test runs the built assembly under
 * Mono with a fake Edge that echoes its arguments. The other calls FindBrowser directly against
 * temporary folder trees.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SoloWall.Desktop {
    public class LauncherTests {
        /// <summary>
        /// Each call makes a fresh, empty folder under the temp path, and the caller deletes it
        /// once the test is done.
        /// </summary>
        private static string NewFolder() {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void MainStartsTheBrowserFoundWithTheAddress() {
            // Mono keeps the registry under HOME and maps LocalApplicationData to XDG_DATA_HOME.
            string home = NewFolder();
            Directory.CreateDirectory(Path.Combine(home, "Microsoft/Edge/Application"));
            // The link points msedge.exe at /bin/echo, so the browser's arguments are printed.
            // WaitForExit makes sure the link exists before the launcher starts.
            Process.Start("ln", "-s /bin/echo " + Path.Combine(home, "Microsoft/Edge/Application/msedge.exe")).WaitForExit();
            // UseShellExecute must be false to redirect output and set environment variables. The
            // quotes keep an assembly path with spaces as one argument.
            var info = new ProcessStartInfo("mono", "\"" + typeof(Launcher).Assembly.Location + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_DATA_HOME"] = home;
            using (Process launcher = Process.Start(info)) {
                // The echo writes to the launcher's redirected output, and reading it fully before
                // waiting avoids a blocked pipe.
                string output = launcher.StandardOutput.ReadToEnd();
                launcher.WaitForExit();
                Assert.Equal(0, launcher.ExitCode);
                // Trim drops the newline that echo adds.
                Assert.Equal("--app=" + Launcher.Address, output.Trim());
            }
            Directory.Delete(home, true);
        }

        [Fact]
        public void FindBrowserPrefersChromeOnlyForAChromeHandler() {
            string first = NewFolder(), later = NewFolder(), none = NewFolder();
            Directory.CreateDirectory(Path.Combine(first, "Microsoft/Edge/Application"));
            File.WriteAllText(Path.Combine(first, "Microsoft/Edge/Application/msedge.exe"), "");
            Directory.CreateDirectory(Path.Combine(later, "Google/Chrome/Application"));
            File.WriteAllText(Path.Combine(later, "Google/Chrome/Application/chrome.exe"), "");
            string[] roots = { "", first, later };
            string edge = Path.Combine(first, @"Microsoft\Edge\Application\msedge.exe");
            // With no handler, Edge wins even though Chrome exists in a later root.
            Assert.Equal(edge, Launcher.FindBrowser(null, roots));
            Assert.Equal(edge, Launcher.FindBrowser("MSEdgeHTM", roots));
            // A lowercase handler with a suffix still selects Chrome.
            Assert.Equal(Path.Combine(later, @"Google\Chrome\Application\chrome.exe"), Launcher.FindBrowser("chromehtml.x", roots));
            // When no root holds a browser, the result is null.
            Assert.Null(Launcher.FindBrowser(null, new[] { none }));
            foreach (string folder in new[] { first, later, none }) { Directory.Delete(folder, true); }
        }
    }
}
