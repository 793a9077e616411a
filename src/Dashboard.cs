/*
 * Hosts the HTML dashboard in a WebBrowser and acts as its scripting object, so page links such as
 * window.external.NavStatus() call the public Nav methods here, which pass the work on to the
 * panel classes. The constructor navigates to main.html. The first DocumentCompleted creates the
 * helpers and panels, scans the drives and asks the firmware server about each one; every
 * completed load then shows the status panel. The panels share state through this form:
 * m_device_list from CScanDevices, m_selected_device as an index into it, m_firmware_list kept
 * parallel to it, and m_static_disk_info read when a drive is selected. Showing a top panel resets
 * m_usb_panel, and the firmware, secure erase, sanitize and eDrive sub panels set it again so that
 * USB picks and refreshes reach them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SelleTor.ExtremePro;

namespace ObtaRa
{
    /// <summary>
    /// The main window. It holds the page, creates every helper and panel class once the page has
    /// loaded, and is the page's scripting object: every window.external.NavXxx link lands here.
    /// </summary>
    [ComVisible(true)]
    public partial class Dashboard : Form
    {
        /// <summary>
        /// One drive's firmware offer, filled by scanDevices: bIsNew is what FirmwareUpdateCheck
        /// returned, and both strings start empty and stay empty, not null, when the server could
        /// not be reached.
        /// </summary>
        public struct new_firmware_item
        {
            public bool bIsNew;
            public string strVersion;
            public string strReleaseNotes;
        }

        private const string m_main_page = "main.html";
        private const string m_reg_language = "Language";

        /// <summary>
        /// The top buttons in page order; the index is the one moveSelectedButton takes.
        /// </summary>
        private static string[] m_panels = { "StatusPanel", "PerformancePanel", "ToolsPanel", "HelpPanel", "SettingsPanel" };

        /// <summary>
        /// The sub panel that takes the USB drive pick and the USB refresh.
        /// </summary>
        private enum usb_panel { none, firmwareUpdate, secureErase, sanitize, disableEdrive };

        public string strApplicationName = "SSD Dashboard";
        /// <summary>
        /// Every drive the scan listed, duplicates of a serial number included; CScanDevices
        /// replaces the whole list on each scan.
        /// </summary>
        public List<CScanDevices.device_item> m_device_list = new List<CScanDevices.device_item>();
        /// <summary>
        /// Index into m_device_list of the shown drive; -1 means none, which is the case when the
        /// scan found no drive.
        /// </summary>
        public int m_selected_device = -1;
        public NativeMethods.USBDriveList m_USBdrives;
        public List<CUsbDrives.drive_item> m_usb_drives_list = new List<CUsbDrives.drive_item>();

        /// <summary>
        /// Kept at the same length and order as m_device_list by scanDevices; it is empty until the
        /// first scan, so the firmware getters return false before it.
        /// </summary>
        private new_firmware_item[] m_firmware_list = new new_firmware_item[0];
        /// <summary>
        /// Snapshot read once per selection; the status panel draws from it instead of reading the
        /// disk again.
        /// </summary>
        private NativeMethods.DiskInfo m_static_disk_info;
        /// <summary>
        /// Null until getCurrentCulture first reads it; NavSelectLanguage overwrites it directly.
        /// </summary>
        private string m_culture;
        /// <summary>
        /// Guards the one-time setup, because DocumentCompleted fires again on each page reload.
        /// </summary>
        private bool m_initialized = false;
        /// <summary>
        /// Which sub panel receives NavUsbDriveSelected and NavRefreshUsbDrives; with none, both
        /// are dropped.
        /// </summary>
        private usb_panel m_usb_panel = usb_panel.none;

        private CodeHelper m_code_helper;
        private SanMiddle m_san_middle;
        private CJavascript m_javascript;
        private CTooltips m_tooltips;
        private CLightBox m_light_box;
        private CRegHelper m_reg_helper;
        private CDebugPrint m_debug_print;
        private CErrors m_errors;
        private CUsbDrives m_usb_drives;
        private CGetSystemInfo m_system_info;
        private CPartners m_partners;
        private CApplicationUpdate m_application_update;
        private CScanDevices m_scan_devices;
        private CPanelMenu m_panel_menu;
        private CFirmwareUpdate m_firmware_update;
        private CSecureErase m_secure_erase;
        private CSanitize m_sanitize;
        private CDriveDetails m_drive_details;
        private CTrim m_trim;
        private COptions m_options;
        private CHelpDisableEdrive m_help_disable_edrive;
        private CAdditionalFeatures m_additional_features;

        /// <summary>
        /// Used only by ShowToFront, which works on another process's window found by its title.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public Dashboard(string[] args)
        {
            // Creates webBrowser1, which every line below uses.
            InitializeComponent();
            // ShowToFront looks a window up by its exact title, such as this one.
            Text = Application.ProductName;
            // -M is what the RunOnce entry adds for a minimized start.
            if (args.Length > 0 && CommonUtils.parseArguments(args).ContainsKey("M"))
            {
                WindowState = FormWindowState.Minimized;
            }
            // Set before the first navigation so the page can call window.external as soon as it
            // loads; the WebBrowser control accepts only a COM-visible object here, which the
            // attribute on the class provides.
            webBrowser1.ObjectForScripting = this;
            loadPage();
        }

        private void loadPage()
        {
            // Loads main.html from the exe's folder; every call, including the one after a
            // language change, ends in DocumentCompleted.
            webBrowser1.Navigate(Path.Combine(Application.StartupPath, m_main_page));
        }

        /// <summary>
        /// Brings the window of the copy that is already running to the front.
        /// </summary>
        public static void ShowToFront(string windowName)
        {
            // FindWindow matches the whole title exactly; zero means no such window, and then
            // nothing is done.
            IntPtr hWnd = FindWindow(null, windowName);
            if (hWnd != IntPtr.Zero)
            {
                ShowWindow(hWnd, 9); // SW_RESTORE
                SetForegroundWindow(hWnd);
            }
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Only the first completed load builds the helpers and scans; reloads after a language
            // change keep the existing objects, the devices and the selection.
            if (!m_initialized)
            {
                m_initialized = true;
                m_debug_print = new CDebugPrint();
                m_reg_helper = new CRegHelper();
                m_reg_helper.Init(this);
                // m_reg_helper must be initialized before this call, which reads the Windows
                // version through it at once.
                m_system_info = new CGetSystemInfo();
                m_system_info.init(m_reg_helper);
                m_code_helper = new CodeHelper();
                m_code_helper.init(this);
                m_san_middle = new SanMiddle();
                m_javascript = new CJavascript();
                m_javascript.init(this);
                m_tooltips = new CTooltips();
                m_tooltips.init(this);
                m_light_box = new CLightBox();
                m_light_box.init(this);
                m_errors = new CErrors();
                m_errors.init(this);
                m_usb_drives = new CUsbDrives();
                m_usb_drives.init(this);
                m_partners = new CPartners();
                m_partners.init(this);
                m_application_update = new CApplicationUpdate();
                m_application_update.init(this);
                m_scan_devices = new CScanDevices();
                m_scan_devices.init(this);
                m_panel_menu = new CPanelMenu();
                m_panel_menu.Init(this);
                m_firmware_update = new CFirmwareUpdate();
                m_firmware_update.init(this);
                m_secure_erase = new CSecureErase();
                m_secure_erase.init(this);
                m_sanitize = new CSanitize();
                m_sanitize.init(this);
                m_drive_details = new CDriveDetails();
                m_drive_details.init(this);
                m_trim = new CTrim();
                m_trim.init(this);
                m_options = new COptions();
                m_options.init(this);
                m_help_disable_edrive = new CHelpDisableEdrive();
                m_help_disable_edrive.init(this);
                m_additional_features = new CAdditionalFeatures();
                m_additional_features.init(this);
                // The scan runs after every helper exists, because it uses the update URL, the
                // connection check, the drive library and the registry helper.
                scanDevices();
            }

            // Every load of the page, the first and a reload after a language change, starts on
            // the status panel.
            m_tooltips.setAttributes();
            NavStatus();
        }

        #region helpers
        /// <summary>
        /// These getters return null until the first page load has completed.
        /// </summary>
        public CodeHelper getCodeHelperInstance() { return m_code_helper; }
        public SanMiddle getSanMiddleInstance() { return m_san_middle; }
        public CJavascript getJavascriptInstance() { return m_javascript; }
        public CTooltips getTooltipsInstance() { return m_tooltips; }
        public CLightBox getLightBoxInstance() { return m_light_box; }
        public CRegHelper getRegHelperInstance() { return m_reg_helper; }
        public CDebugPrint getDebugPrintInstance() { return m_debug_print; }
        public CErrors getErrorsInstance() { return m_errors; }
        public CUsbDrives getUsbDrivesInstance() { return m_usb_drives; }
        public CGetSystemInfo getSystemInformation() { return m_system_info; }
        public CPartners getPartnersInstance() { return m_partners; }
        public CApplicationUpdate getApplicationUpdateInstance() { return m_application_update; }

        public string getCurrentCulture()
        {
            // The culture is read once and cached: the registry value Language wins, then the
            // user's UI culture.
            if (m_culture == null)
            {
                m_culture = m_reg_helper.GetValueKey(m_reg_language);
                if (m_culture == String.Empty)
                {
                    // An empty UI culture name, as the invariant culture has, falls back to en-US.
                    m_culture = CultureInfo.CurrentUICulture.Name == String.Empty ? "en-US" : CultureInfo.CurrentUICulture.Name;
                }
            }
            return m_culture;
        }

        public string getText(string key)
        {
            // ResourceManager falls back to parent and neutral resources when the culture has no
            // value for the key.
            return Properties.Resources.ResourceManager.GetString(key, new CultureInfo(getCurrentCulture()));
        }
        #endregion

        #region devices
        public int getTotalSupportedDevices()
        {
            // Counts every scanned entry, duplicates of a serial number included.
            return m_device_list.Count;
        }

        /// <summary>
        /// Scans the drives, reads what the firmware server offers for each and keeps the selected
        /// drive when it is still there.
        /// </summary>
        private void scanDevices()
        {
            // The connection is tested once, before the loop; with no ListaUrl in the registry it
            // fails without sending a request, and then no drive is checked for an update.
            string listaUrl = m_application_update.getListaUrl();
            string url_fail_str = "";
            bool bConnected = m_code_helper.IsConnectionAvailable(listaUrl, ref url_fail_str);

            m_scan_devices.scanDevices();
            // A fresh array on each scan, so index i matches m_device_list[i]; bIsNew stays false
            // for every drive while offline.
            m_firmware_list = new new_firmware_item[m_device_list.Count];
            for (int i = 0; i < m_device_list.Count; i++)
            {
                NativeMethods.IdentifyDataInfoStruct idInfo = m_device_list[i].dl.idInfo;
                // Called for every listed drive on each scan, with its serial and current firmware
                // revision, whether or not the server can be reached.
                m_reg_helper.CleanUpdateLaterKey(idInfo.Serial_Num, idInfo.FW_Rev);
                m_firmware_list[i].strVersion = "";
                m_firmware_list[i].strReleaseNotes = "";
                if (bConnected)
                {
                    // FirmwareUpdateCheck is given no drive, so each drive is selected in
                    // SanMiddle first; that leaves the last drive selected there, and selectDevice
                    // below selects the shown drive again.
                    m_san_middle.SelectDevice(m_device_list[i].dl.portId);
                    m_firmware_list[i].bIsNew = m_san_middle.FirmwareUpdateCheck(ref m_firmware_list[i].strVersion, ref m_firmware_list[i].strReleaseNotes);
                }
            }
            // The previous index is clamped into the new list: -1 on the first scan gives 0, an
            // index of 2 with two drives left gives 1, and an empty list gives Min(0, -1) = -1,
            // which means no drive. The index is kept, not the serial number.
            selectDevice(Math.Min(Math.Max(m_selected_device, 0), m_device_list.Count - 1));
        }

        public void rescanDevices()
        {
            // A rescan has no page load after it, so it shows the status panel itself.
            scanDevices();
            NavStatus();
        }

        private void selectDevice(int index)
        {
            m_selected_device = index;
            // Reset first, so that with no drive the snapshot is a new value and not the previous
            // drive's data.
            m_static_disk_info = new NativeMethods.DiskInfo();
            if (index >= 0)
            {
                // Points SanMiddle at this drive, so later SanMiddle calls act on it.
                m_san_middle.SelectDevice(m_device_list[index].dl.portId);
                getCurrentDiskInfo(ref m_static_disk_info);
            }
        }

        public bool getCurrentDiskInfo(ref NativeMethods.DiskInfo dInfo)
        {
            // Reads the disk again on every call, unlike getStaticDiskInfo; false when no drive is
            // selected or the library returns a non-zero code.
            return m_selected_device >= 0 && NativeMethods.GetDiskInfo(m_device_list[m_selected_device].dl.portId, ref dInfo) == 0;
        }

        /// <summary>
        /// The disk data read when the drive was selected.
        /// </summary>
        public NativeMethods.DiskInfo getStaticDiskInfo()
        {
            return m_static_disk_info;
        }

        public string GetSataRevisionString()
        {
            return m_selected_device >= 0 ? m_device_list[m_selected_device].dl.sataRevision : "";
        }

        public double GetSataLinkSpeed()
        {
            // The link speed in Gb/s, e.g. SATA_SPEED_6_0GB gives 6.0; 0 when no drive is selected
            // or the speed is none of the three.
            if (m_selected_device < 0)
                return 0;
            switch (m_device_list[m_selected_device].dl.linkSpeed)
            {
                case NativeMethods.SATA_SPEED_TYPE.SATA_SPEED_1_5GB: return 1.5;
                case NativeMethods.SATA_SPEED_TYPE.SATA_SPEED_3_0GB: return 3.0;
                case NativeMethods.SATA_SPEED_TYPE.SATA_SPEED_6_0GB: return 6.0;
                default: return 0;
            }
        }

        public bool getCurrentFirmwareList(ref new_firmware_item item)
        {
            // Checks against the firmware array rather than the device list, so a call before the
            // first scan finds it empty and returns false.
            if (m_selected_device < 0 || m_selected_device >= m_firmware_list.Length)
                return false;
            item = m_firmware_list[m_selected_device];
            return true;
        }

        public void setCurrentFirmwareList(new_firmware_item item)
        {
            // A selection outside the array is ignored, with no result to tell the caller.
            if (m_selected_device >= 0 && m_selected_device < m_firmware_list.Length)
                m_firmware_list[m_selected_device] = item;
        }

        public void cleanMedialess(string uuid)
        {
            NativeMethods.CleanMedialess(uuid);
        }

        public void Shutdown()
        {
            // Hidden and not waited for: the call returns at once while Windows shuts down with no
            // delay.
            m_code_helper.LaunchExternalProcess("shutdown.exe", "/s /t 0", true, false);
        }
        #endregion

        #region status panel
        private static int getGB(ulong bytes)
        {
            // Decimal gigabytes, truncated: 480103981056 bytes gives 480.
            return (int)(bytes / 1000000000);
        }

        private static int getPercent(ulong part, ulong total)
        {
            // A truncated whole percent; 0 when total is 0, so a drive whose size was not read
            // shows empty charts instead of dividing by zero.
            return total == 0 ? 0 : (int)(part * 100 / total);
        }

        /// <summary>
        /// Fills the status panel of the selected drive: capacity, partitions, interface speed,
        /// life left and temperature, and the drive list when there are several drives.
        /// </summary>
        private void showStatusPanel()
        {
            string drives = "";
            // The Count > 1 test in the loop condition leaves the list empty for a single drive,
            // which still clears StatusDriveList.
            for (int i = 0; m_device_list.Count > 1 && i < m_device_list.Count; i++)
            {
                string name = m_code_helper.ChangeProductName(m_device_list[i].dl.idInfo.Model_Name) + " (" + m_device_list[i].dl.idInfo.Serial_Num + ")";
                // The selected drive is plain text; each other drive links back to NavSelectDrive
                // with its index.
                if (i == m_selected_device)
                    drives += "<div class='driveSelected'>" + name + "</div>";
                else
                    drives += "<div><a href='javascript:window.external.NavSelectDrive(" + i + ");' class='driveLink'>" + name + "</a></div>";
            }
            m_javascript.PutInnerJS("StatusDriveList", drives);
            // With no drive, only the model is cleared; the other fields keep what they showed
            // before.
            if (m_selected_device < 0)
            {
                m_javascript.PutInnerJS("StatusModel", "");
                return;
            }

            NativeMethods.DeviceInfo dl = m_device_list[m_selected_device].dl;
            m_javascript.PutInnerJS("StatusModel", m_code_helper.ChangeProductName(dl.idInfo.Model_Name));

            // Drawn from the snapshot taken at selection, so the sizes stay the same until a drive
            // is selected again or the devices are rescanned.
            NativeMethods.DiskInfo dInfo = m_static_disk_info;
            List<CodeHelper.part_item> part_data = new List<CodeHelper.part_item>();
            string partitions = "";
            ulong used = 0, partitioned = 0;
            // Sums used and partitioned bytes over all volumes; e.g. one 400 GB volume with 100 GB
            // used gives the row "<drive> 100 / 400 GB" and a part_item of free 300, used 100,
            // total 400.
            for (int i = 0; i < dInfo.VolumeCount; i++)
            {
                NativeMethods.VolumeInfo volume = dInfo.VolumeInfos[i];
                used += volume.used;
                partitioned += volume.size;
                partitions += volume.driveName + " " + getGB(volume.used) + " / " + getGB(volume.size) + " GB<br>";
                CodeHelper.part_item item;
                item.f = getGB(volume.size - volume.used);
                item.u = getGB(volume.used);
                item.t = getGB(volume.size);
                part_data.Add(item);
            }
            // The page takes five partitions; unused ones are empty.
            while (part_data.Count < 5)
            {
                part_data.Add(new CodeHelper.part_item());
            }
            m_javascript.PutInnerJS("StatusCapacity", getGB(dInfo.TotalSize) + " GB");
            // Three shares of the whole disk: used, partitioned but free, and unpartitioned. A 500
            // GB disk with that one volume gives 20, 60 and 20; each share is truncated, so they
            // can add up to less than 100.
            m_javascript.drawCapacityPieJS(getPercent(used, dInfo.TotalSize), getPercent(partitioned - used, dInfo.TotalSize),
                getPercent(dInfo.TotalSize - partitioned, dInfo.TotalSize), 0);
            m_javascript.PutInnerJS("StatusPartitions", partitions);
            m_javascript.setPartitionsDataJS(part_data);
            m_javascript.drawPartitionsChartJS();
            m_javascript.PutInnerJS("StatusInterface", CommonUtils.getSATASpeedString(dl.linkSpeed));

            // A failed health read sets both values to -1; any negative value is shown as not
            // supported, and the tooltips are told so with true.
            NativeMethods.HealthInfo health = new NativeMethods.HealthInfo();
            if (NativeMethods.GetHealthInfo(dl.portId, ref health) != 0)
            {
                health.lifeLeft = -1;
                health.temperature = -1;
            }
            if (health.lifeLeft >= 0)
            {
                m_javascript.setLongevityJS(health.lifeLeft);
                m_javascript.PutInnerJS("StatusLongevity", health.lifeLeft + "%");
            }
            else
            {
                m_javascript.PutInnerJS("StatusLongevity", getText("text_not_supported"));
            }
            m_tooltips.createTooltipForLongevity(health.lifeLeft < 0);
            if (health.temperature >= 0)
            {
                m_javascript.PutInnerJS("StatusTemperature", health.temperature + " &deg;C");
            }
            else
            {
                m_javascript.PutInnerJS("StatusTemperature", getText("text_not_supported"));
            }
            m_tooltips.createTooltipForTemperature(health.temperature < 0);
            m_tooltips.show(CTooltips.tooltip_list.status_panel);
        }
        #endregion

        #region navigation
        /// <summary>
        /// Shows one top panel and hides the others.
        /// </summary>
        private void showPanel(int iPanel)
        {
            // Exactly one top panel stays visible; the same index moves the highlight under the
            // buttons.
            for (int i = 0; i < m_panels.Length; i++)
            {
                m_javascript.toggleLayerJS(m_panels[i], i == iPanel);
            }
            m_javascript.moveSelectedButtonJS(iPanel);
            m_tooltips.hide();
            m_panel_menu.hideDisableTooltips();
            m_panel_menu.setSubPanelEnable();
            // No USB pick or refresh reaches a sub panel until one of the Nav methods below sets
            // this again.
            m_usb_panel = usb_panel.none;
        }

        /// <summary>
        /// Also builds every side menu for the selected drive, with no entry selected.
        /// </summary>
        public void NavStatus()
        {
            showPanel(0);
            // -1 builds each menu with no entry marked, for the drive now selected.
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Tools, -1);
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Performance, -1);
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Help, -1);
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Settings, -1);
            // Called again because the menus were rebuilt after showPanel's own call.
            m_panel_menu.hideDisableTooltips();
            showStatusPanel();
        }

        public void NavPerformance()
        {
            showPanel(1);
            // The flag at [1, 0] decides whether the TRIM sub panel opens; when it is clear, the
            // menu shows no selection and the sub panel is emptied.
            if (CPanelMenu.mPerformanceEnable[1, 0])
            {
                NavTrim();
            }
            else
            {
                m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Performance, -1);
                m_javascript.PutInnerJS("PerformanceSubPanel", "");
            }
        }

        public void NavTools()
        {
            showPanel(2);
            m_additional_features.show();
            // The first enabled entry of the first row; the drive details when none has a panel.
            switch (m_panel_menu.checkPanelEnable(CPanelMenu.mPanelMenu.Tools, 0))
            {
                // The returned indexes are the same Tools menu entries that NavFirmwareUpdate,
                // NavSecureErase and NavSanitize pass to buildPanelMenu.
                case 0: NavFirmwareUpdate(); break;
                case 1: NavSecureErase(); break;
                case 2: NavSanitize(); break;
                default: NavDriveDetails(); break;
            }
        }

        public void NavHelp()
        {
            showPanel(3);
            NavDisableEdrive();
        }

        public void NavSettings()
        {
            showPanel(4);
            NavOptions();
        }

        public void NavSelectDrive(int index)
        {
            // An index outside the list keeps the current drive but still redraws the status
            // panel.
            if (index >= 0 && index < m_device_list.Count)
            {
                selectDevice(index);
                // Rebuilt each time a drive is picked.
                m_tooltips.createTooltipForSanitize();
            }
            NavStatus();
        }

        public void NavFirmwareUpdate()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Tools, 0);
            // Routes later USB picks and refreshes to the firmware panel.
            m_usb_panel = usb_panel.firmwareUpdate;
            m_firmware_update.showMain(false);
        }

        public void NavSecureErase()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Tools, 1);
            m_usb_panel = usb_panel.secureErase;
            m_secure_erase.showMain();
        }

        public void NavSanitize()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Tools, 2);
            m_usb_panel = usb_panel.sanitize;
            m_sanitize.showMain();
        }

        public void NavDriveDetails()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Tools, 5);
            // Drive details take no USB pick, so USB events are dropped while they are shown.
            m_usb_panel = usb_panel.none;
            m_drive_details.showMain(false);
        }

        public void NavTrim()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Performance, 1);
            m_trim.showMain();
        }

        public void NavDisableEdrive()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Help, 1);
            m_usb_panel = usb_panel.disableEdrive;
            m_help_disable_edrive.showMain();
        }

        public void NavOptions()
        {
            m_panel_menu.buildPanelMenu(CPanelMenu.mPanelMenu.Settings, 1);
            m_options.showMain();
        }

        public void NavLightBoxHidden()
        {
            m_light_box.hidden();
        }

        public void NavScanDevices()
        {
            m_light_box.rescanDevices();
        }

        public void NavUrl(string url)
        {
            try
            {
                // Opens the URL with the system's default handler through the shell.
                Process.Start(url);
            }
            catch (Win32Exception)
            {
                // Mono finds the system's URL opener but does not start it.
                Process.Start("xdg-open", "\"" + url + "\"");
            }
        }

        public void NavReboot()
        {
            // The same hidden, unwaited call as Shutdown, with a restart instead.
            m_code_helper.LaunchExternalProcess("shutdown.exe", "/r /t 0", true, false);
        }

        /// <summary>
        /// The USB drive picked on the shown panel; 99 is the "select a drive" entry.
        /// </summary>
        public void NavUsbDriveSelected(int value)
        {
            // With no USB panel shown, the pick is dropped.
            switch (m_usb_panel)
            {
                case usb_panel.firmwareUpdate:
                    if (value == 99) m_firmware_update.usbNotValid(); else m_firmware_update.usbDrives(value);
                    break;
                case usb_panel.secureErase:
                    if (value == 99) m_secure_erase.usbNotValid(); else m_secure_erase.usbDrives(value);
                    break;
                case usb_panel.sanitize:
                    if (value == 99) m_sanitize.usbNotValid(); else m_sanitize.usbDrives(value);
                    break;
                case usb_panel.disableEdrive:
                    if (value == 99) m_help_disable_edrive.usbNotValid(); else m_help_disable_edrive.usbDrives(value);
                    break;
            }
        }

        public void NavRefreshUsbDrives()
        {
            // The refresh goes to the same panel a pick would; with none shown, it is dropped.
            switch (m_usb_panel)
            {
                case usb_panel.firmwareUpdate: m_firmware_update.refreshUsbDrives(); break;
                case usb_panel.secureErase: m_secure_erase.refreshUsbDrives(); break;
                case usb_panel.sanitize: m_sanitize.refreshUsbDrives(); break;
                case usb_panel.disableEdrive: m_help_disable_edrive.refreshUsbDrives(); break;
            }
        }

        // Firmware update
        public void NavCheckFirmwareUpdates() { m_firmware_update.check(); }
        public void NavUpdateFirmwareFromWindows() { m_firmware_update.inWindows(); }
        public void NavShowFirmwareUpdateOptions() { m_firmware_update.showOptions(); }
        public void NavHideFirmwareUpdateOptions() { m_firmware_update.hideOptions(); }
        public void NavUpdateFirmwareFromFile() { m_firmware_update.fromFile(); }
        public void NavUpdateFirmwareIsoFile() { m_firmware_update.isoFile(); }
        public void NavFWSelectFile() { m_firmware_update.selectFile(); }
        public void NavProceedFirmwareUpdateFromWindows() { m_firmware_update.proceedInWindows(); }
        public void NavProceedFirmwareUpdateMedialess() { m_firmware_update.proceedMedialess(); }
        public void NavProceedFirmwareUpdateIsoFile() { m_firmware_update.proceedIsoFile(); }
        public void NavProceedFirmwareUpdateUsbDrive() { m_firmware_update.proceedUsbDrive(); }
        public void NavProceedFirmwareUpdateFromFile() { m_firmware_update.proceedFromFile(); }
        public void NavFirmwareUpdateShutdown() { m_firmware_update.shutdownNow(); }
        public void NavFirmwareUpdateLater() { m_firmware_update.updateLater(); }
        public void NavMedialessCancel() { m_firmware_update.cancelMedialess(); }

        // Secure erase and sanitize
        public void NavSecureEraseNow(int isWithPassword) { m_secure_erase.secureEraseNow(isWithPassword); }
        public void NavSecureEraseProceed(string sePassword) { m_secure_erase.proceed(sePassword); }
        public void NavSecureEraseProceedUsbDrive() { m_secure_erase.proceedUsbDrive(); }
        public void NavSanitizeNow() { m_sanitize.sanitizeNow(); }
        public void NavSanitizeProceed() { m_sanitize.proceed(); }
        public void NavSanitizeProceedUsbDrive() { m_sanitize.proceedUsbDrive(); }

        // Drive details and additional features
        public void NavDriveDetailsShowOption() { m_drive_details.showMain(true); }
        public void NavDriveDetailsHideOption() { m_drive_details.showMain(false); }
        /// <summary>
        /// The partner links come from the resource strings, so each language can have its own URL.
        /// </summary>
        public void NavPartner3() { NavUrl(getText("partner3_url")); }
        public void NavPartner4() { NavUrl(getText("partner4_url")); }

        // TRIM
        public void NavEnableTrim(int enable) { m_trim.enableTrim(enable); }
        public void NavRunTrimNow() { m_trim.runTrimNow(); }
        public void NavTrimFrequency(string frequency) { m_trim.frequencyChanged(frequency); }
        /// <summary>
        /// Started visibly and not waited for.
        /// </summary>
        public void NavTaskScheduler() { m_code_helper.LaunchExternalProcess("mmc.exe", "taskschd.msc", false, false); }

        // Options
        public void NavStartWithWindows() { m_options.setStartWithWindows(); }
        public void NavStartMinimized() { m_options.setStartMinimized(); }

        /// <summary>
        /// Keeps the chosen culture and loads the page again in it.
        /// </summary>
        public void NavSelectLanguage(string culture)
        {
            // Set before the reload so getText uses the new culture at once, without reading the
            // registry again.
            m_culture = culture;
            m_reg_helper.SetValueKey(m_reg_language, culture);
            // The reload fires DocumentCompleted again, which skips the setup and the scan and
            // shows the status panel in the new language.
            loadPage();
        }
        #endregion
    }
}
