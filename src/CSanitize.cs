/*
 * Shows the sanitize page in the tools panel and offers two ways to sanitize the selected drive:
 * directly in Windows, or by preparing a bootable USB stick. showMain picks an HTML template from
 * the drive's state and fills in its placeholder tags. sanitizeNow and usbDrives show a disclaimer
 * whose Proceed link calls external.NavSanitizeProceed or NavSanitizeProceedUsbDrive; proceed and
 * proceedUsbDrive start the work. A worker thread then runs the operation while a second thread
 * sweeps the progress bar, and a shared bool tells the viewer when to stop looping. init must run
 * before any other method because it sets the dashboard and the light-box record.
 */
using System;
using System.Threading;

namespace ObtaRa
{
    /// <summary>
    /// Builds the sanitize page and runs the sanitize either in Windows or by preparing a bootable
    /// USB stick, with disclaimers and a looping progress bar.
    /// </summary>
    public class CSanitize
    {
        Dashboard m_dashboard;
        /// <summary>
        /// One light-box record is reused for every dialog: disclaimer, progress and result. Each
        /// show sets only the fields it needs, so other fields, such as button links, carry over
        /// from earlier use.
        /// </summary>
        CLightBox.light_box_info m_info;

        private const string m_resource_html = "sanitize.html";
        private const string m_resource_usb_html = "sanitize_usb.html";
        private const string m_resource_no_usb_html = "sanitize_no_usb.html";
        private const string m_resource_win_no_usb_html = "sanitize_win_no_usb.html";

        /// <summary>
        /// Preselected prompt entry for the drive list. Its &lt;SELECT_USB_DRIVE/&gt; tag is filled
        /// in after this option has been inserted into the page.
        /// </summary>
        private const string m_usb_drives_option = "<option value=\"99\" selected><SELECT_USB_DRIVE/></option>";

        /// <summary>
        /// One entry per USB drive; &lt;NUMBER/&gt; and &lt;NAME/&gt; come from the matching
        /// m_usb_drives_list entry.
        /// </summary>
        private const string m_usb_drives_item = "<option value=\"<NUMBER/>\"><NAME/></option>";

        private const string m_sanitize_button = "<a href='javascript:external.NavSanitizeNow();' class='linkButton'><BUTTON_NAME/></a>";


        /// <summary>
        /// Count from the last USB scan, set by init and refreshUsbDrives; showMain uses it to
        /// choose the drive-list layout.
        /// </summary>
        int m_total_usb_drives;
        string m_output_folder;
        /// <summary>
        /// Drive number set by usbDrives and passed to CreateUSBBootSanitize.
        /// </summary>
        int m_usb_drive_selected;


        /// <summary>
        /// True while the in-Windows sanitize runs and through its trailing wait; keeps
        /// progressInWindowsThread looping.
        /// </summary>
        bool m_sanitize_in_win;
        /// <summary>
        /// True from proceedUsbDrive until proceedUsbDriveThread ends; keeps showProgressThread
        /// looping.
        /// </summary>
        bool m_sanitize_usb;

        /// <summary>
        /// Identify data of the selected drive, copied in showMain; its serial appears in the USB
        /// disclaimer.
        /// </summary>
        NativeMethods.IdentifyDataInfoStruct m_idinfo;


        enum methods
        {
            inWindows,
            usbDrive
        };


        /// <summary>
        /// Counts USB drives here so the first showMain can list them. The identify strings start
        /// empty so the Length check in showDisclaimer works before showMain copies a drive's data.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();

            m_idinfo.FW_Rev = "";
            m_idinfo.Model_Name = "";
            m_idinfo.Serial_Num = "";
            m_idinfo.WWN = "";
        }


        /// <summary>
        /// Fills &lt;TITLE/&gt; and &lt;BUTTON/&gt; in the main template, checking in this order:
        /// software RAID, hardware RAID, a security-activated drive, then the system drive. The
        /// first match writes its not-available title, drops the button and returns. Only a drive
        /// that passes all four checks reaches the support check below.
        /// </summary>
        private string buildHtmlTmp(string strTmp, int IsSystemDrive)
        {
            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].isSWRaid)
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("sanitize_na_raid_system"));
                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid)
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("sanitize_na_raid_system"));
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            if (m_dashboard.getSanMiddleInstance().IsActivatedSecurityDrive() == true)
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("sanitize_na_SED_security_activated"));
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }
 
            if (IsSystemDrive == 1)
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_bootsystem"));
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            bool isSupported = m_dashboard.getSanMiddleInstance().IsSupportSanitize();

            // && binds tighter than ||, so the button appears when sanitize is supported and
            // either the selected drive is a SELLETOR_SSD or the Windows version is at or below
            // WIN_SERVER_2012R2 in enum order. For example, a supported drive of another type on a
            // newer Windows falls to the else branch and gets sanitize_na_byOS.
            if (isSupported == true && 
               (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.devType == (uint)CScanDevices.device_type.SELLETOR_SSD ||
                (int)m_dashboard.getSystemInformation().win_version <= (int)CGetSystemInfo.windows_version.WIN_SERVER_2012R2))
            {
                string strButton = m_sanitize_button;
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("sanitize_title"));
                strButton = strButton.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_erase_now"));
                strTmp = strTmp.Replace("<BUTTON/>", strButton);
            }
            else
            {
                // An unsupported drive gets sanitize_na_system whatever the OS; the OS message is
                // only for supported drives.
                if (isSupported == false)
                    strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("sanitize_na_system"));
                else
                    strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("sanitize_na_byOS"));

                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
            }

            return strTmp;
        }



        /// <summary>
        /// Rebuilds the whole page and writes it into ToolsSubPanel. Any exception shows the
        /// generic failure error instead.
        /// </summary>
        public void showMain()
        {
            string str;
            string strUsbDrives = "";
            string strTemplate;
            int IsSystemDrive = 0;
            bool isDisabled = false;
            try
            {
                // With no supported drive, only the USB template is loaded and no drive details
                // are filled in.
                if (m_dashboard.getTotalSupportedDevices() > 0)
                {
                    // A "Sanitize" row whose model text matches this drive turns off the USB
                    // option for it; the first match ends the search.
                    usbConfig uc = m_dashboard.getCodeHelperInstance().getUsbConfig();

                    if (uc.model != null)
                    {
                        for (int i = 0; i < uc.model.Count; i++)
                        {
                            if (uc.model[i].usbDisabledRow.name == "Sanitize")
                            {
                                if (m_dashboard.getCodeHelperInstance().checkModelString(uc.model[i].model_Text))
                                {
                                    isDisabled = true;
                                    break;
                                }
                            }
                        }
                    }

                    IsSystemDrive = m_dashboard.getSanMiddleInstance().IsSystemDrive();

                    // A system drive with USB turned off gets the no-USB page with a
                    // boot-drive-disabled title and skips buildHtmlTmp. Any other system drive
                    // gets the main page, where buildHtmlTmp shows the boot-system message. Other
                    // drives get the Windows-only page when USB is turned off, and the main page
                    // when it is not.
                    if (IsSystemDrive == 1)
                    {
                        if (isDisabled)
                        {
                            strTemplate = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_no_usb_html);
                            strTemplate = strTemplate.Replace("<TITLE/>", m_dashboard.getText("text_erase_boot_drive_disabled"));
                        }
                        else
                        {
                            strTemplate = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                            strTemplate = buildHtmlTmp(strTemplate, IsSystemDrive);
                        }
                    }
                    else if (isDisabled)
                    {
                        strTemplate = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_win_no_usb_html);
                        strTemplate = buildHtmlTmp(strTemplate, IsSystemDrive);
                    }
                    else
                    {
                        strTemplate = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                        strTemplate = buildHtmlTmp(strTemplate, IsSystemDrive);
                    }

                    // The index must lie within m_device_list before it is read; the serial and
                    // model tags are then filled as list items.
                    if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
                    {
                        m_idinfo = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;

                        strTemplate = strTemplate.Replace("<SERIAL_TITLE/>", "<li>" + m_dashboard.getText("drive_serial_number") + ":");
                        strTemplate = strTemplate.Replace("<SERIAL/>", "<b>" + m_idinfo.Serial_Num + "</b></li>");
                        strTemplate = strTemplate.Replace("<MODEL_STRING_TITLE/>", "<li>" + m_dashboard.getText("drive_model_string") + ":");
                        strTemplate = strTemplate.Replace("<MODEL_STRING/>", "<b>" + m_idinfo.Model_Name + "</b></li>");
                    }
                }
                else
                {
                    strTemplate = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_usb_html);
                }

                // The USB section is filled only when the USB option is not turned off for this
                // drive.
                if (isDisabled == false)
                {
                    strTemplate = strTemplate.Replace("<USB_DRIVE/>", m_dashboard.getText("sanitize_create_usb"));
                    strTemplate = strTemplate.Replace("<CREATE_USB_DRIVE/>", m_dashboard.getText("but_create_usb_drive"));
                    
                    if (m_total_usb_drives > 0)
                    {
                        // With exactly one drive, it is listed alone and the create button gets
                        // linkButton at once. With several, the prompt entry is preselected and
                        // the button starts with the disabledButton class.
                        if (m_total_usb_drives == 1)
                        {
                            strUsbDrives = m_usb_drives_item.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[0].number.ToString());
                            strUsbDrives = strUsbDrives.Replace("<NAME/>", m_dashboard.m_usb_drives_list[0].name);
                            strTemplate = strTemplate.Replace("<SELECT_USB_DRIVES_OPTION/>", "");
                            strTemplate = strTemplate.Replace("<CREATE_USB_BUTTON_CLASS/>", "linkButton");
                        }
                        else
                        {
                            strTemplate = strTemplate.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                            strTemplate = strTemplate.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                            strTemplate = strTemplate.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_usb_drive"));

                            for (int i = 0; i < m_total_usb_drives; i++)
                            {
                                str = m_usb_drives_item;
                                str = str.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[i].number.ToString());
                                str = str.Replace("<NAME/>", m_dashboard.m_usb_drives_list[i].name);
                                strUsbDrives += str;
                            }
                        }

                        strTemplate = strTemplate.Replace("<SELECT_USB_DRIVES_LIST/>", strUsbDrives);
                    }
                    else
                    {
                        // With no drives, the button gets disabledButton and the prompt shows the
                        // no-drive text.
                        strTemplate = strTemplate.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                        strTemplate = strTemplate.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                        strTemplate = strTemplate.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_no_usb_drive"));
                    }
                }

                m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", strTemplate);
                m_dashboard.getTooltipsInstance().createTooltip("sanitizeTip", m_dashboard.getText("tools_button_13"), m_dashboard.getText("tooltip_sanitize"), 20, -24);
                m_dashboard.getTooltipsInstance().createTooltip("sanitizeUSBTip", m_dashboard.getText("title_ffu_usb"), m_dashboard.getText("tooltip_sanitize_usb"), 20, -24);

            }
            catch (Exception)
            {
                m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED);
            }

        }

        /// <summary>
        /// Only shows the disclaimer; the erase itself starts from proceed.
        /// </summary>
        public void sanitizeNow()
        {
            showDisclaimer(methods.inWindows);
        }


        /// <summary>
        /// Starts the worker and the progress viewer on separate threads and returns at once. The
        /// worker sets m_sanitize_in_win itself.
        /// </summary>
        public void proceed()
        {
            Thread thread = new Thread(delegate()
            {
                proceedInWindowsThread();
            });
            thread.Start();

            Thread threadViewer = new Thread(delegate()
            {
                progressInWindowsThread();
            });
            threadViewer.Start();
        }

        private void proceedInWindowsThread()
        {
            m_sanitize_in_win = true;
            int ret = 0;
            try
            {
                ret = m_dashboard.getSanMiddleInstance().Sanitize();
            }
            catch (Exception)
            {
                ret = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }

            // The flag stays true for 15 more seconds after Sanitize returns, so the bar keeps
            // cycling through that wait before any result appears.
            Thread.Sleep(15000);
            m_sanitize_in_win = false;

            // A non-zero status, including FAILED from an exception, goes to the error display and
            // no done box appears. On 0, the OK link hides the box and calls NavScanDevices.
            if (ret != 0)
            {
                m_dashboard.getErrorsInstance().show(ret);
                return;
            }

            m_info.title = m_dashboard.getText("text_done_note");
            m_info.message = m_dashboard.getText("secure_erase_done_message");
            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();javascript:external.NavScanDevices();";
            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progessbar = false;
            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// Shows the progress box, then moves the bar from 0 to 100 one step every 100 ms, about 10
        /// seconds per sweep. At 100, while the flag is set, i goes back to 1, so the bar repeats.
        /// If the flag clears at i = 40, the bar still runs 41 to 100 and the loop ends with it
        /// full.
        /// </summary>
        public void progressInWindowsThread()
        {
            m_info.message = m_dashboard.getText("secure_erase_in_windows");
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;
            m_dashboard.getLightBoxInstance().show(m_info);

            for (int i = 0; i <= 100; i++)
            {
                Thread.Sleep(100);
                if (i == 100 && m_sanitize_in_win)
                {
                    i = 1;
                }
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
            }

        }

        /// <summary>
        /// Recounts USB drives and redraws the whole page so the list matches the sticks now
        /// present.
        /// </summary>
        public void refreshUsbDrives()
        {
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            showMain();
        }

        /// <summary>
        /// Keeps the chosen drive number for proceedUsbDriveThread, then asks for confirmation.
        /// </summary>
        public void usbDrives(int iUsbDrive)
        {
            m_usb_drive_selected = iUsbDrive;
            showDisclaimer(methods.usbDrive);
        }

        public void usbNotValid()
        {
            m_dashboard.getTooltipsInstance().showMessageTip("SelectSanitizeUsbDrive", m_dashboard.getText("tooltip_select_usb_drive"));
        }

        /// <summary>
        /// The flag is set here, before either thread starts, so showProgressThread sees it true on
        /// its first check and does not exit at once.
        /// </summary>
        public void proceedUsbDrive()
        {
            m_sanitize_usb = true;
            Thread thread = new Thread(delegate()
            {
                proceedUsbDriveThread();
            });
            thread.Start();

            Thread threadViewer = new Thread(delegate()
            {
                showProgressThread();
            });
            threadViewer.Start();
        }
        /// <summary>
        /// Runs the same sweep as progressInWindowsThread but shows no light box itself;
        /// proceedUsbDriveThread does that. The inner loop finishes only after the flag clears, so
        /// the outer while then sees false and ends.
        /// </summary>
        public void showProgressThread()
        {
            while (m_sanitize_usb)
            {
                for (int i = 0; i <= 100; i++)
                {
                    Thread.Sleep(100);
                    if (i == 100 && m_sanitize_usb)
                    {
                        i = 1;
                    }
                    m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
                }
            }

        }

        /// <summary>
        /// Shows the "creating" progress box and builds the bootable stick on the chosen drive. It
        /// then shows either the error for a non-zero status or a done box whose OK link only hides
        /// it.
        /// </summary>
        private void proceedUsbDriveThread()
        {
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.message = m_dashboard.getText("secure_erase_creating");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;
            m_dashboard.getLightBoxInstance().show(m_info);

            int ret = 0;
            try
            {
                ret = m_dashboard.getSanMiddleInstance().CreateUSBBootSanitize(m_usb_drive_selected);

            }
            catch (Exception)
            {
                // Clearing the flag here stops the progress sweep early; it is cleared again after
                // the result in every case.
                m_sanitize_usb = false;
                ret = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }

            if (ret != 0)
            {
                m_dashboard.getErrorsInstance().show(ret);
            }
            else
            {
                m_info.title = m_dashboard.getText("text_done_note");
                m_info.message = m_dashboard.getText("text_usb_done_message");
                m_info.button1.name = m_dashboard.getText("but_ok");
                m_info.button1.link = "javascript:hideLightBox();";
                m_info.show_button1 = true;
                m_info.show_button2 = false;
                m_info.show_progessbar = false;
                m_dashboard.getLightBoxInstance().show(m_info);
            }

            // This ends showProgressThread once its current sweep reaches 100.
            m_sanitize_usb = false;
        }




        /// <summary>
        /// The title and the Proceed and Cancel buttons are the same for both methods; only the
        /// message and the Proceed link differ. The USB message includes the drive serial in bold
        /// when m_idinfo holds one, so it shows the drive last shown by showMain. Cancel only hides
        /// the box.
        /// </summary>
        private void showDisclaimer(methods method)
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.button1.name = m_dashboard.getText("but_proceed");

            if (method == methods.inWindows)
            {
                m_info.message = m_dashboard.getText("secure_erase_disclaimer") + m_dashboard.getText("disclaimer_warning_question");
                m_info.button1.link = "javascript:external.NavSanitizeProceed();";
            }
            else
            {
                if (m_idinfo.Serial_Num.Length > 0)
                {
                    m_info.message = m_dashboard.getText("secure_erase_disclaimer") + m_dashboard.getText("sanitize_serial_number") +
                        ": <b>" + m_idinfo.Serial_Num + "</b></br></br>" + m_dashboard.getText("disclaimer_warning_question");
                }
                else
                {
                    m_info.message = m_dashboard.getText("secure_erase_disclaimer") + "</br></br>" + m_dashboard.getText("disclaimer_warning_question");
                }


                m_info.button1.link = "javascript:external.NavSanitizeProceedUsbDrive();";
            }

            m_info.show_button1 = true;
            m_info.button2.name = m_dashboard.getText("but_cancel");
            m_info.button2.link = "javascript:hideLightBox();";
            m_info.show_button2 = true;
            m_info.show_progessbar = false;

            
            m_dashboard.getLightBoxInstance().show(m_info);
        }

    }
}
