/*
 * Starts the app once and follows its first screen: the menu, the status of the first drive with
 * model, interface and temperature, then the tools panel, a switch to the second drive, an unknown
 * handler and a return to the status panel.
 */
using Xunit;

namespace ObtaRa.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartsOnTheStatusPanelOfTheFirstDriveAndNavigates()
        {
            using (AppRun app = new AppRun().Start())
            {
                app.WaitFor("putinner(\"ToolsMenu\"");
                app.WaitFor("putinner(\"StatusModel\",\"SelleTor SSD XP480G\")");
                app.WaitFor("putinner(\"StatusInterface\",\"6.0 Gb/s\")");
                // Only the prefix is matched, so any temperature text starting with 34 passes.
                app.WaitFor("putinner(\"StatusTemperature\",\"34");

                app.Click("external.NavTools()");
                app.WaitFor("toggleBox(\"ToolsPanel\",1)");
                app.WaitFor("putinner(\"ToolsSubPanel\"", "X4120RL");

                app.Click("external.NavSelectDrive(1)");
                app.WaitFor("putinner(\"StatusModel\",\"SelleTor SSD UL240G\")");
                app.WaitFor("putinner(\"StatusTemperature\",\"Not supported\")");

                // An unknown handler still appears in the output, and the status click after it
                // shows that the app keeps answering.
                app.Click("external.NoSuchHandler()");
                app.WaitFor("NoSuchHandler");
                app.Click("external.NavStatus()");
                app.WaitFor("moveSelectedButton(0)");
            }
        }
    }
}
