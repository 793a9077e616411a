/*
 * Reads and writes the application's settings in the registry. Init finds the product key under
 * HKLM, trying the plain path first and then the Wow6432Node path, and records which one it found.
 * Every Get, Set and Delete helper then opens that same key through openSubKey or
 * openSubKeyToWrite. Init must run first; until it does, those helpers find no key and return
 * empty strings, 0 or false, or do nothing. Other methods use fixed paths of their own: the
 * current user's RunOnce key, which holds a quoted start command for the program, and
 * power-setting keys under HKLM.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ObtaRa
{
    public class CRegHelper
    {
        public const string RegApplicationApp = "ObtaRa.exe";

        private string RegApplication = "ObtaRa";
        /// <summary>
        /// Name of the value under RunOnce that getRegRunOnceKey, CreateRegRunOnceKey and
        /// DeleteRegRunOnceKey read, write and remove.
        /// </summary>
        private string RegApplicationUI = "ObtaRa";
        /// <summary>
        /// Path of the product key relative to RegInstalledKey, chosen by Init; both open helpers
        /// use it.
        /// </summary>
        private string RegSelletorPath;
        private const string RegSelletorPath_x86 = @"Software\SelleTor\SSD Dashboard";
        private const string RegSelletorPath_x64 = @"Software\Wow6432Node\SelleTor\SSD Dashboard";
        private const string RegRunOncePath = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
        public const string HKEY_SYSTEM_SECURE_BOOT = @"SYSTEM\CurrentControlSet\Control\SecureBoot\State\UEFISecureBootEnabled";

        /// <summary>
        /// Hive the product key was found in. It stays null until Init succeeds, and while it is
        /// null both open helpers return null.
        /// </summary>
        private RegistryKey RegInstalledKey;
        private const string RegInstallFolder = "InstallPath";
        /// <summary>
        /// Install directory plus "Resources" and a trailing backslash; Init creates the folder if
        /// it is absent.
        /// </summary>
        string m_strCurrentOutputDir;
        string m_strInstallDir;
        Dashboard m_dashboard;


        public CRegHelper()
        {

        }


        /// <summary>
        /// Keeps the form for logging, then probes the 32-bit path before the Wow6432Node path and
        /// stops at the first one that opens. If neither opens, it returns false with nothing else
        /// set. The probe keys are closed at once because only the chosen path is kept. InstallPath
        /// is then read from that key; an empty or missing value also returns false.
        /// </summary>
        public bool Init(Dashboard mainForm)
        {
            m_dashboard = mainForm;

            RegistryKey RegUserKey;
            RegUserKey = Registry.LocalMachine.OpenSubKey(RegSelletorPath_x86, false);
            if (RegUserKey != null)
            {
                RegSelletorPath = RegSelletorPath_x86;
                RegInstalledKey = Registry.LocalMachine;
                RegUserKey.Close();
            }
            else
            {
                RegUserKey = Registry.LocalMachine.OpenSubKey(RegSelletorPath_x64, false);
                if (RegUserKey != null)
                {
                    RegSelletorPath = RegSelletorPath_x64;
                    RegInstalledKey = Registry.LocalMachine;
                    RegUserKey.Close();
                }
                else
                {
                    return false;
                }
            }

            m_strInstallDir = GetValueKey(RegInstallFolder);
            if (m_strInstallDir == String.Empty)
                return false;

            // No separator is added, so InstallPath must already end in a backslash: X:\App\
            // becomes X:\App\Resources, and after the append below X:\App\Resources\.
            m_strCurrentOutputDir = m_strInstallDir + "Resources";
            if (!Directory.Exists(m_strCurrentOutputDir))
                Directory.CreateDirectory(m_strCurrentOutputDir);
            
            m_strCurrentOutputDir += "\\";

            return true;
        }


        public string GetOutputDirectory()
        {
            return m_strCurrentOutputDir;
        }

        public string GetInstallDirectory()
        {
            return m_strInstallDir;
        }


        /// <summary>
        /// Deletes the stored "fw_&lt;serial&gt;_&lt;version&gt;" value for this drive when its
        /// version differs from firmware_version. An entry stored for any other firmware is
        /// removed; a matching one is kept.
        /// </summary>
        public void CleanUpdateLaterKey(string serial_number, string firmware_version)
        {
            // Partial match returns the first value name containing the text; the closing
            // underscore keeps a serial from matching a longer one that starts with it.
            string key_name = m_dashboard.getRegHelperInstance().GetKeyFromPartialName("fw_" + serial_number + "_");
            if (key_name != String.Empty)
            {
                // The version is the text after the last underscore. For "fw_ABC_1.2", i is 7 and
                // the Substring call gives "1.2". A version that itself holds an underscore is cut
                // down to its last part.
                int i = key_name.LastIndexOf("_") + 1;
                if (i > 0)
                {
                    string firmware_version_reg = key_name.Substring(i, key_name.Length - i);
                    if (firmware_version != firmware_version_reg)
                    {
                        m_dashboard.getRegHelperInstance().DeleteBoolKey(key_name);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the command stored under RunOnce for this program, or an empty string when the
        /// key or the value is absent.
        /// </summary>
        public string getRegRunOnceKey()
        {
            string key_value = "";
            object key;
            // OpenSubKey returns null when any key of the path is missing.
            RegistryKey autorunKeyCU = Registry.CurrentUser.OpenSubKey(RegRunOncePath, true);
            if (autorunKeyCU == null)
                return key_value;

            key = autorunKeyCU.GetValue(this.RegApplicationUI);
            if (key != null)
                key_value = key.ToString();
            autorunKeyCU.Close();

            return key_value;
        }


        /// <summary>
        /// Writes the quoted install path and executable name as the RunOnce command, adding " -M"
        /// when isMinimized is set. The quotes keep a path with spaces together as one argument. A
        /// missing RunOnce key is created under CurrentVersion and then reopened for writing.
        /// SetValue replaces any existing value, so without isMinimized the old command is simply
        /// overwritten.
        /// </summary>
        public void CreateRegRunOnceKey(bool isMinimized)
        {
            // GetValueKey reads InstallPath from the product key, so this needs Init to have found
            // that key; otherwise the path part is empty.
            string RegApplicationPath = "\"" + GetValueKey(RegInstallFolder) + RegApplicationApp + "\"";
            RegistryKey autorunKeyCU = Registry.CurrentUser.OpenSubKey(RegRunOncePath, true);
            if (autorunKeyCU == null)
            {
                autorunKeyCU = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion", true);
                autorunKeyCU.CreateSubKey("RunOnce").Close();
                autorunKeyCU.Close();
                autorunKeyCU = Registry.CurrentUser.OpenSubKey(RegRunOncePath, true);
            }

            if (autorunKeyCU != null)
            {
                if (isMinimized)
                {
                    // Passing false makes DeleteValue ignore a missing value instead of throwing.
                    autorunKeyCU.DeleteValue(this.RegApplicationUI, false);
                    RegApplicationPath = RegApplicationPath + " -M";
                }
                Thread.Sleep(500);
                autorunKeyCU.SetValue(this.RegApplicationUI, RegApplicationPath, RegistryValueKind.String);
                autorunKeyCU.Close();
            }
        }


        /// <summary>
        /// The value is checked first because DeleteValue called with only a name throws when the
        /// value does not exist.
        /// </summary>
        public void DeleteRegRunOnceKey()
        {
            RegistryKey autorunKeyCU = Registry.CurrentUser.OpenSubKey(RegRunOncePath, true);
            if (autorunKeyCU != null)
            {
                object key = autorunKeyCU.GetValue(this.RegApplicationUI);
                if (key != null)
                    autorunKeyCU.DeleteValue(this.RegApplicationUI);
                autorunKeyCU.Close();
            }
        }


        /// <summary>
        /// Opens the product key read-only. A null result covers both the case where Init has not
        /// run and an exception such as a denied open, which is logged. Callers must Close the key
        /// it returns.
        /// </summary>
        private RegistryKey openSubKey()
        {
            try
            {
                if (RegInstalledKey != null)
                {
                    return RegInstalledKey.OpenSubKey(RegSelletorPath);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (m_dashboard != null)
                    m_dashboard.getDebugPrintInstance().print("openSubKey: Exception: " + ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Same as openSubKey but opens the key for writing; the writers return quietly when it
        /// gives null.
        /// </summary>
        public RegistryKey openSubKeyToWrite()
        {
            try
            {
                if (RegInstalledKey != null)
                {
                    return RegInstalledKey.OpenSubKey(RegSelletorPath, true);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                if (m_dashboard != null)
                    m_dashboard.getDebugPrintInstance().print("openSubKey: Exception: " + ex.Message);

                return null;
            }
        }



        /// <summary>
        /// Stores a REG_SZ value and logs the pair. Nothing is written or logged when the key
        /// cannot be opened.
        /// </summary>
        public void SetValueKey(string name, string value)
        {
            RegistryKey Registrar;

            Registrar = openSubKeyToWrite();
            if (Registrar == null)
                return;
            
            Registrar.SetValue(name, value, RegistryValueKind.String);

            Registrar.Close();

            if (m_dashboard != null)
                m_dashboard.getDebugPrintInstance().print("SetValueKey: name=" + name + " value=" + value);
        }

        public void SetIntValueKey(string name, int value)
        {
            RegistryKey Registrar;

            Registrar = openSubKeyToWrite();
            if (Registrar == null)
                return;
            
            Registrar.SetValue(name, value, RegistryValueKind.DWord);

            Registrar.Close();

            if (m_dashboard != null)
                m_dashboard.getDebugPrintInstance().print("SetValueKey: name=" + name + " value=" + value.ToString());
        }


        /// <summary>
        /// Returns the value as text, or an empty string when the key or the value is missing. Init
        /// relies on that empty string to detect a missing InstallPath.
        /// </summary>
        public string GetValueKey(string name)
        {
            RegistryKey Registrar;
            string value = string.Empty;

            Registrar = openSubKey();
            if (Registrar == null)
                return value;

            object key = Registrar.GetValue(name);
            Registrar.Close();
            if (key == null)
                return value;

            value = key.ToString();

            if (m_dashboard != null)
                m_dashboard.getDebugPrintInstance().print("GetValueKey: name=" + name + " value=" + value);

            return value;
        }

        /// <summary>
        /// Unlike GetValueKey, this reads from any given path under HKLM instead of the product
        /// key.
        /// </summary>
        public string GetStringValueKey(string location, string name)
        {
            RegistryKey Registrar;
            string value = string.Empty;

            Registrar = Registry.LocalMachine.OpenSubKey(location);
            if (Registrar == null)
                return value;

            object key = Registrar.GetValue(name);
            Registrar.Close();
            if (key == null)
                return value;

            value = key.ToString();

            if (m_dashboard != null)
                m_dashboard.getDebugPrintInstance().print("GetStringValueKey: name=" + name + " value=" + value);

            return value;
        }


        /// <summary>
        /// Returns 0 for a missing key or value, so a stored 0 and an absent value look the same. A
        /// string value that is not a number makes Convert.ToInt32 throw to the caller.
        /// </summary>
        public int GetIntValueKey(string name)
        {
            RegistryKey Registrar;
            int value = 0;

            Registrar = openSubKey();
            if (Registrar == null)
                return value;

            object key = Registrar.GetValue(name);
            Registrar.Close();
            if (key == null)
                return value;

            value = Convert.ToInt32(key);

            return value;
        }


        /// <summary>
        /// Returns true only when the Attributes value of that fixed key reads 2. A missing key or
        /// value, or any other number, gives false.
        /// </summary>
        public bool IsAHCIOn()
        {
            RegistryKey Registrar;
            int value = 0;
            string name = "Attributes";
            Registrar = Registry.LocalMachine
                .OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Power\PowerSettings\0012ee47-9041-4b5d-9b77-535fba8b1442\0b2d69d7-a2a1-449c-9680-f91c70521c60");
            if (Registrar == null)
                 return false;

            object key = Registrar.GetValue(name);
            Registrar.Close();
            if (key == null)
                 return false;

            value = Convert.ToInt32(key);

            if (value == 2)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Returns -1 when any part of the path or the value is missing, or the value is not a
        /// number.
        /// </summary>
        public int getAcSettingIndex(string strGUID)
        {
            RegistryKey Registrar;
            int value = -1;
            string name = "ACSettingIndex";
            try
            {
                // strGUID is spliced into the path as the subkey name under PowerSchemes, so it
                // must be exactly that subkey's name.
                Registrar = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes\" + strGUID
                    + @"\0012ee47-9041-4b5d-9b77-535fba8b1442\0b2d69d7-a2a1-449c-9680-f91c70521c60");
                if (Registrar == null)
                    return value;

                object key = Registrar.GetValue(name);
                Registrar.Close();
                if (key == null)
                    return value;

                value = Convert.ToInt32(key);

                return value;
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// Writes ACSettingIndex as a DWORD. A missing key or any exception, such as lacking write
        /// access to HKLM, is swallowed, so the caller gets no sign of failure.
        /// </summary>
        public void setAcSettingIndex(string strGUID, int value)
        {
            RegistryKey Registrar;
            string name = "ACSettingIndex";
            try
            {
                Registrar = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Power\User\PowerSchemes\" + strGUID
                    + @"\0012ee47-9041-4b5d-9b77-535fba8b1442\0b2d69d7-a2a1-449c-9680-f91c70521c60", true);

                if (Registrar == null)
                    return ;

                Registrar.SetValue(name, value, RegistryValueKind.DWord);

                Registrar.Close();
            }
            catch (Exception)
            {
                return;
            }
        }






        /// <summary>
        /// For a DWORD, RegistryKey stores the bool as 1 for true and 0 for false, which is the
        /// form GetBoolValueKey tests for.
        /// </summary>
        public void SetBoolValueKey(string name, bool value)
        {
            if (m_dashboard != null)
                m_dashboard.getDebugPrintInstance().print("SetBoolValueKey: name=" + name + " value=" + value.ToString());

            RegistryKey Registrar;

            Registrar = openSubKeyToWrite();
            if (Registrar != null)
            {
                Registrar.SetValue(name, value, RegistryValueKind.DWord);

                Registrar.Close();
            }
        }


        /// <summary>
        /// Only a value whose text is "1" counts as true. Missing values and anything else,
        /// including 2, give false.
        /// </summary>
        public bool GetBoolValueKey(string name)
        {
            RegistryKey Registrar;

            Registrar = openSubKey();
            if (Registrar == null)
                return false;

            object key = Registrar.GetValue(name);

            Registrar.Close();

            if (key == null)
                return false;

            if (m_dashboard != null)
                m_dashboard.getDebugPrintInstance().print("GetBoolValueKey: name=" + name + " value=" + key.ToString());

            if (key.ToString() == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Looks for a value of that name in the product key, not a subkey. A value of any type or
        /// content counts.
        /// </summary>
        public bool IsKeyExist(string name)
        {
            RegistryKey Registrar;

            Registrar = openSubKey();
            if (Registrar == null)
                return false;

            object key = Registrar.GetValue(name);

            Registrar.Close();

            if (key == null)
                return false;

            return true;
        }


        /// <summary>
        /// DeleteValue throws for a missing name; that case and any other failure are caught and
        /// logged.
        /// </summary>
        public void DeleteBoolKey(string name)
        {
            try
            {
                RegistryKey Registrar;
                Registrar = openSubKeyToWrite();
                if (Registrar != null)
                {
                    Registrar.DeleteValue(name);

                    Registrar.Close();
                }
            }
            catch (Exception ex)
            {
                m_dashboard.getDebugPrintInstance().print("DeleteBoolKey: Exception: " + ex.Message);
            }
        }


        /// <summary>
        /// Returns the first value name, in GetValueNames order, that contains the text anywhere,
        /// with case-sensitive matching. It returns an empty string if no name matches or the key
        /// is missing.
        /// </summary>
        public string GetKeyFromPartialName(string name)
        {
            try
            {
                RegistryKey Registrar;
                Registrar = openSubKey();
                if (Registrar == null)
                    return "";

                // The names are copied into the array before Close, so the loop runs after the key
                // is released.
                string[] names = Registrar.GetValueNames();
                Registrar.Close();
                foreach (string key_name in names)
                {
                    if (key_name.Contains(name))
                        return key_name;
                }
            }
            catch (Exception ex)
            {
                m_dashboard.getDebugPrintInstance().print("GetKeyName: Exception: " + ex.Message);
                return "";
            }

            return "";
        }


    }
}
