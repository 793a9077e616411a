/*
 * Checks the Drive Details view under Tools with AppRun. Each test starts the program, waits until
 * the first scan has put a drive model on screen, clicks into the view and reads the single screen
 * line that fills ToolsSubPanel. Row picks one value cell out of that line, so a test can assert a
 * decoded identify value or, through a null result, that a row is absent. The last test edits the
 * drive file and rescans before opening the view, so the rows follow the changed state.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace ObtaRa.Tests
{
    public class DriveDetailsTests
    {
        /// <summary>
        /// Start of the ToolsSubPanel write whose content opens with a subTitle div. Each WaitFor
        /// pairs it with a second text, so a panel line of another view does not match.
        /// </summary>
        private const string Details = "putinner(\"ToolsSubPanel\",\"<div class=\"subTitle\">";

        /// <summary>
        /// The value cell of an identify-table row, found by its word cell and its name (after any
        /// "Bit n - "); null when there is no such row.
        /// </summary>
        private static string Row(string screen, string word, string name)
        {
            // Traced for word 80 and name Major version number: the pattern needs ">80</td> <td
            // ...>Major version number</td><td ...>" and captures up to the next "<", giving
            // ATA-ACS3. Both texts are escaped, so "100-103", "#" and "(DIPM)" match literally.
            // Group 1 takes an optional prefix such as "Bit 3 - ", and an empty word matches an
            // empty word cell. Only the first match counts.
            Match m = Regex.Match(screen, ">" + Regex.Escape(word) + "</td> <td[^>]*>(Bit [0-9:]+ - )?" + Regex.Escape(name) + "</td><td[^>]*>([^<]*)<");
            // Group 2 holds the value because group 1 is the optional bit prefix.
            return m.Success ? m.Groups[2].Value : null;
        }

        private static string openDetails(AppRun app)
        {
            app.Click("external.NavTools()");
            // Drive Details is clicked only after the Tools panel has been toggled open.
            app.WaitFor("toggleBox(\"ToolsPanel\",1)");
            app.Click("external.NavDriveDetails()");
            // The returned line and all earlier ones count as read, so later waits only see newer
            // output.
            return app.WaitFor(Details, "Drive Summary");
        }

        [Fact]
        public void DriveDetailsShowTheSummaryOfTheSelectedDrive()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                string screen = openDetails(app);
                // The summary is of drive 0, the drive selected at start.
                Assert.Contains("<td>Model Name</td><td>SelleTor SSD XP480G</td>", screen);
                Assert.Contains("<td>Serial Number</td><td>161700412345</td>", screen);
                Assert.Contains("<td>Model String</td><td>SELLETOR SSD XP480G</td>", screen);
                Assert.Contains("<td>Maximum LBA</td><td>937703088</td>", screen);
                Assert.Contains("<td>World Wide Name</td><td>50E5E17004123450</td>", screen);
                Assert.Contains("<td>SATA Revision</td><td>SATA 3.2</td>", screen);
                Assert.Contains("<td>SATA Link Speed</td><td>6.0 Gb/s</td>", screen);
                // WMI is absent here, so a drive outside a RAID shows the no-partitions text.
                Assert.Contains("<td>4K Alignment</td><td>N/A (no partitions)</td>", screen);
                Assert.Contains("Show Identify Data", screen);
                // While the identify data is hidden, the table rows are absent and Row gives null.
                Assert.Null(Row(screen, "80", "Major version number"));
            }
        }

        [Fact]
        public void ShowOptionsDecodesTheIdentifyDataAndHideClosesIt()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                openDetails(app);
                app.Click("external.NavDriveDetailsShowOption()");
                // The same panel is written again, now with the Hide button and the decoded
                // identify table.
                string screen = app.WaitFor(Details, "Hide Identify Data");
                Assert.Equal("ATA-ACS3", Row(screen, "80", "Major version number"));
                Assert.Equal("6.0Gbps", Row(screen, "76", "SATA Revision"));
                Assert.Equal("6.0Gbps", Row(screen, "77", "SATA Negotiated Link Speed"));
                Assert.Equal("32", Row(screen, "75", "Queue Depth"));
                // The sector count equals the summary's Maximum LBA, given in decimal and in hex:
                // 0x37e436b0 is 937703088.
                Assert.Equal("937703088 (0x37e436b0)", Row(screen, "100-103", "# of 48-bit User Addressable Sectors"));
                Assert.Equal("Supported", Row(screen, "82", "Security Mode Feature Set"));
                Assert.Equal("Supported", Row(screen, "128", "Security Status"));
                Assert.Equal("False", Row(screen, "128", "Security Enabled"));
                Assert.Equal("False", Row(screen, "128", "Security Frozen"));
                Assert.Equal("2 minutes", Row(screen, "89", "Security Erase Time"));
                Assert.Equal("Supported", Row(screen, "59", "Sanitize Feature Set Supported"));
                Assert.Equal("True", Row(screen, "59", "CRYPTO SCRAMBLE EXT Command"));
                Assert.Equal("False", Row(screen, "59", "OVERWRITE EXT Command"));
                Assert.Equal("True", Row(screen, "59", "BLOCK ERASE EXT Command"));
                Assert.Equal("Supported", Row(screen, "169", "TRIM Command"));
                Assert.Equal("0003, 2.5\" Form Factor", Row(screen, "168", "Device Nominal Form Factor"));
                Assert.Equal("0x5", Row(screen, "108", "IEEE - Naming Authority"));
                // The summary's World Wide Name 50E5E17004123450 splits into its first hex digit
                // 5, the next six 0E5E17 (shown without the leading zero) and the last nine
                // 004123450.
                Assert.Equal("0xE5E17", Row(screen, "108-109", "Organization Unique Identifier"));
                Assert.Equal("0x004123450", Row(screen, "109-111", "36-bit Unique Identifier"));

                app.Click("external.NavDriveDetailsHideOption()");
                screen = app.WaitFor(Details, "Show Identify Data");
                // Hiding writes the panel again without the table.
                Assert.Null(Row(screen, "80", "Major version number"));
            }
        }

        [Fact]
        public void ToolsPanelShowsTheAdditionalFeaturesAndFeature4OnlyForASelfEncryptingDrive()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavTools()");
                // One line must carry the feature text, the link for button 3 and the id of button
                // 4. The two tooltips then arrive as separate lines.
                app.WaitFor("putinner(\"ToolsAdditionalFeatures\"", "Theft Recovery", "external.NavPartner3()", "id='AdditionalFeaturesButton4'");
                app.WaitFor("createTooltip(\"AdditionalFeaturesButton3\"");
                app.WaitFor("createTooltip(\"AdditionalFeaturesButton4\"");
                app.Click("external.NavPartner3()");
                // The program writes the address it would open as a screen line, so the click can
                // be checked.
                app.WaitFor("open URL: https://example.invalid/partner3");

                // The second drive is not self-encrypting: no button 4 and no tooltip for it.
                app.Click("external.NavSelectDrive(1)");
                app.WaitFor("putinner(\"StatusModel\",\"SelleTor SSD UL240G\")");
                app.Click("external.NavTools()");
                string screen = app.WaitFor("putinner(\"ToolsAdditionalFeatures\"", "Theft Recovery");
                Assert.DoesNotContain("AdditionalFeaturesButton4", screen);
                app.WaitFor("createTooltip(\"AdditionalFeaturesButton3\"");
                app.Click("external.NavTools()");
                // WaitFor has already read past button 3's tooltip, so the next line naming any
                // feature button must be the panel written by this second Tools click. That proves
                // no tooltip for button 4 came in between.
                Assert.StartsWith("putinner(\"ToolsAdditionalFeatures\"", app.WaitFor("AdditionalFeaturesButton"));
            }
        }

        [Fact]
        public void IdentifyRowsFollowTheDriveState()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                // These edits take effect through the rescan below. Waiting for the 3.0 Gb/s
                // interface status shows that the changed file has been read.
                app.SetDrive(0, "link_speed", "3.0");
                app.SetDrive(0, "secure_erase", "frozen_locked");
                app.SetDrive(0, "sanitize", "0");
                app.SetDrive(0, "wwn", "");
                app.SetDrive(0, "hw_raid", "1");
                app.Click("external.NavScanDevices()");
                app.WaitFor("putinner(\"StatusInterface\",\"3.0 Gb/s\")");
                string screen = openDetails(app);
                Assert.Contains("<td>4K Alignment</td><td>N/A (RAID)</td>", screen);
                Assert.Contains("<td>SATA Link Speed</td><td>3.0 Gb/s</td>", screen);

                app.Click("external.NavDriveDetailsShowOption()");
                screen = app.WaitFor(Details, "Hide Identify Data");
                Assert.Equal("3.0Gbps", Row(screen, "76", "SATA Revision"));
                Assert.Equal("3.0Gbps", Row(screen, "77", "SATA Negotiated Link Speed"));
                // With secure_erase set to frozen_locked, the enabled, locked and frozen bits read
                // True, while count expired stays False.
                Assert.Equal("True", Row(screen, "128", "Security Enabled"));
                Assert.Equal("True", Row(screen, "128", "Security Locked"));
                Assert.Equal("True", Row(screen, "128", "Security Frozen"));
                Assert.Equal("False", Row(screen, "128", "Security Count Expired"));
                Assert.Equal("Not Supported", Row(screen, "59", "Sanitize Feature Set Supported"));
                // With sanitize off, the sanitize method rows are left out instead of shown as
                // False.
                Assert.Null(Row(screen, "59", "CRYPTO SCRAMBLE EXT Command"));
                // An empty wwn reports no 64-bit WWN and drops the split name rows.
                Assert.Equal("Not Supported", Row(screen, "84", "64-bit WWN"));
                Assert.Null(Row(screen, "108-109", "Organization Unique Identifier"));
                // No multiword DMA mode is selected while Ultra-DMA 6 is active.
                Assert.Equal("6", Row(screen, "", "Ultra-DMA Mode Active"));
                Assert.Equal("None", Row(screen, "", "DMA Mode Active"));
                // Word 78 tells what is supported, word 79 what is enabled.
                Assert.Equal("Supported", Row(screen, "78", "Device Initiated Pwr Management (DIPM)"));
                Assert.Equal("Disabled", Row(screen, "79", "Device Initiated Pwr Management (DIPM)"));
            }
        }
    }
}
