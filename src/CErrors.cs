/*
 * Turns native utility status codes, or text supplied by the caller, into localized error dialogs
 * shown in the dashboard's light box. init must run first, because it stores the dashboard and
 * creates the single light_box_info record that every later call reuses and overwrites. show maps
 * a status code to a text key, looks that key up through the dashboard, and hands the resulting
 * text to showMessage. showMessage fills in the record's title, button and flags before passing it
 * to the light box. showConnectionError sends its text straight to showMessage.
 */
using System;
using System.Management;

namespace ObtaRa
{
    public class CErrors
    {       

        private Dashboard m_dashboard;
        /// <summary>
        /// One record shared by every message; each showMessage call overwrites its fields before
        /// showing it.
        /// </summary>
        private CLightBox.light_box_info m_info;

        /// <summary>
        /// Must be called before any other method, since those dereference m_dashboard and m_info
        /// and would throw on null.
        /// </summary>
        public void init(Dashboard mainForm){
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
        }

        public void showMessage(String msg)
        {
            // The title and button label are fetched from the dashboard on every call, so they
            // follow whatever text the dashboard returns at that moment.
            m_info.message = msg;
            m_info.title = m_dashboard.getText("text_failed");
            m_info.button1.name = m_dashboard.getText("but_ok");
            // The OK button's link is a script call string rather than a URL.
            m_info.button1.link = "javascript:hideLightBox();";
            // All three display flags are set on every call, so the shown state does not depend on
            // the record's construction defaults.
            m_info.show_button1 = true;
            m_info.show_button2 = false;
            m_info.show_progessbar = false;
            
            m_dashboard.getLightBoxInstance().show(m_info);
        }

        public void showConnectionError(String strErrorMessage)
        {
            showMessage(strErrorMessage);
        }

        public void show(int ret){
            String errMsg = "";
            // The int is cast to the status enum without validation; any value that matches no
            // listed case lands in the default branch.
            switch ((NativeMethods.FENLAVAN_UTIL_STATUS)ret) {            
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DEVICE_TIMEOUT:
                    errMsg = m_dashboard.getText("error_device_timeout");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DEVICE_UNPLUGGED:
                    errMsg = m_dashboard.getText("error_device_unplugged");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DOWNLOAD:
                    errMsg = m_dashboard.getText("error_download");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FAILED_GET_INFORMATION:
                    errMsg = m_dashboard.getText("error_get_information");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FAILED_TO_REBOOT:
                    errMsg = m_dashboard.getText("error_reboot_failed");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FIRM_FAILED:
                    errMsg = m_dashboard.getText("error_firmware_update_failed");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FIRM_MAKE_USBBOOT:
                    errMsg = m_dashboard.getText("error_creating_usb_drive");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FIRM_USB:
                    errMsg = m_dashboard.getText("error_load_usb_drive");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_INTERNET:
                    errMsg = m_dashboard.getText("error_no_internet");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_SELECT_USB:
                    errMsg = m_dashboard.getText("error_select_usb_drive");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NO_SUPPORT_TYPE_USB:
                    errMsg = m_dashboard.getText("error_usb_drive_not_supported");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_NOT_ENOUGH_SPACE:
                    errMsg = m_dashboard.getText("error_not_enough_space");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_OS_NOT_SUPPORTED:
                    errMsg = m_dashboard.getText("error_os_not_supported");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_PARSE_INFORMATION:
                    errMsg = m_dashboard.getText("error_parse_information");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_CREATE_FOLDER:
                    errMsg = m_dashboard.getText("error_creating_folder");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_DEVICE_NOT_COMPATIBLE:
                    errMsg = m_dashboard.getText("error_device_not_compatible");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_FAILED_BCD:
                    errMsg = m_dashboard.getText("error_bcd");
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_SECURITY_FROZEN:
                    errMsg = m_dashboard.getText("secure_erase_frozen");    
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED_SECURITY_COUNT_EXPIRED:
                    errMsg = m_dashboard.getText("secure_erase_count_expired");    
                    break;
                // These four secure-erase and sanitize failures share one message, so the user
                // cannot tell them apart.
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED_SET_PASSWORD:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED_SECURITY_PREPARE:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_SANITIZE_NOT_SUPPORT:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_SANITIZE_FROZEN:
                    errMsg = m_dashboard.getText("secure_erase_failed_message");    
                    break;
                case NativeMethods.FENLAVAN_UTIL_STATUS.ERROR_SCSI_INTERFACE:
                    errMsg = m_dashboard.getText("error_scsi_interface");
                    break;
                // default is stacked with FAILED, so an unlisted value such as 1234 produces the
                // generic text immediately followed by 1234, with no separator added.
                default:
                case NativeMethods.FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED:
                    errMsg = m_dashboard.getText("error_generic") + ret.ToString();
                    break;
            }
            // A zero return is treated as success and shows no dialog. The text lookup above has
            // still run for it.
            if (ret != 0)
            {
                showMessage(errMsg);
            }
        }//public void show(int ret)

    }//public class CErrors
}
