/*
 * Tests the firmware update choices of the Tools panel: update in Windows, medialess staging, ISO
 * image, bootable stick and update from a picked file. startOnTools starts the program and, when
 * given edits, applies them and rescans before opening Tools. The tests check outcomes in the run
 * folder's registry file, drive files, staging folder and sticks, and in the shutdown line the
 * program writes. Dialogs that the program opens are answered by xdotool, which finds the window
 * by its exact title and types or clicks into it. waitUntil polls for file changes made after a
 * click.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ObtaRa.Tests
{
    /// <summary>
    /// Tools -> Firmware Update. Drive 0 (X4100RL) is older than the server's X4120RL, drive 1 is
    /// at the newest. Mono's folder and file dialogs open on the Xvfb display; xdotool answers.
    /// </summary>
    public class FirmwareUpdateTests
    {
        private const string Box = "putinner(\"LightboxMessage\"";
        private const string Button1 = "putinner(\"LightboxButton1\"";
        private const string Panel = "putinner(\"ToolsSubPanel\"";
        /// <summary>
        /// Registry values of the program, kept as a file in the run folder. The firmware list
        /// location and update markers are read from it.
        /// </summary>
        private const string Values = "registry/LocalMachine/software/selletor/ssd dashboard/values.xml";

        /// <summary>
        /// The rescan after the edits, confirmed by the new model status, makes the program read
        /// the changed drive files before Tools opens.
        /// </summary>
        private static AppRun startOnTools(Action<AppRun> before = null)
        {
            AppRun app = new AppRun().Start();
            app.WaitFor("putinner(\"StatusModel\"");
            if (before != null)
            {
                before(app);
                app.Click("external.NavScanDevices()");
                app.WaitFor("putinner(\"StatusModel\"");
            }
            app.Click("external.NavTools()");
            app.WaitFor("toggleBox(\"ToolsPanel\",1)");
            return app;
        }

        /// <summary>
        /// Proceed in the disclaimer of the method.
        /// </summary>
        private static void proceed(AppRun app, string method)
        {
            // The disclaimer's first button names the method's Proceed handler. The click follows
            // once that button is written.
            app.WaitFor(Button1, "NavProceedFirmwareUpdate" + method + "()");
            app.Click("external.NavProceedFirmwareUpdate" + method + "()");
        }

        private static string registry(AppRun app)
        {
            return File.ReadAllText(app.PathOf(Values));
        }

        /// <summary>
        /// Polls up to 100 times 100 ms, about ten seconds. The last check decides the result, so a
        /// change just at the end still counts.
        /// </summary>
        private static bool waitUntil(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }

        /// <summary>
        /// Runs the xdotool commands on the dialog (%1), once it is there.
        /// </summary>
        private static void xdotool(string dialog, string commands)
        {
            // Up to five tries. --sync waits for a window whose title matches the anchored name,
            // and %1 in the commands is the first window found.
            for (int i = 0; i < 5; i++)
            {
                Process p = Process.Start(new ProcessStartInfo("xdotool", "search --sync --name \"^" + dialog + "$\" " + commands) { UseShellExecute = false });
                // A run stuck past 30 seconds is killed and retried. A nonzero exit is retried
                // after half a second.
                if (!p.WaitForExit(30000))
                    p.Kill();
                else if (p.ExitCode == 0)
                    return;
                Thread.Sleep(500);
            }
            throw new Exception("xdotool did not answer " + dialog);
        }

        // Two runs: type takes the rest of its command line as text.
        private static void pickFile(string path)
        {
            // The short sleep lets the dialog take focus before the path is typed ten milliseconds
            // per key.
            xdotool("Select a FLUF file", "sleep 0.5 type --delay 10 \"" + path + "\"");
            xdotool("Select a FLUF file", "key Return");
        }

        [Fact]
        public void OffersTheNewVersionOrIsUpToDateAndOpensTheReleaseNotes()
        {
            using (AppRun app = startOnTools())
            {
                // Drive 0 is offered the newer version with both the update button and the
                // more-options link.
                app.WaitFor(Panel, "New version: X4120RL", "NavUpdateFirmwareFromWindows", "NavShowFirmwareUpdateOptions");
                app.Click("javascript:external.NavUrl('https://example.invalid/notes/X4120RL.html');");
                app.WaitFor("open URL: https://example.invalid/notes/X4120RL.html");

                app.Click("external.NavSelectDrive(1)");
                app.Click("external.NavTools()");
                // For drive 1, the panel says it is current, offers a check and links that drive's
                // release notes.
                app.WaitFor(Panel, "The firmware is up to date.", "NavCheckFirmwareUpdates", "U2130RL.html");
            }
        }

        [Fact]
        public void CheckShowsProgressThenTheResultOrTheConnectionError()
        {
            using (AppRun app = startOnTools())
            {
                // The bar reaches 100 only once the check is over; until then it starts again.
                string done = "updateProgressBar(\"ProgressSoFar\",100,0)";
                app.Click("external.NavSelectDrive(1)");
                app.Click("external.NavCheckFirmwareUpdates()");
                app.WaitFor(Box, "Checking for updates...");
                // For the up-to-date drive, the check ends with the up-to-date text.
                app.WaitFor(40, Box, "The firmware is up to date.");
                app.WaitFor(40, done);

                // Pointing the firmware list at none.txt makes the next check fail. Its error box
                // names that file.
                File.WriteAllText(app.PathOf(Values), registry(app).Replace("firmware/list.txt", "firmware/none.txt"));
                app.Click("external.NavCheckFirmwareUpdates()");
                app.WaitFor(Box, "Checking for updates...");
                app.WaitFor(Box, "none.txt");
                app.WaitFor(40, done);
                // After the final bar, no more progress lines appear within two seconds, so the
                // bar has not restarted.
                Assert.False(app.Shows("updateProgressBar", 2));
            }
        }

        [Fact]
        public void MoreOptionsListTheSticksAndTheMethodsAndLessOptionsClosesThem()
        {
            using (AppRun app = startOnTools())
            {
                app.Click("external.NavShowFirmwareUpdateOptions()");
                string panel = app.WaitFor(Panel, "id='FirmwareUpdateOptions'");
                // Create USB Drive stays disabled while the placeholder 99 is selected ahead of
                // the two sticks.
                Assert.Contains("class='disabledButton'>Create USB Drive", panel);
                Assert.Contains("\"99\" selected>Select a USB drive</option><option value=\"2\">E:(16GB)</option><option value=\"3\">F:", panel);
                Assert.Contains("Download ISO", panel);
                Assert.Contains("NavUpdateFirmwareFromFile", panel);

                // With F: removed, the refresh lists only E:.
                Directory.Delete(app.PathOf("F:"), true);
                app.Click("external.NavRefreshUsbDrives()");
                panel = app.WaitFor(Panel, "id='FirmwareUpdateOptions'");
                // With one stick, that stick is listed without the placeholder and the button
                // turns to a link.
                Assert.Contains("class='linkButton'>Create USB Drive", panel);
                Assert.Contains("px;'><option value=\"2\">E:(16GB)</option></select>", panel);

                app.Click("external.NavHideFirmwareUpdateOptions()");
                panel = app.WaitFor(Panel, "Show More Options");
                // Less options writes the panel again without the options block.
                Assert.DoesNotContain("id='FirmwareUpdateOptions'", panel);
            }
        }

        [Fact]
        public void UpdateInWindowsThenLaterBlocksAnotherUpdateUntilShutDown()
        {
            using (AppRun app = startOnTools())
            {
                app.Click("external.NavUpdateFirmwareFromWindows()");
                proceed(app, "FromWindows");
                app.WaitFor(Box, "Updating the firmware.");
                // The update moves the bar through 50 and 95 before the complete box with a Later
                // button.
                app.WaitFor("updateProgressBar(\"ProgressSoFar\",50,1)");
                app.WaitFor("updateProgressBar(\"ProgressSoFar\",95,1)");
                app.WaitFor("putinner(\"LightboxButton2\"", "NavFirmwareUpdateLater");
                app.WaitFor(Box, "The firmware update is complete.");

                app.Click("javascript:hideLightBox();javascript:external.NavFirmwareUpdateLater();");
                // Choosing Later stores a registry key made of fw_, drive 0's serial and its old
                // firmware.
                Assert.True(waitUntil(() => registry(app).Contains("\"fw_161700412345_X4100RL\"")));
                app.Click("external.NavUpdateFirmwareFromWindows()");
                app.WaitFor(Box, "The firmware has already been updated.");
                app.Click("external.NavUpdateFirmwareFromFile()");
                // While that key is present, both the Windows update and the update from file are
                // refused.
                app.WaitFor(Box, "The firmware has already been updated.");

                app.Click("javascript:external.NavFirmwareUpdateShutdown();");
                // Shutting down writes the recorded shutdown line and removes the key.
                app.WaitFor("shutdown: recorded /s /t 0");
                Assert.True(waitUntil(() => !registry(app).Contains("fw_161700412345")));

                app.Click("external.NavLightBoxHidden()");
                app.Click("external.NavScanDevices()");
                app.Click("external.NavTools()");
                // After the box is closed and a rescan is done, drive 0 reads as current.
                app.WaitFor(Panel, "The firmware is up to date.");
            }
        }

        [Fact]
        public void MedialessStagesTheUpdateRebootRestartsAndCancelRemovesIt()
        {
            using (AppRun app = startOnTools(a => a.SetDrive(0, "ffu", "fluf,bzimage")))
            {
                // The flash in Windows goes before the medialess one.
                app.Click("external.NavUpdateFirmwareFromWindows()");
                // With both fluf and bzimage, the Proceed button leads to the update in Windows.
                app.WaitFor(Button1, "NavProceedFirmwareUpdateFromWindows");

                app.SetDrive(0, "ffu", "bzimage");
                app.Click("external.NavTools()");
                app.Click("external.NavUpdateFirmwareFromWindows()");
                // With bzimage alone, Proceed takes the medialess method.
                proceed(app, "Medialess");
                app.WaitFor(Button1, "NavReboot");
                // Exactly one file is staged in the medialess folder.
                Assert.Single(Directory.GetFiles(app.PathOf("medialess")));

                app.Click("javascript:external.NavReboot();");
                app.WaitFor("shutdown: recorded /r /t 0");
                app.Click("javascript:external.NavMedialessCancel();javascript:hideLightBox();");
                // Cancel after the recorded reboot removes the staged file.
                Assert.True(waitUntil(() => Directory.GetFiles(app.PathOf("medialess")).Length == 0));
            }
        }

        [Fact]
        public void TheUsbConfigAndTheDriveSupportNarrowTheOptions()
        {
            using (AppRun app = startOnTools(a =>
            {
                // Drive 1 is set to an older firmware with the ISO and USB methods.
                a.SetDrive(1, "firmware", "U2100RL");
                a.SetDrive(1, "ffu", "iso,usb");
            }))
            {
                // The USB config turns off UL240G's USB option; its ISO option stays.
                app.Click("external.NavSelectDrive(1)");
                app.Click("external.NavTools()");
                app.Click("external.NavShowFirmwareUpdateOptions()");
                string panel = app.WaitFor(Panel, "id='FirmwareUpdateOptions'");
                Assert.Contains("New version: U2130RL", panel);
                Assert.Contains("Download ISO", panel);
                Assert.DoesNotContain("Create USB Drive", panel);
                // Its update button's Proceed leads to these options.
                app.Click("external.NavUpdateFirmwareFromWindows()");
                // For this drive, the update button's Proceed shows the options instead of
                // updating in Windows.
                app.WaitFor(Button1, "NavShowFirmwareUpdateOptions()");

                // With no method the drive is offered no update, only a check and the file.
                app.SetDrive(1, "ffu", "");
                app.Click("external.NavShowFirmwareUpdateOptions()");
                panel = app.WaitFor(Panel, "id='FirmwareUpdateOptions'");
                Assert.Contains("NavCheckFirmwareUpdates", panel);
                Assert.DoesNotContain("Download ISO", panel);
            }
        }

        [Fact]
        public void IsoImageIsWrittenInTheChosenFolder()
        {
            using (AppRun app = startOnTools())
            {
                // The finally block removes the image whether or not the assertions pass.
                string iso = app.Folder + "\\X4120RL.iso";
                try
                {
                    app.Click("external.NavUpdateFirmwareIsoFile()");
                    // "Personal", the home folder: the run folder.
                    xdotool("Browse For Folder", "sleep 0.5 mousemove --window %1 100 86 click 1 key Return");
                    proceed(app, "IsoFile");
                    app.WaitFor(Box, "The ISO image was created.");
                    // The written image names the new version.
                    Assert.Contains("version=X4120RL", File.ReadAllText(iso));
                }
                finally
                {
                    File.Delete(iso);
                }
            }
        }

        [Fact]
        public void UsbStickGetsTheBootFilesOrTheBoxOfItsState()
        {
            using (AppRun app = startOnTools())
            {
                app.Click("external.NavShowFirmwareUpdateOptions()");
                app.Click("external.NavUsbDriveSelected(99)");
                // As in the erase panel, 99 brings up the prompt to pick a stick.
                app.WaitFor(Box, "Please select a USB drive from the list first.");

                app.Click("external.NavUsbDriveSelected(2)");
                proceed(app, "UsbDrive");
                app.WaitFor(Box, "The bootable USB drive was created.");
                // Stick E: gets the firmware file in its own folder.
                Assert.True(File.Exists(app.PathOf("E:/SELLETOR/X4120RL.flu")));

                // Stick F: keeps its number and size but has only 1000 bytes free.
                File.WriteAllText(app.PathOf("F:/.stick"), "number=3\nsize=8589934592\nfree=1000\n");
                app.Click("external.NavUsbDriveSelected(3)");
                app.Click("external.NavProceedFirmwareUpdateUsbDrive()");
                app.WaitFor(Box, "There is not enough free space on the USB drive.");
                // The refusal leaves no folder on F:.
                Assert.False(Directory.Exists(app.PathOf("F:/SELLETOR")));
            }
        }

        [Fact]
        public void UpdateFromFileInstallsThePickedFileOrRefusesOneForAnotherModel()
        {
            using (AppRun app = startOnTools())
            {
                app.Click("external.NavUpdateFirmwareFromFile()");
                app.WaitFor("putinner(\"LightboxButton2\"", "NavFWSelectFile");
                // The box is hidden before the file dialog opens.
                app.Click("javascript:hideLightBox();external.NavFWSelectFile();");
                pickFile(app.PathOf("firmware/X4120RL.flu"));
                proceed(app, "FromFile");
                // Updating from a file passes a bar at 90 before the complete box.
                app.WaitFor("updateProgressBar(\"ProgressSoFar\",90,1)");
                app.WaitFor(Box, "The firmware update is complete.");
                // The drive file now records the installed version.
                Assert.Contains("firmware=X4120RL", File.ReadAllText(app.PathOf("drives/ssd0.txt")));

                // The drive is set back to the older firmware before the second pick.
                app.SetDrive(0, "firmware", "X4100RL");
                app.Click("external.NavFWSelectFile()");
                // U2130RL is the second drive's firmware, so drive 0 refuses it and keeps its
                // firmware.
                pickFile(app.PathOf("firmware/U2130RL.flu"));
                proceed(app, "FromFile");
                app.WaitFor(Box, "The drive is not compatible with this operation.");
                Assert.Contains("firmware=X4100RL", File.ReadAllText(app.PathOf("drives/ssd0.txt")));
            }
        }
    }
}
