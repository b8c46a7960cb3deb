/*
 * Opens a fixed web page in a Chromium app-mode window using an installed Edge or Chrome. Main
 * reads the user's default https handler from the registry and passes it, with three install
 * roots, to FindBrowser, which returns the first executable that exists. It then starts that
 * executable with StartInfo. Exit code 0 means launched, 1 means no browser was found, and 2 means
 * an expected OS or file error.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using Microsoft.Win32;
using System.Windows.Forms;

namespace SoloWall.Desktop {
    internal static class Launcher {
        internal const string Address = "https://launcher-site.example/app.html";

        [STAThread]
        private static int Main() {
            try {
                string[] roots = {
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                };
                // If the key is absent, GetValue returns null; FindBrowser accepts null and uses
                // Edge-first order.
                string handler = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\Shell\Associations\UrlAssociations\https\UserChoice", "ProgId", "") as string;
                string browser = FindBrowser(handler, roots);
                if (browser == null) {
                    MessageBox.Show("Installiere Microsoft Edge oder Google Chrome, um Solo Wall zu öffnen.", "Solo Wall", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return 1;
                }

                using (Process.Start(StartInfo(browser))) { }
                return 0;
            } catch (Exception e) {
                // Only these exception types become the error dialog; any other is rethrown and
                // ends the process.
                if (!(e is Win32Exception || e is IOException || e is UnauthorizedAccessException || e is SecurityException)) { throw; }
                MessageBox.Show("Das Browserfenster konnte nicht geöffnet werden. Prüfe deine Browserinstallation.", "Solo Wall", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 2;
            }
        }

        internal static string FindBrowser(string handler, string[] roots) {
            // Only a ProgId starting with ChromeHTML puts Chrome first; empty, null or other
            // handlers keep Edge first.
            bool chromeFirst = handler != null && handler.StartsWith("ChromeHTML", StringComparison.OrdinalIgnoreCase);
            string[] relative = chromeFirst ? new[] { @"Google\Chrome\Application\chrome.exe", @"Microsoft\Edge\Application\msedge.exe" } : new[] { @"Microsoft\Edge\Application\msedge.exe", @"Google\Chrome\Application\chrome.exe" };
            // Each browser is checked in every root before the next browser is tried, so the
            // preferred browser in any root beats the other one in an earlier root. Empty roots
            // are skipped.
            foreach (string relativePath in relative) foreach (string root in roots) if (!String.IsNullOrEmpty(root)) { string path = Path.Combine(root, relativePath); if (File.Exists(path)) { return path; } }
            return null;
        }

        /// <summary>
        /// UseShellExecute false runs the executable directly, and --app opens Address without tabs
        /// or an address bar.
        /// </summary>
        internal static ProcessStartInfo StartInfo(string browser) { return new ProcessStartInfo(browser, "--app=" + Address) { UseShellExecute = false }; }
    }
}
