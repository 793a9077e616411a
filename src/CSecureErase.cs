/*
 * Builds the Secure Erase panel for the dashboard and runs one of two jobs: erasing the selected
 * drive from Windows, or creating a bootable USB drive that performs the erase. init must run
 * first, because it stores the dashboard and caches the USB drive count and output folder.
 * showMain picks an HTML resource, fills its tags through buildHtmlTmp and the USB drop-down code,
 * and writes the result into the "ToolsSubPanel" element. secureEraseNow and usbDrives open a
 * disclaimer light box. proceed and proceedUsbDrive each start a worker thread and a progress-bar
 * thread that share a bool flag to know when the job ends. A single m_info object is overwritten
 * by every dialog, including from those threads.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.Serialization.Json;
using System.Linq;

namespace ObtaRa
{
    #region Class defs

    public class CSecureErase
    {
        /// <summary>
        /// Set by init; every method below dereferences it, so init has to be called before any of
        /// them.
        /// </summary>
        private Dashboard m_dashboard = null;
        /// <summary>
        /// Shared light box description that each dialog rewrites field by field before calling
        /// show, so values from a previous dialog remain unless overwritten; the worker and
        /// progress threads both write into it.
        /// </summary>
        private CLightBox.light_box_info m_info = new CLightBox.light_box_info();

        /// <summary>
        /// Default template, used whenever the USB option is not disabled for the drive model.
        /// </summary>
        private const string m_resource_html = "secure_erase.html";
        private const string m_resource_usb_html = "secure_erase_usb.html";
        /// <summary>
        /// Used for a boot system drive when the drive model disables the USB option; its title is
        /// filled directly instead of through buildHtmlTmp.
        /// </summary>
        private const string m_resource_no_usb_html = "secure_erase_no_usb.html";
        /// <summary>
        /// Used for a non-boot drive when the drive model disables the USB option; still filled
        /// through buildHtmlTmp.
        /// </summary>
        private const string m_resource_win_no_usb_html = "secure_erase_win_no_usb.html";

        /// <summary>
        /// One drop-down entry; &lt;NUMBER/&gt; becomes the drive's number and &lt;NAME/&gt; its
        /// name from the dashboard's USB list.
        /// </summary>
        private const string m_usb_drives_item = "<option value=\"<NUMBER/>\"><NAME/></option>";
        /// <summary>
        /// Preselected placeholder entry with value 99, shown when the user must pick among several
        /// drives or when no drive exists.
        /// </summary>
        private const string m_usb_drives_option = "<option value=\"99\" selected><SELECT_USB_DRIVE/></option>";
        /// <summary>
        /// Erase button markup; buildHtmlTmp sets &lt;PASSWORD/&gt; to "0", so the button passes 0
        /// as its argument.
        /// </summary>
        private const string m_secure_erase_button = "<a href='javascript:external.NavSecureEraseNow(<PASSWORD/>);' class='linkButton'><BUTTON_NAME/></a>";
        /// <summary>
        /// Password input appended to the password disclaimer, limited to 64 characters;
        /// &lt;RESET_BUTTON/&gt; is replaced with m_button in showDisclaimer.
        /// </summary>
        private const string m_secure_erase_password = "</br></br><form name='secureErasePasswordForm'><input type='text' size='60' name='sepassword' id='sepasswordValue' maxlength='64' /> -</form><RESET_BUTTON/>";
        /// <summary>
        /// Clear button that submits to the page's ResetSE script; its &lt;BUTTON_NAME/&gt; is
        /// filled in showDisclaimer.
        /// </summary>
        private const string m_button = "<div class='resetSEBut'>" +
                                            "<form action=\"javascript:ResetSE();\">" +
                                            "<input type='submit' class='lightboxButtonPsid' value='<BUTTON_NAME/>'>" +
                                            "</form>" +
                                        "</div>";

        /// <summary>
        /// Cached result of getUSBDrives, refreshed only by init and refreshUsbDrives, and used as
        /// the loop bound over the dashboard's USB list.
        /// </summary>
        private int m_total_usb_drives = 0;
        private string m_output_folder = null;
        private int m_usb_drive_selected = 0;
        /// <summary>
        /// True while the Windows erase runs, including its 15-second tail; progressInWindowsThread
        /// keeps cycling the bar while it is set.
        /// </summary>
        private bool m_secure_erase_in_win = false;
        /// <summary>
        /// True from proceedUsbDrive until proceedUsbDriveThread finishes; showProgressThread loops
        /// while it is set.
        /// </summary>
        private bool m_secure_erase_usb = false;

        private string m_se_password;
        /// <summary>
        /// 0 when proceed received an empty string, otherwise 1; passed to SecureErase together
        /// with m_se_password.
        /// </summary>
        private int m_is_password;

        /// <summary>
        /// Identify data of the selected drive, copied in showMain; its serial number is shown in
        /// the USB disclaimer.
        /// </summary>
        private NativeMethods.IdentifyDataInfoStruct m_idinfo = new NativeMethods.IdentifyDataInfoStruct();

        /// <summary>
        /// Must run before any other member; it also replaces m_info with a fresh object.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();
        }
        #endregion

        #region buildHtmlTmp
        /*
         * Replace tags in Layout HTML template with appropriate values
         */
        private string buildHtmlTmp(string strTmp)
        {
            // The checks run in a fixed order and the first match returns, so a RAID drive reports
            // the RAID message even when it is also a system drive. A negative selected index
            // skips the device-based checks.
            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].isSWRaid) //check if Windows RST RAID Drive
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_raid_system"));
                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid) //check if Intel Raid SSD Drive
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_raid_system"));
                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            // Unlike the RAID branches, this branch and the system drive branch replace only
            // <TITLE/> and <BUTTON/>.
            if (m_dashboard.getSanMiddleInstance().IsActivatedSecurityDrive())
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_SED_security_activated"));
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            // Only a return value of exactly 1 is treated as the system drive; any other value
            // falls through to the later checks.
            int result = m_dashboard.getSanMiddleInstance().IsSystemDrive();
            if (result == 1) //can't run on System Drive
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_bootsystem"));
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            //nvme lite, but not OS 
            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.devType != (uint)CScanDevices.device_type.SELLETOR_SSD
                && m_dashboard.getSystemInformation().win_version > EWinVersion.eWIN_SERVER_2012R2)
            {
                // Reached when the selected device's type is not SELLETOR_SSD and the Windows
                // version enum compares above eWIN_SERVER_2012R2, which depends on the enum's
                // ordering.
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_byOS"));
                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
                return strTmp;
            }

            if (m_dashboard.getSanMiddleInstance().IsSupportSecureErase())
            {
                // Only SECURE_ERASE_NORMAL produces a usable button; every other status replaces
                // the button tag with an empty string and shows a status message.
                switch (m_dashboard.getSanMiddleInstance().GetSecurityEraseStatus())
                {
                    case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_NORMAL:
                        
                        string tmp = m_secure_erase_button;

                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_title"));
                        tmp = tmp.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_erase_now"));

                        // The "0" argument is the value that secureEraseNow tests, which leads to
                        // the disclaimer without a password field.
                        tmp = tmp.Replace("<PASSWORD/>", "0");

                        strTmp = strTmp.Replace("<BUTTON/>", tmp);
                        break;

                    case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_FROZEN:
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_frozen"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                        break;

                    case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_LOCK:
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_locked"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                        break;

                    case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_COUNT_EXPIRED:
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_count_expired"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                        break;

                    case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_FROZEN_LOCK:
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_frozen_and_locked"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                        break;

                    // An invalid status and any unlisted status show the same message as an
                    // unsupported drive.
                    case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_INVALID:
                    default:
                        strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_system"));
                        strTmp = strTmp.Replace("<TITLE_NA/>", "");
                        strTmp = strTmp.Replace("<BUTTON/>", "");
                        break;
                }
            }
            else //not support 
            {
                strTmp = strTmp.Replace("<TITLE/>", m_dashboard.getText("secure_erase_na_system"));
                strTmp = strTmp.Replace("<TITLE_NA/>", "");
                strTmp = strTmp.Replace("<BUTTON/>", "");
            }

            return strTmp;
       }
        #endregion

        #region showMain
        public void showMain()
        {
            string tmpItem = null;
            string usbDrives = "";
            string tmpHtml = null;

            bool bIsUsbDisabled = false;
            int is_boot_system_drive = 0;
            
            try
            {
                // Reset on each call with empty strings, so showDisclaimer's Serial_Num length
                // test sees "" rather than stale data when no device is selected.
                m_idinfo = new NativeMethods.IdentifyDataInfoStruct();
                m_idinfo.Serial_Num = m_idinfo.Model_Name = "";
                // With no supported devices, only the USB template is used and buildHtmlTmp is
                // skipped.
                if (m_dashboard.getTotalSupportedDevices() > 0)
                {
                    usbConfig usbConfig = m_dashboard.getCodeHelperInstance().getUsbConfig();
                    if (usbConfig.model != null)
                    {
                        for (int i = 0; i < usbConfig.model.Count; i++)
                        {
                            // The USB option is disabled when a config row named "SecureErase" has
                            // a model text that checkModelString accepts; the first match ends the
                            // search.
                            if (usbConfig.model[i].usbDisabledRow.name == "SecureErase" 
                               && m_dashboard.getCodeHelperInstance().checkModelString(usbConfig.model[i].model_Text))
                            {
                                bIsUsbDisabled = true;
                                break;
                            }
                        }
                    }

                    // A boot drive with USB disabled gets a fixed "boot drive disabled" title,
                    // because buildHtmlTmp would only report that the system drive is not
                    // available.
                    is_boot_system_drive = m_dashboard.getSanMiddleInstance().IsSystemDrive();
                    if (is_boot_system_drive == 1)
                    {
                        if (bIsUsbDisabled)
                        {
                            tmpHtml = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_no_usb_html);
                            tmpHtml = tmpHtml.Replace("<TITLE/>", m_dashboard.getText("text_erase_boot_drive_disabled"));
                        }
                        else
                        {
                            tmpHtml = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                            tmpHtml = buildHtmlTmp(tmpHtml);
                        }
                    }
                    else
                    {
                        if (bIsUsbDisabled)
                        {
                            tmpHtml = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_win_no_usb_html);
                            tmpHtml = buildHtmlTmp(tmpHtml);
                        }
                        else
                        {
                            tmpHtml = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                            tmpHtml = buildHtmlTmp(tmpHtml);
                        }
                    }

                    // Bounds-checked here, unlike in buildHtmlTmp, before the identify data is
                    // copied and the serial number and model tags are filled.
                    if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
                    {
                        m_idinfo = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;

                        //set idinfo text
                        tmpHtml = tmpHtml.Replace("<SERIAL_TITLE/>", "<li>" + m_dashboard.getText("drive_serial_number") + ":");
                        tmpHtml = tmpHtml.Replace("<SERIAL/>", "<b>" + m_idinfo.Serial_Num + "</b></li>");
                        tmpHtml = tmpHtml.Replace("<MODEL_STRING_TITLE/>", "<li>" + m_dashboard.getText("drive_model_string") + ":");
                        tmpHtml = tmpHtml.Replace("<MODEL_STRING/>", "<b>" + m_idinfo.Model_Name + "</b></li>");
                    }
                }
                else
                {
                    tmpHtml = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_usb_html);
                }
                
                // The USB section is filled only when the model allows it; otherwise its tags are
                // left to the template.
                if (!bIsUsbDisabled)
                {
                    tmpHtml = tmpHtml.Replace("<USB_DRIVE/>", m_dashboard.getText("secure_erase_create_usb"));
                    tmpHtml = tmpHtml.Replace("<CREATE_USB_DRIVE/>", m_dashboard.getText("but_create_usb_drive"));

                    // This branch reads the dashboard's USB list at indexes 0 to
                    // m_total_usb_drives - 1, so the list must hold that many entries.
                    if (m_total_usb_drives > 0)
                    {
                        // With exactly one drive, that drive is the only option and the create
                        // button is enabled, so there is no placeholder to pick.
                        if (m_total_usb_drives == 1)
                        {
                            usbDrives = m_usb_drives_item;
                            usbDrives = usbDrives.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[0].number.ToString());
                            usbDrives = usbDrives.Replace("<NAME/>", m_dashboard.m_usb_drives_list[0].name);
                            tmpHtml = tmpHtml.Replace("<SELECT_USB_DRIVES_OPTION/>", "");
                            tmpHtml = tmpHtml.Replace("<CREATE_USB_BUTTON_CLASS/>", "linkButton");
                        }
                        else
                        {
                            // With several drives, the button starts disabled and the placeholder
                            // with value 99 is selected. For example, 3 drives produce the
                            // placeholder plus 3 option lines.
                            tmpHtml = tmpHtml.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                            tmpHtml = tmpHtml.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                            tmpHtml = tmpHtml.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_usb_drive"));

                            for (int u = 0; u < m_total_usb_drives; u++)
                            {
                                tmpItem = m_usb_drives_item;
                                tmpItem = tmpItem.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[u].number.ToString());
                                tmpItem = tmpItem.Replace("<NAME/>", m_dashboard.m_usb_drives_list[u].name);
                                usbDrives += tmpItem;
                            }
                        }

                        tmpHtml = tmpHtml.Replace("<SELECT_USB_DRIVES_LIST/>", usbDrives);
                    }
                    else //no USB Drive
                    {
                        // With no drive, only the placeholder with the "no USB drive" text is
                        // shown and the button stays disabled.
                        tmpHtml = tmpHtml.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                        tmpHtml = tmpHtml.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                        tmpHtml = tmpHtml.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_no_usb_drive"));
                    }
                }

                // Replaces the sub panel's content and then attaches the tooltips for both the
                // erase and the USB help elements.
                m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", tmpHtml);
                m_dashboard.getTooltipsInstance().createTooltip("secureEraseTip", m_dashboard.getText("tools_button_12"), m_dashboard.getText("tooltip_secure_erase"), 20, -24);
                m_dashboard.getTooltipsInstance().createTooltip("secureEraseUSBTip", m_dashboard.getText("title_ffu_usb"), m_dashboard.getText("tooltip_secure_erase_usb"), 20, -24);

            }
            catch (Exception)
            {
                // Any exception while building the panel is reduced to the generic failed status.
                m_dashboard.getErrorsInstance().show((int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED);
            }
        }
        #endregion

        #region secureEraseNow
        /* Run Secure Erase */

        public void secureEraseNow(int isWithPassword)
        {
            // A zero argument shows the plain disclaimer; any other value adds the password form.
            showDisclaimer(methods.inWindows, isWithPassword);
        }
        #endregion

        #region proceed
        public void proceed(string sePassword)
        {
            // The test compares only against the empty string, so "" gives 0 and any other value,
            // including null, gives 1.
            m_se_password = sePassword;
            if (m_se_password == string.Empty)
            {
                m_is_password = 0;
            }
            else
            {
                m_is_password = 1;
            }

            // The erase and the progress display run on separate threads so that the long-running
            // erase call does not block the caller.
            Thread thread_proceed = new Thread(() => proceedInWindowsThread());
            thread_proceed.Start();

            /* NVMe Enhanced SE requires large time for execute helper. due to device unresponsive, the app hang(Not response) for long. */
           
            Thread thread_progress = new Thread(() => progressInWindowsThread());
            thread_progress.Start();
        }
        #endregion

        #region proceedInWindows
        private void proceedInWindowsThread()
        {
            // Set inside the worker thread, which started before the progress thread, so the
            // progress loop sees it during its first 10-second cycle.
            m_secure_erase_in_win = true;
            int iRet = 0;

            try
            {
                // Any exception from the erase call is turned into the generic failed status so
                // the result dialog still appears.
                iRet = m_dashboard.getSanMiddleInstance().SecureErase(1, m_se_password, m_is_password);
            }
            catch (Exception)
            {
                iRet = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }

            // The flag stays set during this wait, so the progress bar keeps cycling for another
            // 15 seconds before the result is shown.
            Thread.Sleep(15 * 1000); //wait for 15 seconds

            m_secure_erase_in_win = false;

            // A nonzero value is an error code handed to the error display; zero shows the
            // completion dialog.
            if (iRet != 0)
            {
                m_dashboard.getErrorsInstance().show(iRet);
            }
            else
            {
                m_info.title = m_dashboard.getText("text_done_note");
                m_info.message = m_dashboard.getText("secure_erase_done_message");
                m_info.button1.name = m_dashboard.getText("but_ok");
                // The OK link hides the light box and then triggers a device rescan.
                m_info.button1.link = "javascript:hideLightBox();javascript:external.NavScanDevices();";

                m_info.show_button1 = true;
                m_info.show_button2 = false;
                m_info.show_progessbar = false;

                m_dashboard.getLightBoxInstance().show(m_info);
            }
        }
        #endregion

        #region  progressInWindows
        /// <summary>
        /// Each step sleeps 100 ms, so one pass from 0 to 100 takes about 10 seconds.
        /// </summary>
        public void progressInWindowsThread()
        {
            m_info.message = m_dashboard.getText("secure_erase_in_windows");
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;

            m_dashboard.getLightBoxInstance().show(m_info);

            //progress bar rotates infinitely, until have a full coverage from SE thread.
            for (int i = 0; 
                 i <= 100; 
                 i++)
            {
                Thread.Sleep(100);
                // While the erase flag is set, reaching 100 resets i to 1; the bar shows 1 and the
                // loop continues from 2, so 100 is never shown. Once the flag clears, the loop
                // runs on to 100 and exits. For example, if the flag clears at i = 40, the bar
                // keeps moving for about 6 more seconds.
                if (i == 100 && m_secure_erase_in_win)
                {
                    i = 1;
                }
                

                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
            }


        }
        #endregion

        #region refreshUsbDrives
        /* Re-Scan USB Drive for Drop-down box */

        public void refreshUsbDrives()
        {
            // Rescans before rebuilding the panel, because showMain uses the cached count.
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            showMain();
        }
        #endregion

        #region usbDrives
        public void usbDrives(int iUsbDrive)
        {
            // Stored for proceedUsbDriveThread, which passes it to CreateUSBBootSE.
            m_usb_drive_selected = iUsbDrive;

            showDisclaimer(methods.usbDrive, 0);
        }

        /// <summary>
        /// Information box with a single OK button that only hides the light box.
        /// </summary>
        public void usbNotValid()
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("tooltip_select_usb_drive");
            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();";

            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progessbar = false;

            m_dashboard.getLightBoxInstance().show(m_info);
        }
        #endregion

        #region proceedUSB

        public void proceedUsbDrive()
        {
            // Set before either thread starts, so showProgressThread enters its loop.
            m_secure_erase_usb = true;

            Thread thread_proceed = new Thread(() => proceedUsbDriveThread());
            thread_proceed.Start();

            Thread thread_progress = new Thread(() => showProgressThread());
            thread_progress.Start();
        }

        public void showProgressThread()
        {
            // The inner loop repeats while the flag is set. After the flag clears, the current
            // pass runs on to 100 and the outer while then exits.
            while (m_secure_erase_usb)
            {
                for (int i = 0;
                     i <= 100;
                     i++)
                {
                    Thread.Sleep(100);
                    if (i == 100 && m_secure_erase_usb)
                    {
                        i = 1;
                    }

                    m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
                }
            }
        }

        /* Need to use Thread due to WinHelper issue */
        private void proceedUsbDriveThread()
        {
            // In this path the worker thread shows the in-progress box itself, whereas in the
            // Windows path the progress thread shows it.
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.message = m_dashboard.getText("secure_erase_creating");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;
            
            m_dashboard.getLightBoxInstance().show(m_info);

            int iRet = 0;
            try
            {
                iRet = m_dashboard.getSanMiddleInstance().CreateUSBBootSE(m_usb_drive_selected);
            }
            catch (Exception)
            {
                // On failure the flag is cleared here and again at the end of the method.
                m_secure_erase_usb = false;
                iRet = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }                        

            // A nonzero code goes to the error display; zero shows the "USB done" dialog, whose OK
            // link only hides the box.
            if (iRet != 0)
            {
                m_dashboard.getErrorsInstance().show(iRet);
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

            // Cleared after the result is shown, which lets showProgressThread finish its current
            // pass and stop.
            m_secure_erase_usb = false;
        }
        #endregion

        #region showDisclaimer

        /// <summary>
        /// The title, button labels and flags are all rewritten here because m_info keeps whatever
        /// the previous dialog left in it.
        /// </summary>
        private void showDisclaimer(methods method, int isWithPassword)
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.button1.name = m_dashboard.getText("but_proceed");

            if (method == methods.inWindows)
            {
                // Without a password, Proceed calls the external handler with an empty string
                // directly.
                if (isWithPassword == 0)
                {
                    m_info.message = m_dashboard.getText("secure_erase_disclaimer") + m_dashboard.getText("disclaimer_warning_question");
                    m_info.button1.link = "javascript:external.NavSecureEraseProceed(\"\");";
                }
                else
                {
                    // The password form is appended and its reset and clear tags are filled;
                    // Proceed then calls the page's secureEraseProceed script.
                    m_info.message = m_dashboard.getText("secure_erase_disclaimer_password") + m_secure_erase_password;
                    m_info.message = m_info.message.Replace("<RESET_BUTTON/>", m_button);
                    m_info.message = m_info.message.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_clear_all"));

                    m_info.button1.link = "javascript:secureEraseProceed();";
                }
            }
            else
            {
                // The serial number line is added only when showMain copied a non-empty serial
                // from the selected drive.
                if(m_idinfo.Serial_Num.Length > 0)
                {
                    m_info.message = m_dashboard.getText("secure_erase_disclaimer")
                        + m_dashboard.getText("secure_erase_serial_number")
                        + ": <b>" + m_idinfo.Serial_Num + "</b>"
                        + "</br></br>" + m_dashboard.getText("disclaimer_warning_question");
                }
                else
                {
                    m_info.message = m_dashboard.getText("secure_erase_disclaimer")
                        + "</br></br>" + m_dashboard.getText("disclaimer_warning_question");
                }

                // Proceed for the USB path calls the external handler, which carries no argument;
                // the drive number is already stored by usbDrives.
                m_info.button1.link = "javascript:external.NavSecureEraseProceedUsbDrive();";
            }

            m_info.show_button1 = true;
            // Every disclaimer has a Cancel button that only hides the light box.
            m_info.button2.name = m_dashboard.getText("but_cancel");
            m_info.button2.link = "javascript:hideLightBox();";
            m_info.show_button2 = true;
            m_info.show_progessbar = false;

            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// Chooses which disclaimer text and Proceed link showDisclaimer builds.
        /// </summary>
        private enum methods
        {
            inWindows,
            usbDrive
        }
        #endregion

    }
}
