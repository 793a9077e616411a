/*
 * Tests the TRIM features of the performance panel and the -TRIM command against simulated tools:
 * defrag.log records the volumes and options passed, fsutil.state and fsutil.refuse stand behind
 * the Windows TRIM box, task files sit under tasks, and results land in registry values.xml files.
 * Most tests open the performance panel and click handlers. The command test instead starts the
 * app with options, waits for it to exit and reads what it left.
 */
using System.IO;
using Xunit;

namespace ObtaRa.Tests
{
    public class TrimTests
    {
        /// <summary>
        /// Named after the first drive's serial; the file exists only while a schedule is
        /// registered.
        /// </summary>
        private const string Task = "tasks/SelleTor_SSD_TRIM_161700412345.txt";
        /// <summary>
        /// The click handler carries the opposite state, 0 when checked and 1 when unchecked, so
        /// the markup shows which state the UI believes in.
        /// </summary>
        private const string Checked = "putinner(\"TrimWindowsCheckbox\",\"<input type='checkbox' onClick='javascript:external.NavEnableTrim(0);' checked >\")";
        private const string Unchecked = "putinner(\"TrimWindowsCheckbox\",\"<input type='checkbox' onClick='javascript:external.NavEnableTrim(1);' >\")";

        /// <summary>
        /// The bar at 100, waited for before the next run so the failure run starts after a
        /// finished bar.
        /// </summary>
        private const string Done = "updateProgressBar(\"ProgressSoFar\",100,0)";

        private static string registry(AppRun app)
        {
            // Read as raw text, because the tests match substrings that include the newline
            // between the name and type attributes.
            return File.ReadAllText(app.PathOf("registry/LocalMachine/software/selletor/ssd dashboard/values.xml"));
        }

        /// <summary>
        /// Run now passes C: and D: with -O -H to defrag and replaces None in the last-run text;
        /// after the first drive's file is moved away, a second run shows Failed while the bar
        /// still ends at 100.
        /// </summary>
        [Fact]
        public void TheTrimPanelFollowsWindowsTrimAndRunsTrimNowOnTheVolumes()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavPerformance()");
                app.WaitFor("putinner(\"PerformanceSubPanel\"", "TrimFrequency", "NavRunTrimNow");
                app.WaitFor("putinner(\"TrimNowLastRun\",\"Last run: None\")");
                app.WaitFor(Checked);

                app.Click("external.NavRunTrimNow()");
                app.WaitFor("putinner(\"LightboxTitle\",\"In Progress\")");
                app.WaitFor("putinner(\"LightboxMessage\",\"TRIM has completed.\")");
                Assert.DoesNotContain("None", app.WaitFor("putinner(\"TrimNowLastRun\",\"Last run: "));
                Assert.Contains(" C: D: -O -H", File.ReadAllText(app.PathOf("defrag.log")));

                // With the drive gone the error box shows and the bar ends at 100, as above.
                app.WaitFor(15, Done);
                // Drive files live in drives/, so moving ssd0.txt away removes the first drive
                // before the second run.
                File.Move(app.PathOf("drives/ssd0.txt"), app.PathOf("ssd0.away"));
                // One click closes the previous lightbox and then starts TRIM again.
                app.Click("external.NavLightBoxHidden(); external.NavRunTrimNow()");
                app.WaitFor("putinner(\"LightboxTitle\",\"Failed\")");
                app.WaitFor(15, Done);
                Assert.False(app.Shows("updateProgressBar", 2));
            }
        }

        /// <summary>
        /// -TRIM finds the drive by model and serial, runs defrag and stores a success result and
        /// an ATLR value for that serial, all without drawing a panel; an unknown serial changes
        /// nothing.
        /// </summary>
        [Fact]
        public void TheTaskCommandTrimsTheDriveOfItsSerialAndEndsByItself()
        {
            using (AppRun app = new AppRun())
            {
                app.Start("-TRIM", "-MODEL", "\"SELLETOR SSD XP480G\"", "-SERIAL", "161700412345");
                Assert.True(app.WaitForExit(60));
                Assert.False(app.Shows("putinner", 1));
                string log = File.ReadAllText(app.PathOf("defrag.log"));
                Assert.Contains(" C: D: -O -H", log);
                Assert.Contains("REG_KEY_SCHEDULE_TRIM_RESULT_161700412345\"\ntype=\"string\">success<", registry(app));
                Assert.Contains("ATLR_161700412345", registry(app));

                // No drive has serial 999, so defrag.log must stay exactly as it was after the
                // first run.
                app.Start("-TRIM", "-MODEL", "\"SELLETOR SSD XP480G\"", "-SERIAL", "999");
                Assert.True(app.WaitForExit(60));
                Assert.Equal(log, File.ReadAllText(app.PathOf("defrag.log")));

                // A hyphen inside a value keeps it a value.
                app.SetDrive(0, "serial", "1617-00412345");
                app.Start("-TRIM", "-MODEL", "\"SELLETOR SSD XP480G\"", "-SERIAL", "1617-00412345");
                Assert.True(app.WaitForExit(60));
                Assert.Contains("REG_KEY_SCHEDULE_TRIM_RESULT_1617-00412345\"", registry(app));
                // Set back so the following normal start sees the original serial.
                app.SetDrive(0, "serial", "161700412345");

                // A normal start reads the stored result, so the automatic last-run text no longer
                // says None.
                app.Start();
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavPerformance()");
                Assert.DoesNotContain("None", app.WaitFor("putinner(\"TrimAutoLastRun\",\"Last run: "));
            }
        }

        /// <summary>
        /// For daily, weekly and monthly, choosing and applying writes a task file with that
        /// trigger and the command line, and the panel marks only that option; choosing none clears
        /// the mark and deletes the file.
        /// </summary>
        [Fact]
        public void EachFrequencyRegistersItsTaskAndIsShownChosenNoneDeletesIt()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavPerformance()");
                app.WaitFor("<option value='none' selected>");
                foreach (string frequency in new[] { "daily", "weekly", "monthly" })
                {
                    app.Click("external.NavTrimFrequency(\"" + frequency + "\")");
                    app.Click("external.NavTrim()");
                    string panel = app.WaitFor("putinner(\"PerformanceSubPanel\"", "TrimFrequency");
                    Assert.Contains("<option value='" + frequency + "' selected>", panel);
                    // Splitting on "selected>" gives 2 parts when exactly one option is selected;
                    // two selections would give 3.
                    Assert.Equal(2, panel.Split(new[] { "selected>" }, System.StringSplitOptions.None).Length);
                    string task = File.ReadAllText(app.PathOf(Task));
                    Assert.Contains("trigger: " + frequency + "\n", task);
                    // In the task file the model appears without quotes.
                    Assert.Contains("ObtaRa.exe -TRIM -MODEL SELLETOR SSD XP480G -SERIAL 161700412345\n", task);
                }

                // The scheduler view lists the task as Ready with the last frequency chosen,
                // monthly.
                app.Click("external.NavTaskScheduler()");
                app.WaitFor("SelleTor_SSD_TRIM_161700412345 | Ready | monthly");

                // No NavTrim click follows none; the panel redraw alone is awaited.
                app.Click("external.NavTrimFrequency(\"none\")");
                Assert.DoesNotContain("selected>", app.WaitFor("putinner(\"PerformanceSubPanel\"", "TrimFrequency"));
                Assert.False(File.Exists(app.PathOf(Task)));
            }
        }

        /// <summary>
        /// The second drive has no volumes, so its panel shows a notice and no schedule; with
        /// Windows version 6.1 stored, the first drive's panel keeps the Windows TRIM box but drops
        /// the frequency choice.
        /// </summary>
        [Fact]
        public void ThePanelFollowsTheWindowsVersionAndTheVolumes()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavSelectDrive(1)");
                app.WaitFor("putinner(\"StatusModel\",\"SelleTor SSD UL240G\")");
                app.Click("external.NavPerformance()");
                string panel = app.WaitFor("putinner(\"PerformanceSubPanel\"");
                Assert.Contains("TRIM needs at least one volume on the drive.", panel);
                Assert.DoesNotContain("TrimFrequency", panel);
                app.Stop();

                // Written while the app is stopped, so the next start reads the new product name
                // and version.
                File.WriteAllText(app.PathOf("registry/LocalMachine/software/microsoft/windows nt/currentversion/values.xml"),
                    "<values>\n<value name=\"ProductName\"\ntype=\"string\">Windows 7 Professional</value>\n"
                    + "<value name=\"CurrentVersion\"\ntype=\"string\">6.1</value>\n</values>\n");
                app.Start();
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavPerformance()");
                panel = app.WaitFor("putinner(\"PerformanceSubPanel\"");
                Assert.Contains("id='TrimWindowsCheckbox'", panel);
                Assert.DoesNotContain("TrimFrequency", panel);
                Assert.DoesNotContain("TRIM needs at least one volume", panel);
                app.WaitFor(Checked);
            }
        }

        /// <summary>
        /// Unchecking stores 1 in fsutil.state with no failure box; with fsutil.refuse present,
        /// checking again shows the box checked, then the Failed lightbox.
        /// </summary>
        [Fact]
        public void AUsersChangeIsCheckedAndARefusedOneShowsTheFailedBox()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"StatusModel\"");
                app.Click("external.NavPerformance()");
                app.WaitFor(Checked);

                app.Click("external.NavEnableTrim(0)");
                app.WaitFor(Unchecked);
                Assert.False(app.Shows("putinner(\"LightboxTitle\",\"Failed\")", 6));
                Assert.Equal("1", File.ReadAllText(app.PathOf("fsutil.state")).Trim());

                // An empty fsutil.refuse file is enough for the simulated tool to refuse the
                // change.
                File.WriteAllText(app.PathOf("fsutil.refuse"), "");
                app.Click("external.NavEnableTrim(1)");
                app.WaitFor(Checked);
                app.WaitFor("putinner(\"LightboxTitle\",\"Failed\")");
                app.WaitFor("putinner(\"LightboxMessage\",\"Enable TRIM in Windows Failed\")");
                // The refused change leaves the stored state at 1.
                Assert.Equal("1", File.ReadAllText(app.PathOf("fsutil.state")).Trim());
            }
        }
    }
}
