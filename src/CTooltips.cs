/*
 * Builds and positions the dashboard's hover tooltips by forwarding every call to the dashboard's
 * JavaScript bridge. init must run first, because every other method dereferences the stored
 * Dashboard. The create methods register a tooltip's title, text, style and anchors for a page
 * element whose id ends in "Tip". show, hide, showDisable and hideDisable only move those
 * elements, either to the coordinates in the tables or to the parked -100, -100 position. show
 * records which list it placed, so hide later parks the same set.
 */
using Ionic.Zip;

namespace ObtaRa
{
    public class CTooltips
    {
        public enum tooltip_list
        {
            status_panel,
            ffu_windows,
            ffu_manual,
            ffu_all_options,
            disabled,
        };

        private Dashboard m_dashboard;
        /// <summary>
        /// Each row holds an element id stem, to which "Tip" is appended, followed by the two
        /// position values passed to setTooltipPositionJS when the status panel tooltips are shown.
        /// </summary>
        static string[,] mStatusPanelTips = new string[,]{
	    {"capacity", "268", "510"},
	    {"interface", "522", "1055"},
	    {"longevity", "522", "510"},
	    {"partitions", "268", "1055"},
	    {"temperature", "522", "775"}
	};

        /// <summary>
        /// Rows are picked by a one-based selector in showDisable and hideDisable, so selector 1 is
        /// the first row and 4 the last.
        /// </summary>
        static string[,] mDisabledTips = new string[,]{
	    {"trimNa", "380", "20"},
	    {"secureEraseNa", "346", "20"},
	    {"sanitizeNa", "374", "20"},
	    {"cryptoEraseNa", "402", "20"}
	};

        /// <summary>
        /// Styling for the blue tooltips made by createTooltip and createTooltip3; m_style2 is the
        /// smaller, tighter variant used only by createTooltip2.
        /// </summary>
        private const string m_style = "<style>.qtip{"
            + "text-align:left;"
            + "padding:8px;"
            + "color:#000; "
            + "font-size: 14px;"
            + "font-family: Segoe UI;"
            + "line-height: 1.2;"
            + "}</style>";

        private const string m_style2 = "<style>.qtip{"
            + "text-align:left;"
            + "padding:4px;"
            + "color:#000; "
            + "font-size: 13px;"
            + "font-family: Segoe UI;"
            + "line-height: 1.5;"
            + "}</style>";

        private const string m_clasess = "qtip-default qtip qtip-blue qtip-shadow";

        private const string m_clasess2 = "qtip-default qtip qtip-light qtip-shadow";

        /// <summary>
        /// Anchor pairs handed to createTooltipJS: createTooltip and createTooltip2 use the bottom
        /// pair, and createTooltip3 uses the top pair.
        /// </summary>
        private const string m_my1 = "bottom center";
        private const string m_at1 = "bottom centre";
        private const string m_my2 = "top center";
        private const string m_at2 = "top centre";

        /// <summary>
        /// Read by hide to know which set to park; its default value is status_panel, so hide parks
        /// the status panel set even if show was never called.
        /// </summary>
        private tooltip_list m_current_list;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Registers the fixed-text tooltips; the longevity and temperature tooltips are registered
        /// by their own methods because their text depends on whether the reading is supported.
        /// </summary>
        public void setAttributes()
        {
            createTooltip("capacityTip", m_dashboard.getText("title_capacity"), m_dashboard.getText("tooltip_capacity"), 20, -24);
            createTooltip("interfaceTip", m_dashboard.getText("title_interface"), m_dashboard.getText("tooltip_interface"), 20, -24);
            createTooltip("partitionsTip", m_dashboard.getText("title_partitions"), m_dashboard.getText("tooltip_partitions"), 20, -24);

            createTooltip("trimNaTip", "", m_dashboard.getText("tooltip_trim_na_SED_security_activated"), 20, -24);

            createTooltipForSanitize();
        }
        public void createTooltipForSanitize()
        {
            // The sanitize message differs depending on whether the selected drive reports an
            // activated security state.
            if (m_dashboard.getSanMiddleInstance().IsActivatedSecurityDrive()) //for Security Drive
            {
                createTooltip("sanitizeNaTip", "", m_dashboard.getText("sanitize_na_SED_security_activated"), 20, -24);
            }
            else
            {
                createTooltip("sanitizeNaTip", "", m_dashboard.getText("sanitize_na_system"), 20, -24);
            }
        }

        public void createTooltipForLongevity(bool adddDesc)
        {
            string temp = m_dashboard.getText("tooltip_life_remaining");
            // With adddDesc true, the not-supported explanation is appended after two line breaks.
            if (adddDesc)
            {
                temp += "<br><br>" + m_dashboard.getText("not_supported_desc");
            }
            createTooltip("longevityTip", m_dashboard.getText("title_life_remaining"), temp, 20, -24);
        }

        public void createTooltipForTemperature(bool adddDesc)
        {
            string temp = m_dashboard.getText("tooltip_temperature");
            // Same layout as the longevity tooltip: the base text, plus the not-supported note
            // when requested.
            if (adddDesc)
            {
                temp += "<br><br>" + m_dashboard.getText("not_supported_desc");
            }
            createTooltip("temperatureTip", m_dashboard.getText("title_temperature"), temp, 20, -24);
        }

        public void showDisable(int select)
        {
            // Converts the one-based selector to a row index; for example, select 2 picks
            // secureEraseNa, while 0 or 5 fall outside the table and do nothing.
            int i = select - 1;
            if (i >= 0 && i < mDisabledTips.GetLength(0))
            {
                m_dashboard.getJavascriptInstance().setTooltipPositionJS(mDisabledTips[i, 0] + "Tip", mDisabledTips[i, 1], mDisabledTips[i, 2]);
            }
        }

        public void hideDisable(int select)
        {
            int i = select - 1;
            if (i >= 0 && i < mDisabledTips.GetLength(0))
            {
                // Parks the tooltip at -100, -100, the same position hide uses.
                m_dashboard.getJavascriptInstance().setTooltipPositionJS(mDisabledTips[i, 0] + "Tip", "-100", "-100");
            }
        }

        public void show(tooltip_list item)
        {
            // Only status_panel has a table; any other value keeps the status panel table as the
            // default.
            string[,] currentList = mStatusPanelTips;
            switch (item)
            {
                case tooltip_list.status_panel: currentList = mStatusPanelTips; break;
            }

            string divId;
            for (int i = 0, len = currentList.GetLength(0); i < len; i++)
            {
                divId = currentList[i, 0] + "Tip";
                m_dashboard.getJavascriptInstance().setTooltipPositionJS(divId, currentList[i, 1], currentList[i, 2]);
            }
            // Stored after positioning so that hide parks the same set.
            m_current_list = item;

        }
        public void hide()
        {
            string[,] currentList = mStatusPanelTips;
            switch (m_current_list)
            {
                case tooltip_list.status_panel: currentList = mStatusPanelTips; break;
            }

            string divId;
            for (int i = 0; i < currentList.GetLength(0); i++)
            {
                divId = currentList[i, 0] + "Tip";
                m_dashboard.getJavascriptInstance().setTooltipPositionJS(divId, "-100", "-100");
            }
        }

        /// <summary>
        /// Uses the blue style and bottom anchors with the caller's offsets; every caller shown
        /// passes 20, -24.
        /// </summary>
        public void createTooltip(string divId, string title, string message, int iX, int iY)
        {
            m_dashboard.getJavascriptInstance().createTooltipJS(divId, title, message, iX, iY, m_clasess, m_style, m_my1, m_at1);
        }
        public void createTooltip2(string divId, string title, string message, int iX, int iY)
        {
            m_dashboard.getJavascriptInstance().createTooltipJS(divId, title, message, iX, iY, m_clasess2, m_style2, m_my1, m_at1);
        }

        public void createTooltip3(string divId, string title, string message, int iX, int iY)
        {
            m_dashboard.getJavascriptInstance().createTooltipJS(divId, title, message, iX, iY, m_clasess, m_style, m_my2, m_at2);
        }

        /// <summary>
        /// Both message-tip methods pass straight through to the JavaScript bridge without any
        /// positioning.
        /// </summary>
        public void showMessageTip(string divId, string message)
        {
            m_dashboard.getJavascriptInstance().showMessageTipJS(divId, message);
        }
        public void hideMessageTip(string divId)
        {
            m_dashboard.getJavascriptInstance().hideMessageTipJS(divId);
        }
    } // end CTooltip Class

} // end Namespace
