using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ObtaRa
{
    /// <summary>
    /// The USB configuration: models whose USB option is turned off for one feature
    /// ("SecureErase", "Sanitize" or "FirmwareUpdate").
    /// </summary>
    [DataContract]
    public class usbConfig
    {
        [DataMember]
        public List<usbModel> model;
    }

    [DataContract]
    public class usbModel
    {
        [DataMember]
        public string model_Text;
        [DataMember]
        public usbDisabledRow usbDisabledRow;
    }

    [DataContract]
    public class usbDisabledRow
    {
        [DataMember]
        public string name;
    }

    /// <summary>
    /// Reads the web resources shipped next to the exe, the USB configuration, and starts
    /// external programs.
    /// </summary>
    public class CodeHelper
    {
        public struct part_item
        {
            public int f;
            public int u;
            public int t;
        }

        private const string m_usb_config = "usb_config.json";
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        private static string getResourcePath(string name)
        {
            return Path.Combine(Application.StartupPath, name);
        }

        public string ReadResource(string name)
        {
            return File.ReadAllText(getResourcePath(name));
        }

        /// <summary>
        /// Copies the resource into the folder. An I/O failure is thrown to the caller.
        /// </summary>
        public bool ExtractResource(string name, string folder)
        {
            if (!File.Exists(getResourcePath(name)))
                return false;
            File.Copy(getResourcePath(name), Path.Combine(folder, name), true);
            return true;
        }

        public usbConfig getUsbConfig()
        {
            using (FileStream stream = File.OpenRead(getResourcePath(m_usb_config)))
            {
                return (usbConfig)new DataContractJsonSerializer(typeof(usbConfig)).ReadObject(stream);
            }
        }

        /// <summary>
        /// True when the selected drive's model string contains the text.
        /// </summary>
        public bool checkModelString(string text)
        {
            if (m_dashboard.m_selected_device < 0 || m_dashboard.m_selected_device >= m_dashboard.m_device_list.Count)
                return false;
            return m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.Model_Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The name a model is shown under: the maker's name as it is written, e.g.
        /// "SELLETOR SSD XP480G" gives "SelleTor SSD XP480G".
        /// </summary>
        public string ChangeProductName(string model)
        {
            return Regex.Replace(model.Trim(), "^SELLETOR", "SelleTor", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Starts the program; when waiting, true only if it ended with exit code 0.
        /// </summary>
        public bool LaunchExternalProcess(string file, string arguments, bool hidden, bool wait)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(file, arguments);
                psi.UseShellExecute = false;
                psi.CreateNoWindow = hidden;
                if (hidden)
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                Process p = Process.Start(psi);
                if (!wait)
                    return true;
                p.WaitForExit();
                return p.ExitCode == 0;
            }
            catch (Exception ex)
            {
                if (m_dashboard != null)
                    m_dashboard.getDebugPrintInstance().print("LaunchExternalProcess: " + file + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the URL can be read. On failure failText holds the reason, or stays empty
        /// when there is no URL to try.
        /// </summary>
        public bool IsConnectionAvailable(string url, ref string failText)
        {
            failText = "";
            if (String.IsNullOrEmpty(url))
                return false;
            try
            {
                using (WebResponse response = WebRequest.Create(url).GetResponse())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                failText = ex.Message;
                return false;
            }
        }
    }
}
