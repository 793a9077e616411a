// Stands in for the maker's drive library (and the drives behind it): works on simulated
// hardware in the folder named by SELLETOR_HOST (layout in SimHost.cs).
using System;
using System.IO;
using System.Text;
using System.Threading;
using Status = NativeMethods.FENLAVAN_UTIL_STATUS;

namespace SelleTor.ExtremePro
{
    // Progress of a long call; result 4 = progress, percent 0 to 100.
    public delegate void ProgressCallback(int result, int percent);

    public class Errors
    {
        public enum Id { SELLETOR_API_FAILED = 1001, FAILED_CONNECT_RESOURCE_COMPATIBILITY, UPDATE_FW_SUCCESS }
    }

    // Drive operations on the drive chosen with SelectDevice. Status codes are
    // NativeMethods.FENLAVAN_UTIL_STATUS values, 0 = success.
    public class SanMiddle
    {
        private const int PROGRESS = 4;
        private const int STEP_MS = 30;
        // Space the bootable system takes on a stick besides the files copied to it.
        private const ulong BOOT_SYSTEM_SIZE = 64UL * 1048576;

        public void SelectDevice(int portId)
        {
            SimHost.m_selected_port = portId;
        }

        // 1 = the selected drive holds the running system, 0 = not.
        public int IsSystemDrive()
        {
            KeyFile d = SimHost.selected();
            return d != null && d.flag("system_drive") ? 1 : 0;
        }

        public bool IsActivatedSecurityDrive()
        {
            return SecureAPI.SecureDrives.IsActivated(SimHost.m_selected_port);
        }

        public bool IsDriveSED()
        {
            return SecureAPI.SecureDrives.IsSelfEncrypting(SimHost.m_selected_port);
        }

        public bool IsSupportSecureErase()
        {
            return GetSecurityEraseStatus() != NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_INVALID;
        }

        public NativeMethods.SECURE_ERASE_STATUS GetSecurityEraseStatus()
        {
            KeyFile d = SimHost.selected();
            int i = Array.IndexOf(SimHost.SE_STATES, d == null ? "" : d.get("secure_erase"));
            return (NativeMethods.SECURE_ERASE_STATUS)(i + 1);
        }

        // ATA secure erase. A drive with a password needs it (isPassword 1); the erase leaves
        // security disabled.
        public int SecureErase(int mode, string password, int isPassword)
        {
            KeyFile d = SimHost.selected();
            if (d == null)
            {
                return (int)Status.ERROR_DEVICE_UNPLUGGED;
            }
            switch (GetSecurityEraseStatus())
            {
                case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_FROZEN:
                case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_FROZEN_LOCK:
                    return (int)Status.FENLAVAN_UTIL_STATUS_SECURITY_FROZEN;
                case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_LOCK:
                    return (int)Status.FENLAVAN_UTIL_STATUS_FAILED_SECURITY_PREPARE;
                case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_COUNT_EXPIRED:
                    return (int)Status.FENLAVAN_UTIL_STATUS_FAILED_SECURITY_COUNT_EXPIRED;
                case NativeMethods.SECURE_ERASE_STATUS.SECURE_ERASE_INVALID:
                    return (int)Status.FENLAVAN_UTIL_STATUS_FAILED;
            }
            string current = d.get("password");
            if (current != "" && (isPassword == 0 || password != current))
            {
                return (int)Status.FENLAVAN_UTIL_STATUS_FAILED_SET_PASSWORD;
            }
            return erase(d, true);
        }

        public bool IsSupportSanitize()
        {
            KeyFile d = SimHost.selected();
            return d != null && d.flag("sanitize");
        }

        public int Sanitize()
        {
            KeyFile d = SimHost.selected();
            if (d == null)
            {
                return (int)Status.ERROR_DEVICE_UNPLUGGED;
            }
            if (!d.flag("sanitize"))
            {
                return (int)Status.FENLAVAN_UTIL_STATUS_SANITIZE_NOT_SUPPORT;
            }
            if (d.flag("sanitize_frozen"))
            {
                return (int)Status.FENLAVAN_UTIL_STATUS_SANITIZE_FROZEN;
            }
            return erase(d, false);
        }

        public int CreateUSBBootSE(int usbDriveNumber)
        {
            return makeBootStick(usbDriveNumber, "secure_erase", null);
        }

        public int CreateUSBBootSanitize(int usbDriveNumber)
        {
            return makeBootStick(usbDriveNumber, "sanitize", null);
        }

        // True when the firmware server lists a newer version for the selected drive's model;
        // version and notes are filled whenever the model is listed.
        public bool FirmwareUpdateCheck(ref string version, ref string releaseNotes)
        {
            KeyFile d = SimHost.selected();
            string[] entry = d == null ? null : SimHost.firmwareEntry(d.get("model"));
            if (entry == null)
            {
                return false;
            }
            version = entry[1];
            releaseNotes = entry[2];
            return string.CompareOrdinal(entry[1], d.get("firmware")) > 0;
        }

        // Copies the listed .flu of the selected drive's model to targetFile.
        public int DownloadFirmware(string targetFile, ProgressCallback progress)
        {
            try
            {
                KeyFile d = SimHost.selected();
                string[] entry = d == null ? null : SimHost.firmwareEntry(d.get("model"));
                if (entry == null)
                {
                    return (int)Status.ERROR_DOWNLOAD;
                }
                byte[] content = File.ReadAllBytes(SimHost.path("firmware", entry[3]));
                using (FileStream target = new FileStream(targetFile, FileMode.Create))
                {
                    int done = 0;
                    for (int step = 1; step <= 10; step++)
                    {
                        int end = content.Length * step / 10;
                        target.Write(content, done, end - done);
                        done = end;
                        report(progress, step * 10);
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return (int)Status.ERROR_DOWNLOAD;
            }
        }

        // Flashes the .flu into the selected drive; (4, 100) is reported once the drive runs the
        // new firmware.
        public int UpdateFirmwareInWindows(string flufFile, ProgressCallback progress)
        {
            KeyFile d = SimHost.selected();
            string version;
            int ret = checkFirmware(d, flufFile, out version);
            if (ret != 0)
            {
                return ret;
            }
            for (int p = 10; p < 100; p += 10)
            {
                report(progress, p);
            }
            try
            {
                d.set("firmware", version);
            }
            catch (Exception)
            {
                return (int)Status.ERROR_FIRM_FAILED;
            }
            report(progress, 100);
            return 0;
        }

        // Stages the update for the next start as medialess/&lt;uuid&gt;; the uuid is appended.
        public int UpdateFirmwareMediaLess(string flufFile, StringBuilder uuid)
        {
            KeyFile d = SimHost.selected();
            string version;
            int ret = checkFirmware(d, flufFile, out version);
            if (ret != 0)
            {
                return ret;
            }
            string id = Guid.NewGuid().ToString();
            try
            {
                Directory.CreateDirectory(SimHost.path("medialess"));
                File.WriteAllLines(SimHost.path("medialess", id), new string[] {
                    "serial=" + d.get("serial"), "port=" + d.get("port"), "file=" + flufFile, "version=" + version });
            }
            catch (Exception)
            {
                return (int)Status.ERROR_FIRM_FAILED;
            }
            uuid.Append(id);
            return 0;
        }

        // Writes a bootable image that updates the selected drive with the .flu.
        public int CreateISOImage(string isoFile, string flufFile)
        {
            KeyFile d = SimHost.selected();
            string version;
            int ret = checkFirmware(d, flufFile, out version);
            if (ret != 0)
            {
                return ret;
            }
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(isoFile))))
                {
                    return (int)Status.ERROR_CREATE_FOLDER;
                }
                Thread.Sleep(10 * STEP_MS);
                File.WriteAllText(isoFile, "SELLETOR FIRMWARE UPDATE BOOT IMAGE\n" + File.ReadAllText(flufFile));
                return 0;
            }
            catch (Exception)
            {
                return (int)Status.ERROR_CREATE_FOLDER;
            }
        }

        public int CreateUSBBootFFU(int usbDriveNumber, string flufFile)
        {
            string version;
            int ret = checkFirmware(SimHost.selected(), flufFile, out version);
            return ret != 0 ? ret : makeBootStick(usbDriveNumber, "firmware_update", flufFile);
        }

        // Empties the drive's data and volumes; a secure erase also clears the password.
        private int erase(KeyFile d, bool clearPassword)
        {
            try
            {
                DirectoryInfo data = new DirectoryInfo(SimHost.dataFolder(d));
                if (data.Exists)
                {
                    foreach (FileInfo file in data.GetFiles())
                    {
                        file.Delete();
                    }
                    foreach (DirectoryInfo folder in data.GetDirectories())
                    {
                        folder.Delete(true);
                    }
                }
                d.set("volumes", "");
                if (clearPassword)
                {
                    d.set("password", "");
                }
                Thread.Sleep(10 * STEP_MS);
                return 0;
            }
            catch (Exception)
            {
                return (int)Status.FENLAVAN_UTIL_STATUS_FAILED;
            }
        }

        // 0 when the .flu can be read and is made for the drive's model.
        private int checkFirmware(KeyFile d, string flufFile, out string version)
        {
            version = "";
            if (d == null)
            {
                return (int)Status.ERROR_DEVICE_UNPLUGGED;
            }
            KeyFile image;
            try
            {
                image = new KeyFile(flufFile);
            }
            catch (Exception)
            {
                return (int)Status.ERROR_FIRM_FAILED;
            }
            string model = image.get("model");
            version = image.get("version");
            if (model == "" || !d.get("model").Contains(model))
            {
                return (int)Status.ERROR_DEVICE_NOT_COMPATIBLE;
            }
            return version == "" ? (int)Status.ERROR_FIRM_FAILED : 0;
        }

        // Writes the boot files to the stick's SELLETOR folder and takes their space from its free
        // value (a stick made again gives back what the last one took).
        private int makeBootStick(int usbDriveNumber, string purpose, string flufFile)
        {
            KeyFile stick = SimHost.sticks().Find(s => s.number("number", -1) == usbDriveNumber);
            if (stick == null)
            {
                return (int)Status.ERROR_FIRM_USB;
            }
            try
            {
                string boot = Path.Combine(Path.GetDirectoryName(stick.m_path), "SELLETOR");
                string config = Path.Combine(boot, "boot.cfg");
                ulong free = stick.size("free") + (File.Exists(config) ? new KeyFile(config).size("used") : 0);
                ulong need = BOOT_SYSTEM_SIZE + (flufFile == null ? 0 : (ulong)new FileInfo(flufFile).Length);
                if (need > free)
                {
                    return (int)Status.ERROR_NOT_ENOUGH_SPACE;
                }
                Directory.CreateDirectory(boot);
                string text = "purpose=" + purpose + "\nused=" + need + "\n";
                if (flufFile != null)
                {
                    string name = flufFile.Substring(flufFile.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                    File.Copy(flufFile, Path.Combine(boot, name), true);
                    text += "firmware=" + name + "\n";
                }
                File.WriteAllText(config, text);
                Thread.Sleep(10 * STEP_MS);
                stick.set("free", (free - need).ToString());
                return 0;
            }
            catch (Exception)
            {
                return (int)Status.ERROR_FIRM_MAKE_USBBOOT;
            }
        }

        private static void report(ProgressCallback progress, int percent)
        {
            Thread.Sleep(STEP_MS);
            if (progress != null)
            {
                progress(PROGRESS, percent);
            }
        }
    }
}
