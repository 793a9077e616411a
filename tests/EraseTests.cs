/*
 * Drives the Secure Erase and Sanitize panels through AppRun and checks their results against the
 * run folder's simulated drive and stick files. startOn opens Tools and the chosen panel in one
 * click and hands back the panel line. Later steps confirm in the box, wait for its title to turn
 * to Done or Failed, and read the files the erase or stick writing left. Several steps first
 * change a drive or stick file and then rescan or reopen the panel. Other steps close the current
 * box with CloseBox, which sends the next click only after the box has been shown.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ObtaRa.Tests
{
    /// <summary>
    /// Tools -> Secure Erase and Tools -> Sanitize: the erase in Windows, the bootable USB stick,
    /// the panel's rules for the drive's state and the failure paths.
    /// </summary>
    public class EraseTests
    {
        /// <summary>
        /// Title and message lines of the box, paired with the expected text in WaitFor.
        /// </summary>
        private const string Panel = "putinner(\"ToolsSubPanel\"";
        private const string Title = "putinner(\"LightboxTitle\"";
        private const string Message = "putinner(\"LightboxMessage\"";

        /// <summary>
        /// Tools and the panel handler go in one click, and the returned panel line is the first
        /// one holding the given text.
        /// </summary>
        private static AppRun startOn(string handler, string text, out string panel)
        {
            AppRun app = new AppRun().Start();
            app.WaitFor("putinner(\"StatusModel\"");
            app.Click("external.NavTools(); external." + handler + "()");
            panel = app.WaitFor(Panel, text);
            return app;
        }

        [Fact]
        public void SecureEraseNowErasesTheDrive()
        {
            string panel;
            using (AppRun app = startOn("NavSecureErase", "NavSecureEraseNow(0)", out panel))
            {
                // The panel names the drive by serial and model string and lists the sticks E: and
                // F: with their sizes.
                foreach (string text in new[] { "<b>161700412345</b>", "<b>SELLETOR SSD XP480G</b>", ">E:(16GB)<", ">F:(8GB)<" })
                    Assert.Contains(text, panel);

                app.Click("external.NavSecureEraseNow(0)");
                // The confirmation box offers Proceed with an empty argument and Cancel.
                app.WaitFor("putinner(\"LightboxButton1\"", "NavSecureEraseProceed(\"\")");
                app.WaitFor("putinner(\"LightboxButton2\"", "Cancel");
                app.Click("external.NavSecureEraseProceed(\"\")");
                app.WaitFor(Title, "In Progress");
                // The erase is allowed 45 seconds. The default wait is 30.
                app.WaitFor(45, Title, "Done");
                app.WaitFor(Message, "The drive was erased.");
                // After the erase, the drive's data folder holds no entries.
                Assert.Empty(Directory.GetFileSystemEntries(app.PathOf("drives/ssd0.data")));
                // The drive file must contain the exact line "volumes=", an empty volume list.
                Assert.Contains("volumes=", File.ReadAllLines(app.PathOf("drives/ssd0.txt")));

                // OK: hideLightBox() tells the form the box is gone, then the rescan runs.
                app.CloseBox(" external.NavScanDevices()");
                // After the rescan, the partitions status is empty.
                app.WaitFor("putinner(\"StatusPartitions\",\"\")");
            }
        }

        [Fact]
        public void CreateUsbDriveWritesTheBootFilesToThePickedStick()
        {
            string panel;
            using (AppRun app = startOn("NavSecureErase", ">E:(16GB)<", out panel))
            {
                // Value 99 is the "Select a USB drive" entry, so this selects no stick and brings
                // up the prompt box.
                app.Click("external.NavUsbDriveSelected(99)");
                app.WaitFor(Message, "Please select a USB drive from the list first.");
                // Value 2 is the stick E:. Once selected, the box asks to confirm with the serial
                // of the drive to erase.
                app.CloseBox(" external.NavUsbDriveSelected(2)");
                app.WaitFor(Message, "Serial number of the drive to erase: <b>161700412345</b>");
                app.Click("external.NavSecureEraseProceedUsbDrive()");
                app.WaitFor(Title, "Done");
                Assert.Contains("purpose=secure_erase", File.ReadAllText(app.PathOf("E:/SELLETOR/boot.cfg")));

                app.CloseBox(" external.NavSanitize()");
                app.WaitFor(Panel, "Sanitize from a Bootable USB Drive", ">F:(8GB)<");
                app.Click("external.NavUsbDriveSelected(99)");
                // In the Sanitize panel, no selection shows a message tip instead of a box.
                app.WaitFor("showMessageTip(\"SelectSanitizeUsbDrive\"");

                // A stick without room gets the error box, not the done box.
                string stick = File.ReadAllText(app.PathOf("F:/.stick"));
                // The stick keeps number 3 and 8589934592 bytes (8 GiB) but reports only 1000
                // bytes free.
                File.WriteAllText(app.PathOf("F:/.stick"), "number=3\nsize=8589934592\nfree=1000\n");
                app.Click("external.NavUsbDriveSelected(3)");
                app.WaitFor(Message, "Serial number of the drive to sanitize: <b>161700412345</b>");
                app.Click("external.NavSanitizeProceedUsbDrive()");
                app.WaitFor(Title, "Failed");
                app.WaitFor(Message, "not enough free space");

                // Restoring the original stick file lets the same stick succeed on the second try.
                File.WriteAllText(app.PathOf("F:/.stick"), stick);
                app.CloseBox(" external.NavUsbDriveSelected(3)");
                app.WaitFor(Message, "Serial number of the drive to sanitize");
                app.Click("external.NavSanitizeProceedUsbDrive()");
                app.WaitFor(Title, "Done");
                // Each method writes its own purpose into boot.cfg on the stick it was given.
                Assert.Contains("purpose=sanitize", File.ReadAllText(app.PathOf("F:/SELLETOR/boot.cfg")));
            }
        }

        [Fact]
        public void SecureErasePanelShowsEachDriveState()
        {
            string panel;
            // key, value, text; RAID and the maker come from the scan, so those rescan first.
            string[,] states = {
                { "sw_raid", "1", "not available for a drive in a RAID array" },
                { "hw_raid", "1", "not available for a drive in a RAID array" },
                { "sed_activated", "1", "while the drive security (eDrive) is activated" },
                { "system_drive", "1", "The drive that Windows runs from" },
                { "type", "2", "Secure Erase is not available on this version of Windows" },
                { "secure_erase", "frozen", "The drive security is frozen" },
                { "secure_erase", "locked", "The drive is locked with a password" },
                { "secure_erase", "count_expired", "attempt count of the drive has expired" },
                { "secure_erase", "frozen_locked", "The drive is frozen and locked" },
                { "secure_erase", "none", "This drive does not support Secure Erase" } };
            // Every state is tried on one run, each with its expected refusal text, and none may
            // show the Erase Now button.
            using (AppRun app = startOn("NavSecureErase", "NavSecureEraseNow(0)", out panel))
            {
                string[] original = File.ReadAllLines(app.PathOf("drives/ssd0.txt"));
                for (int i = 0; i < states.GetLength(0); i++)
                {
                    // The original file is written back before each change, so only one state is
                    // set at a time.
                    File.WriteAllLines(app.PathOf("drives/ssd0.txt"), original);
                    app.SetDrive(0, states[i, 0], states[i, 1]);
                    // The rescan comes before reopening the panel, so the RAID and maker states
                    // are read as well.
                    app.Click("external.NavScanDevices(); external.NavSecureErase()");
                    panel = app.WaitFor(Panel, states[i, 2]);
                    Assert.DoesNotContain("NavSecureEraseNow", panel);
                }

                // The USB config disables the stick for UL240G: erase in Windows only, and on a
                // system drive nothing at all.
                app.Click("external.NavSelectDrive(1); external.NavSecureErase()");
                string second = app.WaitFor(Panel, "<b>170301998877</b>");
                // The second drive still offers the erase in Windows but no stick list.
                Assert.Contains("NavSecureEraseNow(0)", second);
                Assert.DoesNotContain("usbdrive", second);
                app.SetDrive(1, "system_drive", "1");
                app.Click("external.NavSecureErase()");
                // Once the second drive is the system drive, its panel gives the combined refusal
                // and still no stick list.
                Assert.DoesNotContain("usbdrive", app.WaitFor(Panel, "Windows runs from it and a bootable USB drive is not available"));
            }
        }

        [Fact]
        public void SanitizePanelRulesEraseAndDisabledEntry()
        {
            string panel;
            using (AppRun app = startOn("NavSanitize", "NavSanitizeNow()", out panel))
            {
                // Windows 10 blocks another maker's drive; the maker's own passes (above).
                app.SetDrive(0, "type", "2");
                app.Click("external.NavScanDevices(); external.NavSanitize()");
                // With type 2 the panel refuses Sanitize and has no Sanitize Now button.
                Assert.DoesNotContain("NavSanitizeNow", app.WaitFor(Panel, "Sanitize is not available on this version of Windows"));
                app.SetDrive(0, "type", "3");
                app.SetDrive(0, "sanitize", "0");
                app.Click("external.NavScanDevices(); external.NavSanitize()");
                // With type 3 and sanitize 0 the refusal changes to the drive's lack of support.
                Assert.DoesNotContain("NavSanitizeNow", app.WaitFor(Panel, "This drive does not support Sanitize"));
                app.SetDrive(0, "sanitize", "1");
                app.Click("external.NavSanitize()");
                // With sanitize back on, the panel offers Sanitize Now and lists the sticks again.
                app.WaitFor(Panel, "NavSanitizeNow()", ">E:(16GB)<");

                app.Click("external.NavSanitizeNow()");
                app.WaitFor("putinner(\"LightboxButton1\"", "NavSanitizeProceed()");
                app.Click("external.NavSanitizeProceed()");
                app.WaitFor(45, Title, "Done");
                // Sanitize empties the drive's data folder like the secure erase.
                Assert.Empty(Directory.GetFileSystemEntries(app.PathOf("drives/ssd0.data")));

                // The USB config disables the stick for UL240G.
                app.CloseBox(" external.NavSelectDrive(1); external.NavSanitize()");
                Assert.DoesNotContain("usbdrive", app.WaitFor(Panel, "<b>170301998877</b>"));

                // The menu disables Sanitize for a drive whose serial another drive has.
                app.SetDrive(1, "serial", "161700412345");
                app.Click("external.NavScanDevices(); external.NavTools()");
                app.WaitFor("toggleBox(\"ToolsPanel\",1)");
                app.WaitFor("setTooltipPosition(\"sanitizeNaTip\",\"374\",\"20\")");
                // After that, the Tools menu line must not carry this entry.
                Assert.DoesNotContain("Navsanitize()", app.WaitFor("putinner(\"ToolsMenu\""));
            }
        }

        [Fact]
        public void ExceptionsShowTheErrorBoxNotTheDoneBox()
        {
            string panel;
            using (AppRun app = startOn("NavSecureErase", "NavSecureEraseNow(0)", out panel))
            {
                // A drive file that cannot be read makes every drive call throw.
                Process.Start("ln", "-s /nonexistent \"" + app.PathOf("drives/zz.txt") + "\"").WaitForExit();

                app.Click("external.NavSecureEraseNow(0)");
                app.WaitFor("putinner(\"LightboxButton1\"", "NavSecureEraseProceed");
                app.Click("external.NavSecureEraseProceed(\"\")");
                app.WaitFor(Title, "In Progress");
                app.WaitFor(45, Title, "Failed");
                // Both the erase and the sanitize end in the Failed box with error code 1, not in
                // Done.
                app.WaitFor(Message, "Error code 1");

                app.CloseBox(" external.NavSanitizeNow()");
                app.WaitFor("putinner(\"LightboxButton1\"", "NavSanitizeProceed");
                app.Click("external.NavSanitizeProceed()");
                app.WaitFor(Title, "In Progress");
                app.WaitFor(45, Title, "Failed");
                app.WaitFor(Message, "Error code 1");

                // A stick whose data cannot be read makes the boot-stick calls throw.
                Directory.CreateDirectory(app.PathOf("G:"));
                // A link to /proc/self/mem makes a third stick G: whose description cannot be
                // read.
                Process.Start("ln", "-s /proc/self/mem \"" + app.PathOf("G:/.stick") + "\"").WaitForExit();
                foreach (string handler in new[] { "NavSecureErase", "NavSanitize" })
                {
                    // Opening each panel while G: is present already fails, and the box must be
                    // closed before the next step.
                    app.CloseBox(" external." + handler + "()");
                    app.WaitFor(Title, "Failed");
                    app.WaitFor(Message, "Error code 1");
                    // Selecting stick E: still gives the confirmation, but the stick writing then
                    // fails too.
                    app.Click("external.NavUsbDriveSelected(2)");
                    app.WaitFor("putinner(\"LightboxButton1\"", handler + "ProceedUsbDrive()");
                    app.Click("external." + handler + "ProceedUsbDrive()");
                    app.WaitFor(Title, "In Progress");
                    app.WaitFor(Title, "Failed");
                }
            }
        }
    }
}
