/*
 * Drives the running app through its settings and help panels and checks the effects outside the
 * UI: registry values read back from the values.xml files Mono keeps in the run folder, the
 * window's initial state as reported by xprop, and files written into drive folders under the run
 * folder. Each test starts an AppRun, waits for the panel script it expects, clicks a handler,
 * then waits again or polls. Restarting the app inside the same using block checks that choices
 * persist. Polling goes through waitUntil, which gives any condition up to twenty seconds.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace ObtaRa.Tests
{
    /// <summary>
    /// Settings -> Options (start with Windows, start minimized, language) and Help -> Disable eDrive.
    /// </summary>
    public class OptionsTests
    {
        /// <summary>
        /// The spacing differs between the checked and unchecked markup, so each state needs its
        /// own exact constant.
        /// </summary>
        private const string StartWindowsOff = "id=\"StartWindowsCheckbox\" onclick=\"javascript:external.NavStartWithWindows();\" >";
        private const string StartWindowsOn = "id=\"StartWindowsCheckbox\" onclick=\"javascript:external.NavStartWithWindows();\" checked>";
        /// <summary>
        /// Start minimized is disabled whenever start with Windows is off; the two unchecked
        /// variants differ only in the disabled attribute.
        /// </summary>
        private const string MinimizedOffDisabled = "onclick=\"javascript:external.NavStartMinimized();\"  disabled>";
        private const string MinimizedOn = "onclick=\"javascript:external.NavStartMinimized();\" checked >";
        private const string MinimizedOffEnabled = "onclick=\"javascript:external.NavStartMinimized();\"  >";
        /// <summary>
        /// Resolved through app.PathOf, so it names the folder inside the simulated E: drive in the
        /// run folder.
        /// </summary>
        private const string EdriveFolder = "E:\\SSD Dashboard";

        /// <summary>
        /// A value of a registry key kept in the run folder (Mono's values.xml), or null.
        /// </summary>
        private static string regValue(AppRun app, string key, string name)
        {
            // A missing file means the key holds no values yet, which is reported as null, the
            // same as a missing name.
            string file = app.PathOf(key + "/values.xml");
            if (!File.Exists(file))
                return null;
            try
            {
                // With several values of the same name the first wins; a value without a name
                // attribute casts to null and never matches a non-null name.
                XElement v = XDocument.Load(file).Root.Elements("value").FirstOrDefault(e => (string)e.Attribute("name") == name);
                return v == null ? null : v.Value;
            }
            catch (System.Xml.XmlException)
            {
                return null; // read while Mono writes it
            }
        }

        private static string runOnce(AppRun app)
        {
            // Null means there is no RunOnce entry, which the tests read as start with Windows
            // being off.
            return regValue(app, ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/runonce", "ObtaRa");
        }

        private static string setting(AppRun app, string name)
        {
            // Settings come back as strings, such as "1" or "0" for the check boxes.
            return regValue(app, "registry/LocalMachine/software/selletor/ssd dashboard", name);
        }

        private static void waitUntil(Func<bool> done, string what)
        {
            // done is called before any sleep, and the deadline is checked only after a false
            // result, so a condition that turns true in time never throws.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException(what);
                // With a 200 ms pause, the 20 s deadline allows about 100 attempts.
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// The initial state the window asks the X server for (x11-utils' xprop; Xvfb has no window
        /// manager, so the window stays mapped and only this shows a minimized start).
        /// </summary>
        private static string initialState()
        {
            // Kept outside the lambda so the output of the last successful xprop run is still
            // there after the loop.
            string hints = "";
            waitUntil(() =>
            {
                // Finds the window by its title; until the window exists, the output lacks Initial
                // state, so the loop tries again.
                ProcessStartInfo psi = new ProcessStartInfo("xprop", "-name \"SelleTor SSD Dashboard\" WM_HINTS");
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    hints = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                }
                return hints.Contains("Initial state");
            }, "no window");
            // Any initial state other than Iconic State counts as normal.
            return hints.Contains("Iconic State") ? "minimized" : "normal";
        }

        /// <summary>
        /// Start with Windows writes the quoted exe path to RunOnce, and start minimized appends
        /// -M; a restart with -M then comes up iconic with both boxes checked.
        /// </summary>
        [Fact]
        public void StartWithWindowsAndMinimizedWriteRunOnceAndMStartsMinimized()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                Assert.Equal("normal", initialState());
                // InstallPath is joined with no separator, so the stored path must already end
                // with one, e.g. a path ending in a backslash followed by ObtaRa.exe, all in
                // quotes.
                string exe = "\"" + setting(app, "InstallPath") + "ObtaRa.exe\"";

                app.Click("external.NavSettings()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOff, MinimizedOffDisabled);
                app.Click("external.NavStartWithWindows()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOn, MinimizedOffEnabled);
                // Asserted right after the redraw, so the RunOnce entry must already be written by
                // the time the panel shows.
                Assert.Equal(exe, runOnce(app));

                app.Click("external.NavStartMinimized()");
                // No panel wait comes before this check, so the value is polled.
                waitUntil(() => runOnce(app) == exe + " -M", "no -M in RunOnce: " + runOnce(app));

                app.Stop();
                // Starts with the same flag the RunOnce entry carries, as a start from that entry
                // would.
                app.Start("-M");
                app.WaitFor("putinner(\"StatusModel\"");
                Assert.Equal("minimized", initialState());
                Assert.Equal(exe + " -M", runOnce(app));
                app.Click("external.NavSettings()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOn, MinimizedOn);
            }
        }

        /// <summary>
        /// A picked language is stored in the Language setting and reloads the UI to the first menu
        /// button; after a restart the stored culture is selected instead of the current one.
        /// </summary>
        [Fact]
        public void PickedLanguageIsStoredReloadsAndStaysSelected()
        {
            // An invariant culture has an empty Name, and the test then expects en-US to be
            // preselected.
            string culture = CultureInfo.CurrentUICulture.Name == String.Empty ? "en-US" : CultureInfo.CurrentUICulture.Name;
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavSettings()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", "<option value=\"" + culture + "\" selected >");

                app.Click("external.NavSelectLanguage(\"de-DE\")");
                app.WaitFor("moveSelectedButton(0)");
                app.WaitFor("putinner(\"StatusModel\"");
                Assert.Equal("de-DE", setting(app, "Language"));

                app.Stop();
                app.Start();
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavSettings()");
                string panel = app.WaitFor("putinner(\"SettingsSubPanel\"");
                Assert.Contains("<option value=\"de-DE\" selected >", panel);
                // This needs a current culture other than de-DE.
                Assert.DoesNotContain("<option value=\"" + culture + "\" selected >", panel);
            }
        }

        /// <summary>
        /// Picking drive E: writes README.txt and block_eDrive_auto_enable.reg into its SSD
        /// Dashboard folder, with the same text as the copies in src/web.
        /// </summary>
        [Fact]
        public void DisableEdriveWritesBothFilesToThePickedStick()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavHelp()");
                // At the start the placeholder option 99 is selected ahead of E: and F: with their
                // sizes, and the button is disabled.
                app.WaitFor("putinner(\"HelpSubPanel\"", "<option value=\"99\" selected>Select a USB drive</option><option value=\"2\">E:(16GB)</option><option value=\"3\">F:(8GB)</option>", "class=\"disabledButton\"");

                app.Click("external.NavUsbDriveSelected(2)");
                app.WaitFor("putinner(\"LightboxTitle\",\"In Progress\")");
                app.WaitFor("putinner(\"LightboxTitle\",\"Done\")");
                // Compared as text against the repository files found through AppRun.Repo.
                foreach (string name in new[] { "README.txt", "block_eDrive_auto_enable.reg" })
                    Assert.Equal(File.ReadAllText(Path.Combine(AppRun.Repo, "src", "web", name)), File.ReadAllText(app.PathOf(Path.Combine(EdriveFolder, name))));
            }
        }

        /// <summary>
        /// Turning start with Windows off also clears start minimized and disables it, removes
        /// RunOnce and stores both settings as 0; a restart keeps everything off.
        /// </summary>
        [Fact]
        public void MinimizedNeedsStartWithWindowsAndGoesWithIt()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavSettings()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOff, MinimizedOffDisabled);
                app.Click("external.NavStartWithWindows()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOn, MinimizedOffEnabled);
                app.Click("external.NavStartMinimized()");
                // StartMinimized reads "1" only once the click has been handled, so it is polled.
                waitUntil(() => setting(app, "StartMinimized") == "1", "StartMinimized not stored");

                app.Click("external.NavStartWithWindows()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOff, MinimizedOffDisabled);
                // runOnce also gives null for a missing or unreadable values.xml, so any of these
                // passes.
                Assert.Null(runOnce(app));
                Assert.Equal("0", setting(app, "StartWithWindows"));
                Assert.Equal("0", setting(app, "StartMinimized"));

                app.Stop();
                app.Start();
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavSettings()");
                app.WaitFor("putinner(\"SettingsSubPanel\"", StartWindowsOff, MinimizedOffDisabled);
                Assert.Null(runOnce(app));
            }
        }

        /// <summary>
        /// Covers the help panel's failure paths: a drive gone from a refreshed list, a click on
        /// the placeholder, a write error, a drive pulled after listing and an empty list;
        /// restoring both folders then brings the full list back.
        /// </summary>
        [Fact]
        public void DisableEdriveNoteFailureAndRefresh()
        {
            // Started inside the block, so Dispose still runs if starting or waiting throws.
            using (AppRun app = new AppRun())
            {
                app.Start().WaitFor("putinner(\"StatusModel\"");
                // Drives are folders named after their letters, so moving F: away hides it from
                // the next refresh.
                string f = app.PathOf("F:"), fAway = app.PathOf("F.away");
                Directory.Move(f, fAway);
                app.Click("external.NavHelp()");
                app.Click("external.NavRefreshUsbDrives()");
                // With one drive left there is no placeholder option, and the button uses
                // linkButton instead of disabledButton.
                app.WaitFor("putinner(\"HelpSubPanel\"", "<select id=\"usbdrive\" name=\"usbdrive\" onchange=\"changeButton('DisableEdriveUSB', this.value);\"><option value=\"2\">E:(16GB)</option></select>", "class=\"linkButton\"");

                // 99 is the placeholder's value, so the app shows a note instead of writing.
                app.Click("external.NavUsbDriveSelected(99)");
                app.WaitFor("putinner(\"LightboxTitle\",\"Please Note\")");
                app.WaitFor("putinner(\"LightboxMessage\",\"Please select a USB drive from the list first.\")");

                // A stick that refuses writing: the folder is sysfs, where root gets access denied.
                Process.Start("ln", "-s /sys/kernel \"" + app.PathOf(EdriveFolder) + "\"").WaitForExit();
                app.Click("external.NavUsbDriveSelected(2)");
                app.WaitFor("putinner(\"LightboxTitle\",\"Failed\")");
                app.WaitFor("showLightBox()");
                // Deleting the link leaves no folder behind for the next case.
                File.Delete(app.PathOf(EdriveFolder));

                // The stick is pulled after the list was read.
                Directory.Move(app.PathOf("E:"), app.PathOf("E.away"));
                // E: is still in the list read earlier, so index 2 is accepted but the write
                // fails.
                app.Click("external.NavUsbDriveSelected(2)");
                app.WaitFor("putinner(\"LightboxTitle\",\"Failed\")");
                // The failed copy must not create the folder on the moved-away drive.
                Assert.False(Directory.Exists(app.PathOf(EdriveFolder)));

                app.Click("external.NavRefreshUsbDrives()");
                // With both drives gone, the placeholder reads No USB drive found and the button
                // is disabled again.
                app.WaitFor("putinner(\"HelpSubPanel\"", "<option value=\"99\" selected>No USB drive found</option>", "class=\"disabledButton\"");

                Directory.Move(fAway, f);
                Directory.Move(app.PathOf("E.away"), app.PathOf("E:"));
                app.Click("external.NavRefreshUsbDrives()");
                app.WaitFor("putinner(\"HelpSubPanel\"", "<option value=\"99\" selected>Select a USB drive</option><option value=\"2\">E:(16GB)</option><option value=\"3\">F:(8GB)</option>");
            }
        }
    }
}
