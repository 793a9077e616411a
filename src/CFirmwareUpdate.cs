/*
 * Runs the firmware update panel. It builds the tools sub-panel's HTML from a resource template
 * and inline fragments, shows modal light boxes, and takes the update through one of several
 * install paths. A version check runs on its own thread beside a progress-box thread. Each install
 * path first downloads the firmware file on a BackgroundWorker; its completion handler then starts
 * a thread that installs from that file, writes an ISO image, builds a USB drive or stages a
 * medialess update. The method flags, the downloaded file path and the single light-box object are
 * shared across these threads, and init must run before any other member.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

using System.ComponentModel;
using System.Windows.Forms;

using Ionic.Zip;
using SelleTor.ExtremePro;

namespace ObtaRa 
{
    /// <summary>
    /// One instance holds the whole update session. Values stored by one public call (drive choice,
    /// ISO folder, chosen file, download path) are read by later calls, so the page's calls must
    /// come in order: select or choose, proceed, then the worker's completion handler.
    /// </summary>
    public class CFirmwareUpdate
    {
        private Dashboard m_dashboard;
        /// <summary>
        /// Single light-box description reused by every box, from several threads. Each case writes
        /// only the fields it lists, so a field it skips keeps the previous box's value; for
        /// example, showProgressThread leaves the button names as they were.
        /// </summary>
        private CLightBox.light_box_info m_info;

        /// <summary>
        /// Template read by buildMainHtml; its placeholders such as &lt;TITLE/&gt; and
        /// &lt;OPTIONS/&gt; are filled by Replace calls here.
        /// </summary>
        private const string m_resource_html = "firmware_update.html";

        /// <summary>
        /// Drive count from the USB drives helper, set by init and refreshUsbDrives. showAllOptions
        /// reads m_dashboard.m_usb_drives_list from index 0 up to this count.
        /// </summary>
        private int m_total_usb_drives = 0;
        /// <summary>
        /// Set by selectFile and cleared to empty when its dialog is cancelled;
        /// proceedFromFileThread installs from it.
        /// </summary>
        private string m_manual_fluf_file = "";
        /// <summary>
        /// Download target built in downloadFwThread and read by the ISO, USB, in-Windows and
        /// medialess install threads, so a download must finish before any of them runs.
        /// </summary>
        private string m_windows_fluf_file = "";
        /// <summary>
        /// Folder picked in isoFile; createIsoThread writes the image there.
        /// </summary>
        private string m_iso_file_folder = "";
        private string m_output_folder = "";
        /// <summary>
        /// Stays -1 until usbDrives stores the drive number sent from the page; createUsbThread
        /// passes it on as is.
        /// </summary>
        private int m_usb_drive_selected = -1;
		/// <summary>
		/// Install-method flags are recomputed from scratch by checkFFUSupport; m_method_na is true
		/// when no method is available.
		/// </summary>
		private bool m_method_fluf = false;
		private bool m_method_medialess = false;
		private bool m_method_iso = false;
        private bool m_method_usb = false;
        private bool m_method_na = false;
        /// <summary>
        /// Re-entry guard for check. It is set when a check starts and cleared by checkThread on
        /// every exit path; showProgressThread keeps its bar cycling while it is set.
        /// </summary>
        private bool m_checking_for_updates = false;

        /// <summary>
        /// Remembers whether the options list is open; showOptions sets it and checkThread hands it
        /// back to showMain after a new version is found.
        /// </summary>
        public bool m_showOption = false;
        /// <summary>
        /// Buffer the medialess update fills; cancelMedialess hands its text back to the dashboard.
        /// It is null until a medialess update has started.
        /// </summary>
        private StringBuilder m_uuid = null;
        /// <summary>
        /// Written by checkThread and read by the checking_result box to choose between the "new"
        /// and "up to date" message.
        /// </summary>
        private bool m_is_new_version = false;

        /// <summary>
        /// Placeholder entry for the drive list. It still holds &lt;SELECT_USB_DRIVE/&gt;, which
        /// showAllOptions replaces only after inserting this fragment, so those two replacements
        /// must stay in that order.
        /// </summary>
        private const string m_usb_drives_option = "<option value=\"99\" selected><SELECT_USB_DRIVE/></option>";
        /// <summary>
        /// One drive entry; &lt;NUMBER/&gt; and &lt;NAME/&gt; come from an element of
        /// m_dashboard.m_usb_drives_list.
        /// </summary>
        private const string m_usb_drives_item = "<option value=\"<NUMBER/>\"><NAME/></option>";
        
        /// <summary>
        /// Stores the dashboard and creates the shared light-box object. Every other member
        /// dereferences both, so nothing else works before this call. It also takes the initial USB
        /// drive count and the output folder that download paths are built from.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();
        }
        
        /// <summary>
        /// Selects which light box showLightBox fills in; each value maps to exactly one switch
        /// case.
        /// </summary>
        private enum mUpdateStatus
        {
			checking_result,
            update_win,
            update_win_done,
            create_iso,
            create_iso_done,
            create_usb,
            create_usb_done,
			update_medialess_done,
			update_medialess_failed,
            update_from_file,
            update_from_file_done,
            update_already_update,
            usb_not_valid
        }
        
        /// <summary>
        /// Fills the shared m_info for the given status and shows it. Boxes for work in progress
        /// have no visible buttons and show the bar. Finished boxes show one or two buttons whose
        /// links call back into the page's external object.
        /// </summary>
        private void showLightBox(mUpdateStatus status)
        {
            switch (status)
            {
				// The message depends on m_is_new_version, so checkThread must set that flag
				// before requesting this box.
				case mUpdateStatus.checking_result:
                    m_info.title = m_dashboard.getText("text_please_note");
                    if (m_is_new_version)
                    {
                        m_info.message = m_dashboard.getText("firmware_update_new");
                    }
                    else
                    {
                        m_info.message = m_dashboard.getText("firmware_update_up_to_date");
                    }
					m_info.button1.name = m_dashboard.getText("but_ok");    
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = false;
					break;
                case mUpdateStatus.usb_not_valid:
                    m_info.title = m_dashboard.getText("text_please_note");
                    m_info.message = m_dashboard.getText("tooltip_select_usb_drive");
					m_info.button1.name = m_dashboard.getText("but_ok");    
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = false;
                    break;
                // Button 1 text and link are filled in but hidden here, so the box can only be
                // replaced by a later box, not dismissed.
                case mUpdateStatus.update_win:
                    m_info.title = m_dashboard.getText("text_in_progress");
                    m_info.message = m_dashboard.getText("firmware_update_updating_message");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = false;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = true;
					break;
				// Two buttons: shut down now, or close the box and call NavFirmwareUpdateLater.
				case mUpdateStatus.update_win_done:
                    m_info.title = m_dashboard.getText("text_done_note");
                    m_info.message = m_dashboard.getText("firmware_update_done_message") + "<br><br>" + m_dashboard.getText("firmware_update_important_msg");
                    m_info.button1.name = m_dashboard.getText("but_shut_down_now");
                    m_info.button1.link = "javascript:external.NavFirmwareUpdateShutdown();";
                    m_info.button2.name = m_dashboard.getText("but_shut_down_later");
                    m_info.button2.link = "javascript:hideLightBox();javascript:external.NavFirmwareUpdateLater();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = true;
                    m_info.show_progessbar = false;
                    break;
				case mUpdateStatus.create_iso:
                    m_info.title = m_dashboard.getText("text_in_progress");
                    m_info.message = m_dashboard.getText("firmware_update_create_iso_message");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = false;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = true;
                    break;
                case mUpdateStatus.create_usb:
                    m_info.title = m_dashboard.getText("text_in_progress");
                    m_info.message = m_dashboard.getText("firmware_update_create_usb_message");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = false;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = true;
                    break;
                case mUpdateStatus.create_iso_done:
                    m_info.title = m_dashboard.getText("text_done_note");
                    m_info.message = m_dashboard.getText("firmware_update_iso_done_message");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = false;
                    break;
                case mUpdateStatus.create_usb_done:
                    m_info.title = m_dashboard.getText("text_done_note");
                    m_info.message = m_dashboard.getText("text_usb_done_message");
                    m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = false;
                    break;
                // The buttons here are reboot, or cancel, which calls NavMedialessCancel before
                // closing the box.
                case mUpdateStatus.update_medialess_done:
                    m_info.title = m_dashboard.getText("text_done_note");
                    m_info.message = m_dashboard.getText("firmware_update_medialess_done_message");
                    m_info.button1.name = m_dashboard.getText("but_reboot");
                    m_info.button1.link = "javascript:external.NavReboot();";
                    m_info.show_button1 = true;
                    m_info.button2.name = m_dashboard.getText("but_cancel");
                    m_info.button2.link = "javascript:external.NavMedialessCancel();javascript:hideLightBox();";
                    m_info.show_button2 = true;
                    m_info.show_progessbar = false;
                    break;
				// OK both closes the box and reopens the update options, so another method can be
				// tried.
				case mUpdateStatus.update_medialess_failed:
                    m_info.title = m_dashboard.getText("text_please_note");
                    m_info.message = m_dashboard.getText("firmware_update_failed_message") + "</br></br>" + m_dashboard.getText("firmware_update_medialess_failed") ;
					m_info.button1.name = m_dashboard.getText("but_ok");
                    m_info.button1.link = "javascript:hideLightBox();javascript:external.NavShowFirmwareUpdateOptions();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = false;
                    m_info.show_progessbar = false;
                    break;
				// A warning shown before the file dialog; only its OK button goes on to
				// NavFWSelectFile, and Cancel just closes the box.
				case mUpdateStatus.update_from_file:
                    m_info.title = m_dashboard.getText("warning");
                    m_info.message = m_dashboard.getText("firmware_warning_select_file");
					m_info.button1.name = m_dashboard.getText("but_cancel");
                    m_info.button1.link = "javascript:hideLightBox();";
					m_info.button2.name = m_dashboard.getText("but_ok");
                    m_info.button2.link = "javascript:hideLightBox();external.NavFWSelectFile();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = true;
                    m_info.show_progessbar = false;
					break;
				case mUpdateStatus.update_from_file_done:
                    m_info.title = m_dashboard.getText("text_done_note");
                    m_info.message = m_dashboard.getText("firmware_update_done_message");
                    m_info.button1.name = m_dashboard.getText("but_shut_down_now");
                    m_info.button1.link = "javascript:external.NavFirmwareUpdateShutdown();";
                    m_info.button2.name = m_dashboard.getText("but_shut_down_later");
					m_info.button2.link = "javascript:hideLightBox();javascript:external.NavFirmwareUpdateLater();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = true;
                    m_info.show_progessbar = false;
                    break;
                // Same two shutdown buttons as a finished update, used when the registry key for
                // this device and revision is already set.
                case mUpdateStatus.update_already_update:
                    m_info.title = m_dashboard.getText("text_done_note");
                    m_info.message = m_dashboard.getText("firmware_update_already_update");
                    m_info.button1.name = m_dashboard.getText("but_shut_down_now");
                    m_info.button1.link = "javascript:external.NavFirmwareUpdateShutdown();";
                    m_info.button2.name = m_dashboard.getText("but_shut_down_later");
                    m_info.button2.link = "javascript:hideLightBox();javascript:external.NavFirmwareUpdateLater();";
                    m_info.show_button1 = true;
                    m_info.show_button2 = true;
                    m_info.show_progessbar = false;
                    break;
            }
            m_dashboard.getLightBoxInstance().show(m_info);
        }

        /// <summary>
        /// Returns the panel HTML from the resource template, or an empty string when the dashboard
        /// has no current firmware item. The callers' later Replace calls then act on an empty
        /// string and the panel ends up blank.
        /// </summary>
        private string buildMainHtml(bool bShowOptions)
        {
            string html = "";
			Dashboard.new_firmware_item item = new Dashboard.new_firmware_item();
			item.strReleaseNotes = "";
			if (m_dashboard.getCurrentFirmwareList(ref item))
            {
                html = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);            
                // All three conditions are needed for the update layout: a new flag, a non-empty
                // version string and at least one supported method. Otherwise the up-to-date title
                // and a check-for-updates button are used.
                if ( item.bIsNew && item.strVersion != String.Empty && !m_method_na )
                {
                    html = html.Replace("<TITLE/>", m_dashboard.getText("firmware_update_new"));
                    html = html.Replace("<VERSION/>", m_dashboard.getText("text_new_version") + ": " + item.strVersion);
                    html = html.Replace("<UPDATE_FIRMWARE/>", m_dashboard.getText("but_update_firmware"));
                    html = html.Replace("<BUTTON_LINK/>", "javascript:window.external.NavUpdateFirmwareFromWindows();");
                }
                else
                {
                    html = html.Replace("<TITLE/>", m_dashboard.getText("firmware_update_up_to_date"));
                    html = html.Replace("<UPDATE_FIRMWARE/>", m_dashboard.getText("but_check_for_updates"));
                    html = html.Replace("<BUTTON_LINK/>", "javascript: window.external.NavCheckFirmwareUpdates();");
                }
                // The release-notes link is filled only when notes text exists; it is passed to
                // NavUrl inside single quotes.
                if (item.strReleaseNotes != String.Empty)
                {
                    html = html.Replace("<RN_LINK/>", "javascript:external.NavUrl('" + item.strReleaseNotes + "');");
                    html = html.Replace("<VIEW_RN/>", m_dashboard.getText("but_view_release_notes"));
                }
            }
            return html;
        }

		/// <summary>
		/// True until the first showMain call completes. That first call always opens with options
		/// hidden, whatever it is passed.
		/// </summary>
		private bool m_first = true;
        /// <summary>
        /// Renders the collapsed panel, whose link shows the options. The method flags are
        /// refreshed first because buildMainHtml reads m_method_na.
        /// </summary>
        public void showMain(bool showOption)
        {
			if ( m_first )
				m_showOption = false;
			else
            	m_showOption = showOption;

            checkFFUSupport();

            string html = buildMainHtml(false);

			// The down-pointing icon and the "show more options" link mark the collapsed state;
			// showAllOptions and showManualOption swap in the up icon and the hide link.
			html = html.Replace("<ICON/>", "triangle_down_blue.png");
			html = html.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavShowFirmwareUpdateOptions();");
			html = html.Replace("<OPTIONS/>", m_dashboard.getText("but_show_more_options"));

            // The whole ToolsSubPanel is replaced. The tooltip is created after this because it
            // attaches to an element id inside the new markup.
            m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", html);
            m_dashboard.getTooltipsInstance().createTooltip("ffuWindowsTip", m_dashboard.getText("title_ffu_windows"), m_dashboard.getText("tooltip_ffu_windows"), 20, -24);
            
			m_first = false;
        }

        /// <summary>
        /// Resets every flag with m_method_na set true, then probes each method in turn. Any
        /// supported method sets its flag and clears m_method_na, so the first three probes can
        /// mark a method but never make m_method_na true again.
        /// </summary>
        private void checkFFUSupport()
        {
			m_method_fluf = false;
            m_method_medialess = false;
			m_method_iso = false;
            m_method_usb = false;
            m_method_na = true;

            // The USB check comes first because its model exclusion sets m_method_na back to true;
            // a later supported method then clears it again. Example: USB supported but the model
            // is listed, ISO supported → usb false, iso true, na false.
            if (NativeMethods.IsFFUSupport(NativeMethods.FFU_MTHOOD_TYPE.FFU_MTHOOD_USB))
            {
                m_method_usb = true;
                m_method_na = false;

				//Check DL List
				usbConfig DLConfiguration = m_dashboard.getCodeHelperInstance().getUsbConfig();
                if (null != DLConfiguration.model)
                {
                    for (int i = 0; i < DLConfiguration.model.Count; i++)
                    {
                        // Only entries whose disabled-row name is "FirmwareUpdate" count. The
                        // first such entry whose model text matches this device turns USB off and
                        // ends the search.
                        if (DLConfiguration.model[i].usbDisabledRow.name == "FirmwareUpdate")
                        {
                            if (m_dashboard.getCodeHelperInstance().checkModelString(DLConfiguration.model[i].model_Text))
                            {
                                m_method_usb = false;
                                m_method_na = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (NativeMethods.IsFFUSupport(NativeMethods.FFU_MTHOOD_TYPE.FFU_MTHOOD_FLUF))
            {
                m_method_fluf = true;
                m_method_na = false;
            }
			if (NativeMethods.IsFFUSupport(NativeMethods.FFU_MTHOOD_TYPE.FFU_MTHOOD_BZIMAGE))
            {
                m_method_medialess = true;
                m_method_na = false;
            }
            if (NativeMethods.IsFFUSupport(NativeMethods.FFU_MTHOOD_TYPE.FFU_MTHOOD_ISO))
            {
                m_method_iso = true;
                m_method_na = false;
            }
        }

        /// <summary>
        /// Expands the panel. With a new version and some method available, it lists every
        /// supported method; otherwise it offers only updating from a file. Nothing is drawn if the
        /// dashboard has no current firmware item. Tooltips are created after the markup exists,
        /// since they target ids such as ffuUSBTip inside it.
        /// </summary>
        public void showOptions()
        {
            m_showOption = true;
			Dashboard.new_firmware_item item = new Dashboard.new_firmware_item();
			if (m_dashboard.getCurrentFirmwareList(ref item))
            {
                checkFFUSupport();
                if ( item.bIsNew && item.strVersion != String.Empty && !m_method_na )
                {
                    showAllOptions();
                    if (m_method_usb)
                        m_dashboard.getTooltipsInstance().createTooltip("ffuUSBTip", m_dashboard.getText("title_ffu_usb"), m_dashboard.getText("tooltip_ffu_usb"), 20, -24);
                    if (m_method_iso)
                        m_dashboard.getTooltipsInstance().createTooltip("ffuISOTip", m_dashboard.getText("title_ffu_iso"), m_dashboard.getText("tooltip_ffu_iso"), 20, -24);
                }
                else
                {
                    showManualOption();
                }
                // The Windows and file tooltips are created in both branches, after whichever
                // layout was injected.
                m_dashboard.getTooltipsInstance().createTooltip("ffuWindowsTip", m_dashboard.getText("title_ffu_windows"), m_dashboard.getText("tooltip_ffu_windows"), 20, -24);
                m_dashboard.getTooltipsInstance().createTooltip("ffuFileTip", m_dashboard.getText("title_ffu_file"), m_dashboard.getText("tooltip_ffu_file"), 20, -24);
            }
        }

        /// <summary>
        /// Re-reads the drive count and redraws the expanded options, so the drop-down reflects
        /// drives plugged in since the last call.
        /// </summary>
        public void refreshUsbDrives()
        {
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            showOptions();
        }


        /// <summary>
        /// Wrapper for the expanded options; &lt;OPTIONS/&gt; takes the method fragments and
        /// &lt;TOOLTIPS/&gt; takes the matching tooltip divs.
        /// </summary>
        private string m_options = "<div id='FirmwareUpdateOptions' class='firmwareUpdateOptions'><div class='hline1'></div><OPTIONS/></div><TOOLTIPS/>";

        /// <summary>
        /// USB fragment. The create button's class is chosen by drive count, and the select's
        /// onchange calls changeButton with the chosen value; the refresh link calls
        /// NavRefreshUsbDrives.
        /// </summary>
        private string m_option_usb     = "<div class='firmwareUpdateUSBIcon'></div><div class='firmwareUpdateUSBTitle'><USB_DRIVE/></div><div class='firmwareUpdateUSB'><a id='UpdateFirmwareUSB' href=\"javascript:updateFirmwareUsbDrive();\" class='<CREATE_USB_BUTTON_CLASS/>'><CREATE_USB_DRIVE/></a></div><div id='SelectUsbDrive' class='selectUsbDrive'><form name='createBootForm'><select id='usbdrive' name='usbdrive' onchange=\"javascript:changeButton('UpdateFirmwareUSB',this.value);\" style='width: 240px;'><SELECT_USB_DRIVES_OPTION/><SELECT_USB_DRIVES_LIST/></select></form></div><div class='refreshUsbDrive' id='RefreshUsbDrive'><a class='refreshUsbDriveButton' onClick=\"javascript:window.external.NavRefreshUsbDrives();\"></a></div><div class='hline2'></div>";

        private string m_option_iso     = "<div class='firmwareUpdateCDIcon'></div><div class='firmwareUpdateCDTitle'><ISO_FILE/></div><div class='firmwareUpdateCD'><a href=\"javascript:updateFirmwareIsoFile();\" class='linkButton'><DOWNLOAD_ISO/></a></div><div class='hline3'></div>";
        private string m_option_file    = "<div class='firmwareUpdateFileIcon2'></div><div class='firmwareUpdateFileTitle2'><FROM_FILE/></div><div class='firmwareUpdateFile2'><a href=\"javascript:window.external.NavUpdateFirmwareFromFile();\" class='linkButton'><UPDATE_FROM_FILE/></a></div>";
        private string m_option_file_only = "<div class='firmwareUpdateFileIcon1'></div><div class='firmwareUpdateFileTitle1'><FROM_FILE/></div><div class='firmwareUpdateFile1'><a href=\"javascript:window.external.NavUpdateFirmwareFromFile();\" class='linkButton'><UPDATE_FROM_FILE/></a></div></div>";

        /// <summary>
        /// Tooltip anchors whose ids match the createTooltip calls in showOptions and showMain.
        /// </summary>
        private string m_tooltip_usb    = "<div id='ffuUSBTip' class='FfuUSBTip'></div>";
        private string m_tooltip_iso    = "<div id='ffuISOTip' class='FfuISOTip'></div>";
        private string m_tooltip_file   = "<div id='ffuFileTip' class='FfuFileTip2'></div>";
        private string m_tooltip_file_only = "<div id='ffuFileTip' class='FfuFileTip1'></div>";

        private string m_radio_usb_html=    "<input name='targetSystemFFU' type='radio' id='<ID/>' <CHECKED/>/><label><NAME/></label>";
        private string m_radio_cd_html=     "<input name='targetSystemCD' type='radio' id='<ID/>' <CHECKED/>/><label><NAME/></label>";

        /// <summary>
        /// Builds the expanded panel: the main HTML with the up icon and hide link, followed by the
        /// wrapper filled with the USB, ISO and file fragments for the supported methods. The file
        /// option is always present. Its fragment and tooltip class differ depending on whether it
        /// is alone.
        /// </summary>
        public void showAllOptions()
        {
            string itemHtml, olist = "";
            string html = buildMainHtml(true);
            string options;
            string tooltips;
            string fileAction;
            string usbAction = "";
            string isoAction = "";

            html = html.Replace("<ICON/>", "triangle_up_blue.png");
            html = html.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavHideFirmwareUpdateOptions();");
			html = html.Replace("<OPTIONS/>", m_dashboard.getText("but_hide_options"));

			StringBuilder sb = new StringBuilder(html);
			
			options = m_options;
            tooltips = "";

            if (m_method_usb)
            {
                //Add option USB
                usbAction = m_option_usb;
                usbAction = usbAction.Replace("<USB_DRIVE/>", m_dashboard.getText("firmware_update_create_usb_drive"));
                usbAction = usbAction.Replace("<CREATE_USB_DRIVE/>", m_dashboard.getText("but_create_usb_drive"));
                
                if (m_total_usb_drives > 0)
                {
                    // With exactly one drive it is listed by itself with no placeholder, and the
                    // create button starts enabled.
                    if (m_total_usb_drives == 1)
                    {
                        olist = m_usb_drives_item;
                        olist = olist.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[0].number.ToString());
                        olist = olist.Replace("<NAME/>", m_dashboard.m_usb_drives_list[0].name);

                        usbAction = usbAction.Replace("<SELECT_USB_DRIVES_OPTION/>", "");
                        usbAction = usbAction.Replace("<CREATE_USB_BUTTON_CLASS/>", "linkButton");
                    }
                    else
                    {
                        // With two or more drives the placeholder is listed first and preselected,
                        // and the button starts disabled until the page's changeButton reacts to a
                        // selection. Example: 3 drives give the placeholder plus entries for list
                        // indexes 0, 1 and 2.
                        usbAction = usbAction.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                        usbAction = usbAction.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                        usbAction = usbAction.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_usb_drive"));
                        for (int i = 0; i < m_total_usb_drives; i++)
                        {
                            itemHtml = m_usb_drives_item;
                            itemHtml = itemHtml.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[i].number.ToString());
                            itemHtml = itemHtml.Replace("<NAME/>", m_dashboard.m_usb_drives_list[i].name);

                            olist = olist + itemHtml;
                        }
                    }

                    usbAction = usbAction.Replace("<SELECT_USB_DRIVES_LIST/>", olist);
                }
                else
                {
                    // With no drives, only the placeholder is shown, worded for no drive, and the
                    // button stays disabled.
                    usbAction = usbAction.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                    usbAction = usbAction.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                    usbAction = usbAction.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_no_usb_drive"));
                }
                tooltips = m_tooltip_usb;
            }
            if (m_method_iso)
            {
                //Add option ISO
                isoAction = m_option_iso;
                isoAction = isoAction.Replace("<ISO_FILE/>", m_dashboard.getText("firmware_update_iso_file"));
                isoAction = isoAction.Replace("<DOWNLOAD_ISO/>", m_dashboard.getText("but_download_iso"));
                tooltips = tooltips + m_tooltip_iso;
            }

            // When USB or ISO is present the file option follows them in the list; otherwise the
            // stand-alone file fragment and its tooltip are used instead.
            if (m_method_usb || m_method_iso)
            {
                //Update from file

                fileAction = m_option_file;
                fileAction = fileAction.Replace("<FROM_FILE/>", m_dashboard.getText("firmware_update_from_file"));
                fileAction = fileAction.Replace("<UPDATE_FROM_FILE/>", m_dashboard.getText("but_update_from_file"));

                options = options.Replace("<OPTIONS/>", usbAction + isoAction + fileAction);
                tooltips = tooltips + m_tooltip_file;
            }
            else
            {
                //Update from file
                fileAction = m_option_file_only;
                fileAction = fileAction.Replace("<FROM_FILE/>", m_dashboard.getText("firmware_update_from_file"));
                fileAction = fileAction.Replace("<UPDATE_FROM_FILE/>", m_dashboard.getText("but_update_from_file"));
                options = options.Replace("<OPTIONS/>", fileAction);
                tooltips = m_tooltip_file_only;
            }
            options = options.Replace("<TOOLTIPS/>", tooltips);
            // The options markup goes after the main HTML, and the whole panel replaces
            // ToolsSubPanel in one call.
            sb.Append(options);
            m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", sb.ToString());
        }

        /// <summary>
        /// Expanded panel for when no new version or no method is available. It shows the main HTML
        /// followed by the stand-alone file option, without the method checks showAllOptions makes.
        /// </summary>
        public void showManualOption()
        {
            string options = "";
            string html = buildMainHtml(true);
            string fileAction;

            html = html.Replace("<ICON/>", "triangle_up_blue.png");
            html = html.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavHideFirmwareUpdateOptions();");
            html = html.Replace("<OPTIONS/>", m_dashboard.getText("but_hide_options"));

            // Update from file
            options = html;

            fileAction = m_option_file_only;
            fileAction = fileAction.Replace("<FROM_FILE/>", m_dashboard.getText("firmware_update_from_file"));
            fileAction = fileAction.Replace("<UPDATE_FROM_FILE/>", m_dashboard.getText("but_update_from_file"));

            html = m_options;

            html = html.Replace("<OPTIONS/>", fileAction);
            html = html.Replace("<TOOLTIPS/>", m_tooltip_file_only);
            options += html;

            m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", options);
        }
        
        /// <summary>
        /// Collapsing reuses showMain with options off; after the first call, m_showOption follows
        /// the argument.
        /// </summary>
        public void hideOptions()
        {
            showMain(false);
        }
        
        /// <summary>
        /// Progress box for the version check. It shows the box, then moves the bar from 0 to 100
        /// every 100 ms, about 10 s per pass. If a check is still running when i reaches 100, i is
        /// set to 1, so the bar starts another pass; it exits only at 100 after
        /// m_checking_for_updates has been cleared.
        /// </summary>
        private void showProgressThread()
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("text_checking_for_updates");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;
            
            m_dashboard.getLightBoxInstance().show(m_info);

            for(int i = 0; i <= 100; ++i )
            {
                Thread.Sleep(100);
                if (i == 100)
                {
                    if ( m_checking_for_updates )
                        i = 1;
                }
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
            }
        }

        /// <summary>
        /// Checks the connection to the list URL, asks for a firmware update, and on a new version
        /// stores the item and redraws the main panel. On success it waits 10 s before showing the
        /// result box, about one pass of the progress bar. A failure shows an error box instead,
        /// and every path clears m_checking_for_updates, which lets the progress thread exit.
        /// </summary>
        private void checkThread()
        {
            string url_fail_str = "";
            m_is_new_version = false;

			// An empty failure string gets a fixed error id; a non-empty one is shown as a
			// connection error for that URL.
			if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(m_dashboard.getApplicationUpdateInstance().getListaUrl(), ref url_fail_str))
            {
                Dashboard.new_firmware_item item = new Dashboard.new_firmware_item();
                item.strVersion = "";
                item.strReleaseNotes = "";
				try
				{
                    item.bIsNew = m_dashboard.getSanMiddleInstance().FirmwareUpdateCheck(ref item.strVersion, ref item.strReleaseNotes);	
                    if (item.bIsNew)
                    {
                        // The item must be stored before showMain, since buildMainHtml reads the
                        // dashboard's current firmware item to draw the "new" layout.
                        m_dashboard.setCurrentFirmwareList(item);
                        showMain(m_showOption);
                        m_is_new_version = true;
                    }
                    // The result box is shown whether or not a new version was found; only an
                    // exception skips it.
                    Thread.Sleep(10000);
                    showLightBox(mUpdateStatus.checking_result);
				}
				catch (Exception) 
				{ 
					m_checking_for_updates = false;
					m_dashboard.getErrorsInstance().show((int)Errors.Id.SELLETOR_API_FAILED);
				}
            }
            else
            {
                m_checking_for_updates = false;

                if (url_fail_str == String.Empty)
                {
                    m_dashboard.getErrorsInstance().show((int)Errors.Id.FAILED_CONNECT_RESOURCE_COMPATIBILITY);
                }
                else
                {
                    m_dashboard.getErrorsInstance().showConnectionError(url_fail_str);
                }
            }
			m_checking_for_updates = false;
        }

        /// <summary>
        /// Starts a check unless one is running. The progress thread starts first and the check
        /// thread half a second later, so the progress box is up before the check runs; both
        /// threads write the shared m_info.
        /// </summary>
        public void check()
        {
            if (!m_checking_for_updates)
            {
                m_checking_for_updates = true;

                Thread ShowProgress_ = new Thread(delegate()
                {
                    showProgressThread();
                });
                ShowProgress_.Start();	

                Thread.Sleep(500);

                Thread Check_ = new Thread(delegate()
                {
                    checkThread();
                });
                Check_.Start();
            }
        }

		/// <summary>
		/// The install methods: showDisclaimer picks the Proceed link by them, and downloadFwThread
		/// the progress box by the one passed through RunWorkerAsync.
		/// </summary>
		private enum methods
		{
			inWindows,
            medialess,
			usbDrive,
			isoFile,
			fromFile
		}
		
        /// <summary>
        /// Shows the shared confirmation box. Only the Proceed link depends on the method; Cancel
        /// always just closes the box. A method with no case here, such as medialess, keeps
        /// whatever Proceed link m_info already held.
        /// </summary>
        private void showDisclaimer(methods method )
        {
            m_info.title = m_dashboard.getText("text_please_note");
            m_info.message = m_dashboard.getText("firmware_update_disclaimer_message");
            m_info.button1.name = m_dashboard.getText("but_proceed");
			switch(method)
			{
                case methods.fromFile:
                    m_info.button1.link = "javascript:external.NavProceedFirmwareUpdateFromFile();";
                    break;
				case methods.inWindows:
                    // When neither FLUF nor medialess is supported, Proceed opens the options,
                    // where the USB and ISO methods are. FLUF takes priority when both are
                    // supported.
                    if (m_method_fluf)
					    m_info.button1.link = "javascript:external.NavProceedFirmwareUpdateFromWindows();";
                    else if (m_method_medialess)
                        m_info.button1.link = "javascript:external.NavProceedFirmwareUpdateMedialess();";
                    else
                        m_info.button1.link = "javascript:hideLightBox();javascript:external.NavShowFirmwareUpdateOptions();";
					break;
				case methods.isoFile:
                    m_info.button1.link = "javascript:external.NavProceedFirmwareUpdateIsoFile();";
					break;
				case methods.usbDrive:
                    m_info.button1.link = "javascript:external.NavProceedFirmwareUpdateUsbDrive();";
					break;
            }
            m_info.show_button1 = true;
            m_info.button2.name = m_dashboard.getText("but_cancel");
            m_info.button2.link = "javascript:hideLightBox();";
            m_info.show_button2 = true;
            m_info.show_progessbar = false;

            m_dashboard.getLightBoxInstance().show(m_info);
        }
        /// <summary>
        /// Asks for a destination folder and, on OK, stores it and shows the ISO confirmation. A
        /// cancelled dialog changes nothing.
        /// </summary>
        public void isoFile()
        {
            System.Windows.Forms.FolderBrowserDialog openFile = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = openFile.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                m_iso_file_folder = openFile.SelectedPath;
                showDisclaimer(methods.isoFile);
            }
            
        }

        /// <summary>
        /// Stores the drive number chosen on the page before confirmation, since createUsbThread
        /// reads it only after the download.
        /// </summary>
        public void usbDrives(int iUsbDrive)
        {
            m_usb_drive_selected = iUsbDrive;
            showDisclaimer(methods.usbDrive);
        }

        public void usbNotValid()
        {
            showLightBox(mUpdateStatus.usb_not_valid);
        }
        
		/// <summary>
		/// Skips the confirmation when the registry key for this device's serial and revision is
		/// already set, and shows the shutdown box instead.
		/// </summary>
		public void inWindows()
        {
            if (checkIfAlreadyUpdate())
            {
                showLightBox(mUpdateStatus.update_already_update);
                return;
            }

            showDisclaimer(methods.inWindows);
        }

        /// <summary>
        /// Shared by all four download paths. It returns false after showing the same errors as
        /// checkThread, so callers simply do nothing more.
        /// </summary>
        private bool checkInternet()
        {
            string url_fail_str = "";

			if (m_dashboard.getCodeHelperInstance().IsConnectionAvailable(m_dashboard.getApplicationUpdateInstance().getListaUrl(), ref url_fail_str))
            {
                return true;
            }
            else
            {
                if (url_fail_str == String.Empty)
                {
                    m_dashboard.getErrorsInstance().show((int)Errors.Id.FAILED_CONNECT_RESOURCE_COMPATIBILITY);
                }
                else
                {
                     m_dashboard.getErrorsInstance().showConnectionError(url_fail_str);
                }
                return false;
            }
        }

        /// <summary>
        /// Same already-updated check as inWindows, then the warning box whose OK leads on to
        /// selectFile.
        /// </summary>
        public void fromFile()
        {
            if (checkIfAlreadyUpdate())
            {
                showLightBox(mUpdateStatus.update_already_update);
                return;
            }

            showLightBox(mUpdateStatus.update_from_file);
        }

        /// <summary>
        /// Picks a .flu, .fluf or .vic file. The stored path is cleared before the result is
        /// checked, so a cancelled dialog leaves it empty and shows no confirmation.
        /// </summary>
        public void selectFile()
        {
			OpenFileDialog openFile = new OpenFileDialog();
			openFile.RestoreDirectory = true;
			openFile.Filter = @"FLU Files (*.flu,*.fluf,*.vic)|*.flu;*.fluf;*.vic";
			openFile.Title = "Select a FLUF file";

			DialogResult result = openFile.ShowDialog();
			m_manual_fluf_file = "";
			if (result == DialogResult.OK)
			{
                m_manual_fluf_file = openFile.FileName;
				showDisclaimer(methods.fromFile);
			}
		}

        /// <summary>
        /// The download runs on a BackgroundWorker. Its completion handler (createUsb here) gets
        /// the download result, and the method enum passed as the argument picks the progress box.
        /// </summary>
        public void proceedUsbDrive()
        {
            if (checkInternet())
            {
			    BackgroundWorker updateFwWorker = new BackgroundWorker();
		        updateFwWorker.DoWork += new DoWorkEventHandler(downloadFwThread);
		        updateFwWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(createUsb);
                
                updateFwWorker.RunWorkerAsync(methods.usbDrive);
            }
        }

        /// <summary>
        /// Same download as proceedUsbDrive, with createIso run afterward.
        /// </summary>
        public void proceedIsoFile()
        {
            if (checkInternet())
            {
			    BackgroundWorker updateFwWorker = new BackgroundWorker();
		        updateFwWorker.DoWork += new DoWorkEventHandler(downloadFwThread);
		        updateFwWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(createIso);
                
                updateFwWorker.RunWorkerAsync(methods.isoFile);
            }
        }

        /// <summary>
        /// Same download, with updateFw run afterward.
        /// </summary>
        public void proceedInWindows()
        {
            if (checkInternet())
            {
                BackgroundWorker updateFwWorker = new BackgroundWorker();
                updateFwWorker.DoWork += new DoWorkEventHandler(downloadFwThread);
                updateFwWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateFw);

                updateFwWorker.RunWorkerAsync(methods.inWindows);
            }
        }
		
		/// <summary>
		/// Same download, with updateMedialess run afterward.
		/// </summary>
		public void proceedMedialess()
        {
            if (checkInternet())
            {
                BackgroundWorker updateFwWorker = new BackgroundWorker();
                updateFwWorker.DoWork += new DoWorkEventHandler(downloadFwThread);
                updateFwWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateMedialess);

                updateFwWorker.RunWorkerAsync(methods.medialess);
            }
        }

        /// <summary>
        /// Worker body. It shows the method's progress box, downloads the current version into the
        /// output folder, and returns the status through e.Result, where 0 means success. Without a
        /// current item, or if the download throws, the result stays 1; the throw also shows error
        /// 103 first, and the completion handler then shows the code.
        /// </summary>
        public void downloadFwThread(object sender, DoWorkEventArgs e)
        {
			int result = 1;

			Dashboard.new_firmware_item item = new Dashboard.new_firmware_item();
			if (m_dashboard.getCurrentFirmwareList(ref item))
				{
					// The argument is the method passed to RunWorkerAsync. Any method other than
					// inWindows, medialess or isoFile falls through to the USB progress box.
					methods method = (methods)e.Argument;
					if ( method == methods.inWindows || method == methods.medialess )
						showLightBox(mUpdateStatus.update_win);
					else if ( method == methods.isoFile )
						showLightBox(mUpdateStatus.create_iso);
					else 
						showLightBox(mUpdateStatus.create_usb);
					
					// Plain concatenation. Example: an output folder "C:\out\" and version "2.1"
					// give "C:\out\2.1.flu".
					m_windows_fluf_file = m_output_folder + item.strVersion + ".flu";
					try
					{
                        // updateProgressDownload is the callback; it fills the first half of the
                        // bar.
                        result = m_dashboard.getSanMiddleInstance().DownloadFirmware(m_windows_fluf_file, updateProgressDownload);
                    }
					catch (Exception)
                    { m_dashboard.getErrorsInstance().show(103); }
				}
				e.Result = result;
        }

        /// <summary>
        /// Runs when the download worker finishes; a non-zero result is shown as an error. On
        /// success it starts the ISO build and, beside it, a timed thread that walks the bar from
        /// 50 to 100. The bar movement does not follow the build's real progress.
        /// </summary>
        public void createIso(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((int)e.Result == 0)
            {
                Thread Update_ = new Thread(delegate()
                {
                    createIsoThread();
                });
                Update_.Start();

                int iStart = 50;
                int iEnd = 100;
                Thread ShowProgress_ = new Thread(delegate()
                {
                    showProgressThread(iStart, iEnd);
                });
                ShowProgress_.Start();	


            }
            else
            {
                m_dashboard.getErrorsInstance().show((int)e.Result);
            }
        }

        /// <summary>
        /// Same pattern as createIso, with the USB build thread.
        /// </summary>
        public void createUsb(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((int)e.Result == 0)
            {
                Thread Update_ = new Thread(delegate()
                {
                    createUsbThread();
                });
                Update_.Start();

                int iStart = 50;
                int iEnd = 100;
                Thread ShowProgress_ = new Thread(delegate()
                {
                    showProgressThread(iStart, iEnd);
                });
                ShowProgress_.Start();	

            }
            else
            {
                m_dashboard.getErrorsInstance().show((int)e.Result);
            }
        }
        
        /// <summary>
        /// Unlike the ISO and USB paths, no timed bar thread is started here. The bar's second half
        /// and the done box come from updateProgressInWin.
        /// </summary>
        public void updateFw(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((int)e.Result == 0)
            {
                Thread Update_ = new Thread(delegate()
                {
                    updateFwThread();
                });
                Update_.Start();
            }
            else
            {
                m_dashboard.getErrorsInstance().show((int)e.Result);
            }
        }
		
		/// <summary>
		/// Same pattern as createIso, with the medialess thread; that thread picks the done or
		/// failed box itself.
		/// </summary>
		public void updateMedialess(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((int)e.Result == 0)
            {
                Thread Update_ = new Thread(delegate()
                {
                    updateMedialessThread();
                });
                Update_.Start();

                int iStart = 50;
                int iEnd = 100;
                Thread ShowProgress_ = new Thread(delegate()
                {
                    showProgressThread(iStart, iEnd);
                });
                ShowProgress_.Start();	
            }
            else
            {
                m_dashboard.getErrorsInstance().show((int)e.Result);
            }
        }
		
		/// <summary>
		/// Writes the image from the downloaded file. Example: folder "D:\images" and version "2.1"
		/// give "D:\images\2.1.iso". An exception becomes the failed status, and any non-zero
		/// status is shown as an error instead of the done box.
		/// </summary>
		public void createIsoThread()
        {
			Dashboard.new_firmware_item item = new Dashboard.new_firmware_item();
			if (m_dashboard.getCurrentFirmwareList(ref item))
				{
					string iso_file = m_iso_file_folder + "\\" + item.strVersion + ".iso";
					int result = 0;
					try
					{
                        result = m_dashboard.getSanMiddleInstance().CreateISOImage(iso_file, m_windows_fluf_file);
                    }
					catch (Exception)
                    {
                        result = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
                    }
					if (result != 0)
                    {
                        m_dashboard.getErrorsInstance().show(result);
                        return;
                    }
					showLightBox(mUpdateStatus.create_iso_done);				
				}
        }

        /// <summary>
        /// Builds a bootable USB drive from the downloaded file on the drive stored by usbDrives.
        /// Exceptions become the failed status; on success the done box replaces the progress box.
        /// </summary>
        public void createUsbThread()
        {
			int result = 0;
			try
			{
                result = m_dashboard.getSanMiddleInstance().CreateUSBBootFFU(m_usb_drive_selected, m_windows_fluf_file);
            }
			catch (Exception)
            {
                result = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }
			if (result != 0)
            {		
                m_dashboard.getErrorsInstance().show(result);
                return;
            }
            showLightBox(mUpdateStatus.create_usb_done);				
        }

        /// <summary>
        /// Steps the bar from iStart to iEnd every 60 ms. Example: 50 to 100 is 51 steps, about 3
        /// s.
        /// </summary>
        public void showProgressThread(int iStart, int iEnd)
        {
            for (int i = iStart; i <= iEnd; ++i)
            {
                Thread.Sleep(60);
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 1);
            }
        }

        /// <summary>
        /// Installs the downloaded file. Only a non-zero return or an exception is handled here;
        /// progress and the done box come through updateProgressInWin.
        /// </summary>
        public void updateFwThread()
        {
			int result = 0;
			try
			{
                result = m_dashboard.getSanMiddleInstance().UpdateFirmwareInWindows(m_windows_fluf_file, updateProgressInWin);
            }
			catch (Exception)
            {
                result = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }
			if (result != 0)
            {
                m_dashboard.getErrorsInstance().show(result);
            }
        }

		/// <summary>
		/// A fresh 128-character buffer is created for each run and filled by the update call, so
		/// cancelMedialess always refers to the latest run. Any non-zero result or exception shows
		/// the failed box, which leads back to the options.
		/// </summary>
		public void updateMedialessThread()
        {
			int result = 0;
			m_uuid = new StringBuilder(128);
			try
			{
                result = m_dashboard.getSanMiddleInstance().UpdateFirmwareMediaLess(m_windows_fluf_file, m_uuid);
            }
			catch (Exception)
            {
                result = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }
			if (result != 0)
				showLightBox(mUpdateStatus.update_medialess_failed);
			else
			{
				showLightBox(mUpdateStatus.update_medialess_done);
			}
        }

		/// <summary>
		/// Does nothing until updateMedialessThread has created the buffer.
		/// </summary>
		public void cancelMedialess()
		{
			if (m_uuid != null )
				m_dashboard.cleanMedialess(m_uuid.ToString());
		}

        /// <summary>
        /// Download callback. Only status 4 with percent up to 100 moves the bar, scaled to its
        /// first half. Example: 60 percent draws 30.
        /// </summary>
        public void updateProgressDownload(int result, int percent)
        {
            if (result == 4 && percent <= 100)
            {
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", percent/2, 1);   
            }
        }

        /// <summary>
        /// In-Windows install callback. Under 100 percent it draws the second half of the bar, for
        /// example 40 percent → 50 + 20 = 70. At exactly 100 it shows the done box. Above 100 it
        /// shows Errors.Id.UPDATE_FW_SUCCESS, and any status other than 4 is shown as an error
        /// code.
        /// </summary>
        public void updateProgressInWin(int result, int percent)
        {
            if (result == 4)
            {
                if (percent < 100)
                {
					int p = 50 + percent / 2;
                    m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", p, 1);   
                }
                else if (percent == 100)
                {
                    showLightBox(mUpdateStatus.update_win_done);
                }
				else
					m_dashboard.getErrorsInstance().show((int)Errors.Id.UPDATE_FW_SUCCESS);
            }
            else
            {
				m_dashboard.getErrorsInstance().show(result);
            }
        }

        /// <summary>
        /// Runs the install from the chosen file on a new thread and returns at once.
        /// </summary>
        public void proceedFromFile()
        {
            Thread ProceedFromFile = new Thread(delegate()
            {
                proceedFromFileThread();
            });
            ProceedFromFile.Start();	
        }

        /// <summary>
        /// Shows the progress box, then installs from m_manual_fluf_file with
        /// updateProgressFromFile as the callback. There is no download first, so the bar uses the
        /// full 0 to 99 range.
        /// </summary>
        public void proceedFromFileThread()
        {
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.message = m_dashboard.getText("firmware_update_updating_message");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;
            
            m_dashboard.getLightBoxInstance().show(m_info);
            
			int result = 0;
			try
			{
                result = m_dashboard.getSanMiddleInstance().UpdateFirmwareInWindows(m_manual_fluf_file, updateProgressFromFile);
            }
			catch (Exception)
            {
                result = (int)NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }
			if (result != 0)
            {
                m_dashboard.getErrorsInstance().show(result);
            }
        }

        /// <summary>
        /// Same rules as updateProgressInWin, except that percent is drawn unscaled and 100 shows
        /// the from-file done box.
        /// </summary>
        public void updateProgressFromFile(int result, int percent)
        {
            if (result == 4)
            {
                if ( percent < 100 )
                {
                    m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", percent, 1);   
                }
                else if (percent == 100)
                {
                    showLightBox(mUpdateStatus.update_from_file_done);
                }
				else
					m_dashboard.getErrorsInstance().show((int)Errors.Id.UPDATE_FW_SUCCESS);
            }
            else
            {
				m_dashboard.getErrorsInstance().show(result);
            }
        }

        /// <summary>
        /// Registry name for the selected device. Example: serial "ABC" gives "fw_ABC".
        /// </summary>
        private string getCurrentUpdateLaterName()
        {
            return "fw_" + m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.Serial_Num;
        }

        /// <summary>
        /// Adds the firmware revision. Example: "fw_ABC_1.0". A device reporting a different
        /// revision gets a different key, which is not yet set.
        /// </summary>
        private string getCurrentUpdateLaterKey()
        {
            return getCurrentUpdateLaterName() + "_" + m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.FW_Rev;
        }


        /// <summary>
        /// Marks this device and revision as updated but awaiting shutdown; inWindows and fromFile
        /// then skip straight to the shutdown box.
        /// </summary>
        public void updateLater()
        {
            m_dashboard.getRegHelperInstance().SetBoolValueKey(getCurrentUpdateLaterKey(), true);
        }

        private bool checkIfAlreadyUpdate()
        {
            return m_dashboard.getRegHelperInstance().GetBoolValueKey(getCurrentUpdateLaterKey());
        }

        /// <summary>
        /// Clears the key for this device and revision, if set, before asking the dashboard to shut
        /// down.
        /// </summary>
        public void shutdownNow()
        {
		    if (checkIfAlreadyUpdate())
         	   m_dashboard.getRegHelperInstance().DeleteBoolKey(getCurrentUpdateLaterKey());

		    m_dashboard.Shutdown();
	    }
    }
}
