/*
 * Drives a modal message box in the dashboard page by filling its named page elements through the
 * CJavascript instance and then revealing it. show and showLowRes write the title, message,
 * buttons and progress-bar markup into fixed element ids, call showLightBoxJS, and then mark the
 * box as visible. hidden marks it hidden again. A device rescan requested while the box is visible
 * is deferred through m_need_rescan and runs when hidden is called. init must run before any other
 * call.
 */
using System;

namespace ObtaRa
{
    public class CLightBox
    {
        public enum light_box_status { normal, succeeded, failed };

        /// <summary>
        /// name is the visible label and link fills the form action. When disabled is set, the
        /// anchor template is used instead, and link is ignored.
        /// </summary>
        public struct light_box_button
        {
            public string name;
            public string link;
            public bool disabled;
        }

        /// <summary>
        /// show_button1 and show_button2 decide whether each button slot is rendered at all, and
        /// status picks the message color for show.
        /// </summary>
        public struct light_box_info
        {
            public string title;
            public string message;
            public light_box_status status;
            public light_box_button button1;
            public light_box_button button2;
            public bool show_button1;
            public bool show_button2;
            public bool show_progessbar;
        }

        private Dashboard m_dashboard;
        private bool m_hidden;
        /// <summary>
        /// Set when a rescan is requested while the box is visible, and cleared when that rescan
        /// runs.
        /// </summary>
        private bool m_need_rescan;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            // The box starts hidden, so a rescan requested before the first show runs immediately.
            m_hidden = true;
            m_need_rescan = false;
        }

        public void hidden()
        {
            m_hidden = true;
            if (m_need_rescan)
            {
                // The flag is cleared before rescanning, so any number of requests made while the
                // box was visible lead to one rescan here.
                m_need_rescan = false;
                m_dashboard.rescanDevices();
            }   
        }

        public void rescanDevices()
        {
            // Example: two requests while the box is shown only set the flag, and calling hidden
            // then runs a single rescan. While the box is hidden, each request rescans at once.
            if (m_hidden)
                m_dashboard.rescanDevices();
            else
                m_need_rescan = true;
        }

        private const string suceeded_color = "#5bc667";
        private const string failed_color = "#c44787";

        /// <summary>
        /// setButton and showLowRes replace the &lt;BUTTON_LINK/&gt; and &lt;BUTTON_NAME/&gt;
        /// placeholders with the button's link and name, inserted verbatim.
        /// </summary>
        private const string m_button = "<form action='<BUTTON_LINK/>'><input type='submit' class='lightboxButton' value='<BUTTON_NAME/>'></form>";
        private const string m_button_disable = "<a class='lightboxButtonDisabled'><BUTTON_NAME/></a>";
        /// <summary>
        /// Inserted when show_progessbar is set, with the ProgressSoFar cell starting at 0% width.
        /// </summary>
        private const string m_progessbar = "<table width='508' height='24' border='0' cellpadding='0' cellspacing='0'><tr><td id='ProgressSoFar' class='progressSoFar' width='0%'></td><td class='progressPercent'>&nbsp;</td></tr></table>";


        public void show(light_box_info info)
        {
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxTitle", info.title);
            setButton(info);
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxMessage", info.message);
            //modify the font color
            if (info.status == light_box_status.succeeded)
            {
                // Only succeeded and failed change the message color. For normal, the color left
                // by an earlier call stays in place.
                m_dashboard.getJavascriptInstance().changeTextColorJS("LightboxMessage", suceeded_color);
            }
            else if (info.status == light_box_status.failed)
            {
                m_dashboard.getJavascriptInstance().changeTextColorJS("LightboxMessage", failed_color);
            }
            // The low-res slots are emptied so that content left by showLowRes does not appear
            // alongside this layout.
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButtonLowRes", "");
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxMessageLowRes", "");

            //modify progessbar
            if (info.show_progessbar)
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxProgressBar", m_progessbar);
            }
            else
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxProgressBar", "");
            }

            m_dashboard.getJavascriptInstance().showLightBoxJS();

            // m_hidden becomes false only after showLightBoxJS has returned on the form's thread.
            m_hidden = false;
        }

        /// <summary>
        /// Each slot gets the enabled form template with link and name, the disabled anchor with
        /// the name only, or an empty string when the button is not shown. This way markup left
        /// from a previous box is always overwritten.
        /// </summary>
        public void setButton(light_box_info info)
        {
            string data;
            if (info.show_button1)
            {
                if (info.button1.disabled)
                {
                    data = m_button_disable;
                    data = data.Replace("<BUTTON_NAME/>", info.button1.name);
                }
                else
                {
                    data = m_button;
                    data = data.Replace("<BUTTON_LINK/>", info.button1.link);
                    data = data.Replace("<BUTTON_NAME/>", info.button1.name);
                }

                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButton1", data);
            }
            else
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButton1", "");
            }

            if (info.show_button2)
            {
                if (info.button2.disabled)
                {
                    data = m_button_disable;
                    data = data.Replace("<BUTTON_NAME/>", info.button2.name);
                }
                else
                {
                    data = m_button;
                    data = data.Replace("<BUTTON_LINK/>", info.button2.link);
                    data = data.Replace("<BUTTON_NAME/>", info.button2.name);
                }

                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButton2", data);
            }
            else
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButton2", "");
            }
        }

        /// <summary>
        /// Uses the low-res slots instead. It empties both normal button slots and the normal
        /// message, always renders button1 as an enabled form regardless of show_button1 and
        /// disabled, and never renders button2. It does not change the message color.
        /// </summary>
        public void showLowRes(light_box_info info)
        {
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxTitle", info.title);
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButton1", "");
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButton2", "");
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxMessage", "");
            string data = m_button;
            data = data.Replace("<BUTTON_LINK/>", info.button1.link);
            data = data.Replace("<BUTTON_NAME/>", info.button1.name);
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxButtonLowRes", data);
            m_dashboard.getJavascriptInstance().PutInnerJS("LightboxMessageLowRes", info.message);

            //modify progessbar
            if (info.show_progessbar)
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxProgressBar", m_progessbar);
            }
            else
            {
                m_dashboard.getJavascriptInstance().PutInnerJS("LightboxProgressBar", "");
            }

            m_dashboard.getJavascriptInstance().showLightBoxJS();
            m_hidden = false;
        }
    }

}
