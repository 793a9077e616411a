/*
 * Builds an HTML help panel that lists the detected USB drives and, on request, writes two
 * embedded resources (a README and a registry file) into a folder named after the application on
 * the chosen drive. init must run first, because it caches the dashboard and the drive count that
 * every other method uses. showMain fills the template's placeholders and pushes the result into
 * the "HelpSubPanel" element. usbDrives starts two threads: one copies the files and reports the
 * outcome in a lightbox, and the other animates the progress bar for about five seconds.
 */
using System;
using System.IO;
using System.Management;
using System.Threading;
using Ionic.Zip;

namespace ObtaRa
{
    public class CHelpDisableEdrive
    {        
        ////////////
        /// Main ///
        ////////////
        const string m_resource_html = "help_disable_edrive.html";
        /// <summary>
        /// The cached drive count serves as the loop bound over the dashboard's drive list, and it
        /// changes only when init or refreshUsbDrives runs again.
        /// </summary>
        public void init(Dashboard mainForm) 
        {              
            m_dashboard = mainForm;
            
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();            
            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();            
        }

        public void showMain() 
        {
            string html_usb_drives_item = "";
            // Placeholders are plain text tokens replaced one by one, so a token missing from the
            // template is simply left unchanged.
            string html = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            html = html.Replace("<TITLE/>", m_dashboard.getText("text_disable_edrive"));
            html = html.Replace("<CREATE_USB_DRIVE/>", m_dashboard.getText("but_create_usb_drive"));

            // With one drive, the list holds just that drive and the button class is linkButton.
            // With several drives, or none, a preselected prompt option is added and the button
            // class is disabledButton. For example, drives numbered 1 and 2 give the prompt option
            // followed by two options.
            if (m_total_usb_drives > 0)
            {
                //at least 1 USB drive
                if (m_total_usb_drives == 1)
                {
                    //only 1 USB drive
                    html_usb_drives_item = m_usb_drives_item;
                    html_usb_drives_item = html_usb_drives_item.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[0].number.ToString());
                    html_usb_drives_item = html_usb_drives_item.Replace("<NAME/>", m_dashboard.m_usb_drives_list[0].name);
                    html = html.Replace("<SELECT_USB_DRIVES_OPTION/>", "");
                    html = html.Replace("<CREATE_USB_BUTTON_CLASS/>", "linkButton");
                }
                else
                {
                    //more than 1 USB drive
                    html = html.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                    html = html.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                    html = html.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_usb_drive"));

                    // The cached count bounds this loop, so m_usb_drives_list must have at least
                    // that many entries.
                    for (int idx = 0; idx < m_total_usb_drives; idx++)
                    {
                        string html_usb_drives_item_temp;
                        html_usb_drives_item_temp = m_usb_drives_item;
                        html_usb_drives_item_temp = html_usb_drives_item_temp.Replace("<NUMBER/>", m_dashboard.m_usb_drives_list[idx].number.ToString());
                        html_usb_drives_item_temp = html_usb_drives_item_temp.Replace("<NAME/>", m_dashboard.m_usb_drives_list[idx].name);
                        html_usb_drives_item += html_usb_drives_item_temp;
                    }
                }
                html = html.Replace("<SELECT_USB_DRIVES_LIST/>", html_usb_drives_item);
            }
            else
            {
                //no USB drives
                html = html.Replace("<CREATE_USB_BUTTON_CLASS/>", "disabledButton");
                html = html.Replace("<SELECT_USB_DRIVES_OPTION/>", m_usb_drives_option);
                html = html.Replace("<SELECT_USB_DRIVE/>", m_dashboard.getText("text_select_no_usb_drive"));
            }

            m_dashboard.getJavascriptInstance().PutInnerJS("HelpSubPanel", html);
        }

        public void refreshUsbDrives()
        {
            m_total_usb_drives = m_dashboard.getUsbDrivesInstance().getUSBDrives();
            showMain();
        }

        public void usbDrives(int iUsbDrive) {
            // The guard lets only one copy run at a time, and it is set before the threads start
            // so that a second call made in the meantime does nothing.
            if (!m_disable_edrive_usb)
            {
                m_usb_drive_selected = iUsbDrive;
                m_disable_edrive_usb = true;

                Thread proceed_usb_drive_thread = new Thread(() => proceedUsbDriveThread());
                proceed_usb_drive_thread.Start();

                Thread show_progress_thread = new Thread(() => showProgressThread());
                show_progress_thread.Start();
            }
        }

        /// <summary>
        /// Shows a notice lightbox whose only button, OK, closes it.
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
        
        private void proceedUsbDriveThread()
        {            
            bool success = false;            

            // The selection is matched by the drive's number, not by its position in the list.
            for (int idx = 0; idx < m_total_usb_drives; idx++) {
                if (m_usb_drive_selected == m_dashboard.m_usb_drives_list[idx].number) {
                    // The drive letter is the name up to and including the first colon, so "E:
                    // USB" gives "E:". A name with no colon gives an empty string, which
                    // Directory.Exists rejects, so the result is failure.
                    string usb_drive_letter = m_dashboard.m_usb_drives_list[idx].name.Substring(0, m_dashboard.m_usb_drives_list[idx].name.IndexOf(":") + 1);
                    if (!Directory.Exists(usb_drive_letter)) {
                        break;  //drive not found
                    }
                    // With drive E: this gives "E:\" followed by the application name.
                    m_usb_directory = usb_drive_letter+ "\\" + m_dashboard.strApplicationName;
                    success = true;
                    break;
                }
            }

            // The progress lightbox is shown only after a drive is resolved, and a failed lookup
            // goes straight to the failure message.
            if (success)
            {   
                m_info.title = m_dashboard.getText("text_in_progress");
                m_info.message = m_dashboard.getText("disable_edrive_creating");                
                m_info.show_button1 = false;
                m_info.show_button2 = false;
                m_info.show_progessbar = true;
                m_dashboard.getLightBoxInstance().show(m_info);

                Thread.Sleep(1000);  //give a pause for lightbox to display

                try
                {
                    //create output dir
                    if (!Directory.Exists(m_usb_directory))
                    {
                        Directory.CreateDirectory(m_usb_directory);
                    }

                    Thread.Sleep(1000);  //give a pause for dir to create

                    //copy README.txt to output dir
                    success = m_dashboard.getCodeHelperInstance().ExtractResource("README.txt", m_usb_directory);
                    
                    Thread.Sleep(1000);  //give a pause for file to transfer

                    //copy registry block file to output directory
                    if (success)
                    {
                        // The registry file is extracted only if the README succeeded, so a false
                        // result from either extraction gives the failure text.
                        success = m_dashboard.getCodeHelperInstance().ExtractResource("block_eDrive_auto_enable.reg", m_usb_directory);
                    }

                    Thread.Sleep(1000);  //give a pause for ready    

                    m_info.title = m_dashboard.getText(success ? "text_done_note" : "text_failed");
                    m_info.message = m_dashboard.getText(success ? "disable_edrive_succeeded" : "disable_edrive_failed");
                }
                catch (Exception)
                {
                    m_info.title = m_dashboard.getText("text_failed");
                    m_info.message = m_dashboard.getText("disable_edrive_failed");
                }
            }
            else
            {
                m_info.title = m_dashboard.getText("text_failed");
                m_info.message = m_dashboard.getText("disable_edrive_failed");
            }
            // Every outcome ends the same way: an OK button that closes the lightbox, with the
            // progress bar hidden.
            m_info.button1.name = m_dashboard.getText("but_ok");
            m_info.button1.link = "javascript:hideLightBox();";
            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progessbar = false;

            m_dashboard.getLightBoxInstance().show(m_info);

            // The flag is cleared only after the result is shown, so a new request is accepted
            // only once this run has finished.
            m_disable_edrive_usb = false;
        }

        /// <summary>
        /// Runs 101 steps, from 0 to 100, 50 ms apart, so about five seconds, and it does not
        /// depend on how far the copy thread has actually got.
        /// </summary>
        public void showProgressThread()
        {
            for (int count = 0; count <= 100; count++)
            {
                Thread.Sleep(50);
                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", count, 1);
            }
        }

        private Dashboard m_dashboard;
        /// <summary>
        /// Shared by usbNotValid and the copy thread, and each caller overwrites its fields before
        /// showing it.
        /// </summary>
        private CLightBox.light_box_info m_info;

        //USB
        const string m_usb_drives_item = "<option value=\"<NUMBER/>\"><NAME/></option>";
        /// <summary>
        /// The prompt option has value 99 and is preselected, and its text is filled in later
        /// through &lt;SELECT_USB_DRIVE/&gt;.
        /// </summary>
        const string m_usb_drives_option = "<option value=\"99\" selected><SELECT_USB_DRIVE/></option>";
        private int m_total_usb_drives;
        private string m_output_folder;
        private int m_usb_drive_selected;
        private bool m_disable_edrive_usb = false; //to ensure no spamming
        private string m_usb_directory;        
    }    
}
