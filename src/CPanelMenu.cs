/*
 * Builds the HTML for four side menus from static tables of item names and parallel tables of
 * enable flags, and sends it to the dashboard's page. setSubPanelEnable resets every flag to true,
 * then clears some based on the device count and the selected device. buildPanelMenu calls
 * buildMenu, which positions titles and buttons absolutely and links enabled items to
 * window.external Nav methods. The enable tables are static, so every instance shares them; Init
 * must run before the others.
 */
using System;

namespace ObtaRa
{
    class CPanelMenu
    {
        private Dashboard m_dashboard = null;

        /// <summary>
        /// The selected and disabled templates carry no link, so neither can be clicked; they
        /// differ only in the style substituted for BUTTON_STYLE.
        /// </summary>
        private const string strPanelTitle = "<div style=\"<TITLE_STYLE/>\"><PANEL_TITLE/></div>";
        private const string strPanelButton = "<div style=\"<BUTTON_STYLE/>\"><a href=\"<PANEL_BUTTON_LINK/>\"  class=\"panelButton\"><PANEL_BUTTON/></a></div>";
        private const string strPanelButtonSelected = "<div style=\"<BUTTON_STYLE/>\"><PANEL_BUTTON/></div>";
        private const string strPanelButtonDisabled = "<div style=\"<BUTTON_STYLE/>\"><PANEL_BUTTON/></div>";

        /// <summary>
        /// TITLE_TOP and BUTTON_TOP take the running pixel offset buildMenu keeps while laying out
        /// items.
        /// </summary>
        private const string strPanelTitleStyle = "z-index:3;position: absolute; top: <TITLE_TOP/>px;left: 20px;font-family: Segoe UI;font-size: 15px;color: #595959;";
        private const string strPanelButtonStyle = "z-index:3;position: absolute; top: <BUTTON_TOP/>px;left: 0px;width: 300px;height: 20px;";
        private const string strPanelButtonSelectedStyle = "z-index:3;position: absolute; top: <BUTTON_TOP/>px;left: 0px;display: inline-block;margin:0px;width:278px;height: 28px; color: #0070bb;vertical-align: middle; background-color:#e9e9ea; text-align: left;font-size: 18px;font-family: Segoe UI;outline: none;text-decoration:none; text-indent:35px;";
        private const string strPanelButtonDisabledStyle = "z-index:3;position: absolute; top: <BUTTON_TOP/>px;left: 35px;width: 300px;height: 20px;color: #c3c3c3;font-size: 18px;font-family: Segoe UI;";

        /// <summary>
        /// Rows are titled groups and columns are buttons. An empty string means no button there
        /// and is not counted as an item. Each name becomes a script call, so firmwareUpdate links
        /// to window.external.NavfirmwareUpdate().
        /// </summary>
        private static string[,] mTools = new string[,]{   { "firmwareUpdate", "secureErase", "sanitize", "cryptoerase" },   { "smart", "", "", "" },   { "driveDetails", "systemDetails", "", "" } };
        /// <summary>
        /// Same shape as mTools, indexed [row, col]; setSubPanelEnable rewrites these flags before
        /// each use.
        /// </summary>
        public static bool[,] mToolsEnable = new bool[,]{   { true, true, true, true },   { true, false, false, false },   { true, true, false, false } };

        /// <summary>
        /// Help has three groups of up to two items; only the first group has a second item.
        /// </summary>
        private static string[,] mHelp = new string[,]{  {"onlineSupport", "disableEdrive"},  {"generateReport", ""},  {"aboutDashboard", ""} };
        public static bool[,] mHelpEnable = new bool[,]{  {true, true},  {true, false}, {true, false}  };

        private static string[,] mSettings = new string[,]{ {"applicationUpdate", "options", "emailAlerts"} };
        public static bool[,] mSettingsEnable = new bool[,]{ {true, true, true} };

        /// <summary>
        /// Two groups of one item each; trim sits at [1, 0], the entry setSubPanelEnable clears.
        /// </summary>
        private static string[,] mPerformance = new string[,]{ {"perfMon"}, { "trim" } };
        public static bool[,] mPerformanceEnable = new bool[,] { { true }, { true } };

        public enum mPanelMenu { Performance, Tools, Help, Settings };

        public void Init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Resets every enable flag to true first, so restrictions from a previously selected
        /// device do not carry over.
        /// </summary>
        public void setSubPanelEnable()
        {
            mHelpEnable[0, 0] = true;
            mHelpEnable[1, 0] = true;
            mHelpEnable[2, 0] = true;
            mHelpEnable[0, 1] = true;
            mHelpEnable[1, 1] = true;
            mHelpEnable[2, 1] = true;

            mToolsEnable[0, 0] = true;
            mToolsEnable[1, 0] = true;
            mToolsEnable[2, 0] = true;
            mToolsEnable[0, 1] = true;
            mToolsEnable[1, 1] = true;
            mToolsEnable[2, 1] = true;
            mToolsEnable[0, 2] = true;
            mToolsEnable[1, 2] = true;
            mToolsEnable[2, 2] = true;
            mToolsEnable[0, 3] = true;
            mToolsEnable[1, 3] = true;
            mToolsEnable[2, 3] = true;

            mPerformanceEnable[0, 0] = true;
            mPerformanceEnable[1, 0] = true;
            mSettingsEnable[0, 0]    = true;
            mSettingsEnable[0, 1]    = true;
            mSettingsEnable[0, 2]    = true;

            // With supported devices present, flags are cleared per the selected device. An
            // exception, such as a bad index into m_device_list, shows error 99, and flags cleared
            // before the throw stay cleared.
            if (m_dashboard.getTotalSupportedDevices() > 0)
            {
                try
                {
                    if (m_dashboard.getSanMiddleInstance().IsActivatedSecurityDrive())
                    {
                        // An activated security drive disables trim.
                        mPerformanceEnable[1, 0] = false;
                    }

                    // A hardware RAID drive gets the smart entry disabled.
                    if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid)
                    {
                        mToolsEnable[1, 0] = false;
                    }

                    // A duplicate device disables trim and all four items in the first Tools
                    // group.
                    if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isDuplicate)
                    {
                        mPerformanceEnable[1, 0] = false;
                        mToolsEnable[0, 0] = false;
                        mToolsEnable[0, 1] = false;
                        mToolsEnable[0, 2] = false;
                        mToolsEnable[0, 3] = false;
                    }
                }
                catch (Exception)
                {
                    m_dashboard.getErrorsInstance().show(99);
                }
            }
            else
            {
                // With no supported devices, the first column of Tools is disabled:
                // firmwareUpdate, smart and driveDetails.
                mToolsEnable[0, 0] = false;
                mToolsEnable[1, 0] = false;
                mToolsEnable[2, 0] = false;
            }

            return;
        }

        /// <summary>
        /// Scans the first Tools row from iSelected forward and returns the first enabled column,
        /// or 4 when none is enabled. With a duplicate device all four are off, so iSelected 0
        /// returns 4. An iSelected of 4 or more returns unchanged, and a negative one throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int checkPanelEnable(mPanelMenu menu, int iSelected)
        {
            int iCount;

            //set default in subMenu
            for (iCount = iSelected; iCount < mToolsEnable.GetLength(1); iCount++)
            {
                if (mToolsEnable[0, iCount] == true)
                {
                    break;
                }
            }

            return iCount;
        }

        /// <summary>
        /// Performance hides tooltip 3 and shows tooltip 1 only while trim is disabled. Tools hides
        /// 1 and shows 3 only while sanitize, Tools [0, 2], is disabled. Help and Settings leave
        /// both tooltips unchanged.
        /// </summary>
        void handleDisableTooltips(mPanelMenu menu)
        {
            if (menu == mPanelMenu.Performance)
            {
                m_dashboard.getTooltipsInstance().hideDisable(3);

                if (mPerformanceEnable[1, 0] == false)
                {
                    m_dashboard.getTooltipsInstance().showDisable(1);
                }
                else
                {
                    m_dashboard.getTooltipsInstance().hideDisable(1);
                }
            }
            else if (menu == mPanelMenu.Tools)
            {
                m_dashboard.getTooltipsInstance().hideDisable(1);

                if (mToolsEnable[0, 2] == false)
                {
                    m_dashboard.getTooltipsInstance().showDisable(3);
                }
                else
                {
                    m_dashboard.getTooltipsInstance().hideDisable(3);
                }
            }

            return;
        }

        public void hideDisableTooltips()
        {
            m_dashboard.getTooltipsInstance().hideDisable(1);
            m_dashboard.getTooltipsInstance().hideDisable(3);
        }

        /// <summary>
        /// iSelected is a flat index counting only non-empty cells in row-major order. For Tools,
        /// firmwareUpdate is 0, cryptoerase 3, smart 4 and systemDetails 6. Titles for Tools sit at
        /// tops 0, 147 and 210 and buttons at 28, 56, 84, 112, 175, 238 and 266, since each button
        /// adds 28 before placement and each group adds 35 after.
        /// </summary>
        private string buildMenu(int iSelected, mPanelMenu menu)
        {
            string strMenu = "";
            string strRetVal;

            string strRetValTitle;
            string strRetValButton;

            string strItemHtml;
            string strItemStyle;

            string strTitle = "";
            string strButton = "";

            int row_max, col_max;
            int top = 0;
            int col;
            int item;

            // Starts from the Help tables, so a menu value outside the four cases renders the Help
            // menu.
            string[,] pszMenu = mHelp;
            bool[,] pszMenuEnable = mHelpEnable;

            switch (menu)
            {
                case mPanelMenu.Help: strTitle = "help_title_"; strButton = "help_button_"; pszMenu = mHelp; pszMenuEnable = mHelpEnable; break;
                case mPanelMenu.Performance: strTitle = "performance_title_"; strButton = "performance_button_"; pszMenu = mPerformance; pszMenuEnable = mPerformanceEnable; break;
                case mPanelMenu.Settings: strTitle = "settings_title_"; strButton = "settings_button_"; pszMenu = mSettings; pszMenuEnable = mSettingsEnable; break;
                case mPanelMenu.Tools: strTitle = "tools_title_"; strButton = "tools_button_"; pszMenu = mTools; pszMenuEnable = mToolsEnable; break;
            }

            row_max = pszMenu.GetLength(0);
            col_max = pszMenu.GetLength(1);
            item = 0;
            for (int row = 0; row < row_max; row++)
            {
                // Text keys are 1-based, such as tools_title_1 for the first group.
                strRetValTitle = strTitle + (row + 1).ToString();
                strItemHtml = strPanelTitle;
                strItemStyle = strPanelTitleStyle;

                strRetVal = m_dashboard.getText(strRetValTitle);
                strRetVal = strItemHtml.Replace("<PANEL_TITLE/>", strRetVal);

                strItemStyle = strItemStyle.Replace("<TITLE_TOP/>", top.ToString());
                strRetVal = strRetVal.Replace("<TITLE_STYLE/>", strItemStyle);

                strMenu += strRetVal;

                for (col=0; col < col_max; col++)
                {
                    // The button key appends the row and column digits, so the second Tools item
                    // in the first group looks up tools_button_12.
                    strRetValButton = strButton + (row + 1).ToString() + (col + 1).ToString();

                    if (pszMenu[row, col].Length > 0)
                    {
                        strRetVal = m_dashboard.getText(strRetValButton);
                        
                        // The selected check comes first, so an item passed as iSelected renders
                        // in the selected style even when its enable flag is false.
                        if (iSelected == item)
                        {
                            strItemHtml = strPanelButtonSelected;
                            strItemStyle = strPanelButtonSelectedStyle;
                        }
                        else if (pszMenuEnable[row, col] == true)
                        {
                            strItemHtml = strPanelButton;
                            strItemHtml = strItemHtml.Replace("<PANEL_BUTTON_LINK/>", "javascript:window.external.Nav" + pszMenu[row, col] + "()");
                            strItemStyle = strPanelButtonStyle;
                        }
                        else
                        {
                            strItemHtml = strPanelButtonDisabled;
                            strItemStyle = strPanelButtonDisabledStyle;
                        }

                        top += 28;
                        strItemStyle = strItemStyle.Replace("<BUTTON_TOP/>", top.ToString());
                        strItemHtml = strItemHtml.Replace("<BUTTON_STYLE/>", strItemStyle);
                        strItemHtml = strItemHtml.Replace("<PANEL_BUTTON/>", strRetVal);

                        strMenu += strItemHtml;
                        item++;
                    }
                }

                top += 35;
            }

            // Tooltips are refreshed on every build, from the same enable flags just used.
            handleDisableTooltips(menu);

            return strMenu;
        }

        /// <summary>
        /// Each menu goes to its own target element; a value outside the four cases builds nothing
        /// and changes nothing.
        /// </summary>
        public void buildPanelMenu(mPanelMenu panel_menu, int iSelected)
        {
            string panelHTML = "";

            switch (panel_menu)
            {
                case mPanelMenu.Help:
                    panelHTML = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("HelpMenu", panelHTML);
                    break;

                case mPanelMenu.Performance:
                    panelHTML = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("PerformanceMenu", panelHTML);
                    break;

                case mPanelMenu.Settings:
                    panelHTML = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("SettingsMenu", panelHTML);
                    break;

                case mPanelMenu.Tools:
                    panelHTML = buildMenu(iSelected, panel_menu);
                    m_dashboard.getJavascriptInstance().PutInnerJS("ToolsMenu", panelHTML);
                    break;
            }
        }
    }
}
