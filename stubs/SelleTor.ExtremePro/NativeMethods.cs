// Stands in for the maker's drive library (and the drives behind it): works on simulated
// hardware in the folder named by SELLETOR_HOST (layout in SimHost.cs).
using System;
using System.Collections.Generic;
using System.IO;
using SelleTor.ExtremePro;

// The library's interop class: drive scan, USB sticks, disk and health data.
public static class NativeMethods
{
    public enum SATA_SPEED_TYPE { SATA_SPEED_NA = 0, SATA_SPEED_1_5GB = 1, SATA_SPEED_3_0GB = 2, SATA_SPEED_6_0GB = 3 }

    public enum FENLAVAN_UTIL_STATUS
    {
        FENLAVAN_UTIL_STATUS_SUCCESS = 0,
        FENLAVAN_UTIL_STATUS_FAILED = 1,
        ERROR_DEVICE_TIMEOUT, ERROR_DEVICE_UNPLUGGED, ERROR_DOWNLOAD, ERROR_FAILED_GET_INFORMATION,
        ERROR_FAILED_TO_REBOOT, ERROR_FIRM_FAILED, ERROR_FIRM_MAKE_USBBOOT, ERROR_FIRM_USB,
        ERROR_NO_INTERNET, ERROR_NO_SELECT_USB, ERROR_NO_SUPPORT_TYPE_USB, ERROR_NOT_ENOUGH_SPACE,
        ERROR_OS_NOT_SUPPORTED, ERROR_PARSE_INFORMATION, ERROR_CREATE_FOLDER, ERROR_DEVICE_NOT_COMPATIBLE,
        ERROR_FAILED_BCD, FENLAVAN_UTIL_STATUS_SECURITY_FROZEN,
        FENLAVAN_UTIL_STATUS_FAILED_SECURITY_COUNT_EXPIRED, FENLAVAN_UTIL_STATUS_FAILED_SET_PASSWORD,
        FENLAVAN_UTIL_STATUS_FAILED_SECURITY_PREPARE, FENLAVAN_UTIL_STATUS_SANITIZE_NOT_SUPPORT,
        FENLAVAN_UTIL_STATUS_SANITIZE_FROZEN, ERROR_SCSI_INTERFACE
    }

    public enum SECURE_ERASE_STATUS
    {
        SECURE_ERASE_INVALID, SECURE_ERASE_NORMAL, SECURE_ERASE_FROZEN,
        SECURE_ERASE_LOCK, SECURE_ERASE_COUNT_EXPIRED, SECURE_ERASE_FROZEN_LOCK
    }

    public enum FFU_MTHOOD_TYPE { FFU_MTHOOD_FLUF, FFU_MTHOOD_BZIMAGE, FFU_MTHOOD_ISO, FFU_MTHOOD_USB }

    public struct IdentifyDataInfoStruct
    {
        public string FW_Rev;
        public string Model_Name;
        public string Serial_Num;
        public string WWN;
        public ulong Num_Lba;
        public byte[] IdentifyBuf;          // 512 bytes of ATA IDENTIFY DEVICE data
    }

    public struct DeviceInfo
    {
        public IdentifyDataInfoStruct idInfo;
        public uint devType;
        public int portId;
        public string sataRevision;         // e.g. "SATA 3.2"
        public SATA_SPEED_TYPE linkSpeed;
        public bool hwRaid;
        public bool swRaid;
    }

    public struct DeviceList
    {
        public int count;
        public DeviceInfo[] devices;
    }

    public struct USBDrive
    {
        public string driveName;            // "E:"
        public int driveNumber;
        public ulong size;
        public ulong free;
    }

    public struct USBDriveList
    {
        public int count;
        public USBDrive[] drives;
    }

    public struct VolumeInfo
    {
        public string driveName;            // "C:"
        public ulong size;
        public ulong used;
    }

    public struct DiskInfo
    {
        public ulong TotalSize;             // bytes = Num_Lba * 512
        public int VolumeCount;
        public VolumeInfo[] VolumeInfos;
    }

    public struct HealthInfo
    {
        public int temperature;             // Celsius, -1 = not reported
        public int lifeLeft;                // percent, -1 = not reported
    }

    // Scans the drives again on every call. 0 = success.
    public static int GetDeviceList(ref DeviceList list)
    {
        try
        {
            List<KeyFile> drives = SimHost.drives();
            list.count = drives.Count;
            list.devices = new DeviceInfo[drives.Count];
            for (int i = 0; i < drives.Count; i++)
            {
                KeyFile d = drives[i];
                list.devices[i].idInfo.FW_Rev = d.get("firmware");
                list.devices[i].idInfo.Model_Name = d.get("model");
                list.devices[i].idInfo.Serial_Num = d.get("serial");
                list.devices[i].idInfo.WWN = d.get("wwn");
                list.devices[i].idInfo.Num_Lba = d.size("lba");
                list.devices[i].idInfo.IdentifyBuf = SimHost.identify(d);
                list.devices[i].devType = (uint)d.number("type", 0);
                list.devices[i].portId = (int)d.number("port", -1);
                list.devices[i].sataRevision = d.get("sata_revision");
                list.devices[i].linkSpeed = (SATA_SPEED_TYPE)(Array.IndexOf(new string[] { "1.5", "3.0", "6.0" }, d.get("link_speed")) + 1);
                list.devices[i].hwRaid = d.flag("hw_raid");
                list.devices[i].swRaid = d.flag("sw_raid");
            }
            return 0;
        }
        catch (Exception)
        {
            return (int)FENLAVAN_UTIL_STATUS.ERROR_FAILED_GET_INFORMATION;
        }
    }

    public static int GetUSBDrives(ref USBDriveList list)
    {
        try
        {
            List<KeyFile> sticks = SimHost.sticks();
            list.count = sticks.Count;
            list.drives = new USBDrive[sticks.Count];
            for (int i = 0; i < sticks.Count; i++)
            {
                list.drives[i].driveName = Path.GetFileName(Path.GetDirectoryName(sticks[i].m_path));
                list.drives[i].driveNumber = (int)sticks[i].number("number", -1);
                list.drives[i].size = sticks[i].size("size");
                list.drives[i].free = sticks[i].size("free");
            }
            return 0;
        }
        catch (Exception)
        {
            return (int)FENLAVAN_UTIL_STATUS.ERROR_FAILED_GET_INFORMATION;
        }
    }

    // Capacity and volumes ("C:size:used,..." in the drive file) of the drive on a port.
    public static int GetDiskInfo(int portId, ref DiskInfo info)
    {
        try
        {
            KeyFile d = SimHost.drive(portId);
            if (d == null)
            {
                return (int)FENLAVAN_UTIL_STATUS.ERROR_DEVICE_UNPLUGGED;
            }
            List<VolumeInfo> volumes = new List<VolumeInfo>();
            foreach (string entry in d.get("volumes").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Trim().Split(':');
                VolumeInfo volume = new VolumeInfo();
                volume.driveName = parts[0] + ":";
                volume.size = ulong.Parse(parts[1]);
                volume.used = ulong.Parse(parts[2]);
                volumes.Add(volume);
            }
            info.TotalSize = d.size("lba") * 512;
            info.VolumeCount = volumes.Count;
            info.VolumeInfos = volumes.ToArray();
            return 0;
        }
        catch (Exception)
        {
            return (int)FENLAVAN_UTIL_STATUS.ERROR_PARSE_INFORMATION;
        }
    }

    public static int GetHealthInfo(int portId, ref HealthInfo info)
    {
        try
        {
            KeyFile d = SimHost.drive(portId);
            if (d == null)
            {
                return (int)FENLAVAN_UTIL_STATUS.ERROR_DEVICE_UNPLUGGED;
            }
            info.temperature = (int)d.number("temperature", -1);
            info.lifeLeft = (int)d.number("life", -1);
            return 0;
        }
        catch (Exception)
        {
            return (int)FENLAVAN_UTIL_STATUS.ERROR_FAILED_GET_INFORMATION;
        }
    }

    // Whether the drive chosen by SanMiddle.SelectDevice lists the method in its ffu field.
    public static bool IsFFUSupport(FFU_MTHOOD_TYPE method)
    {
        KeyFile d = SimHost.selected();
        string name = method.ToString().Substring("FFU_MTHOOD_".Length).ToLowerInvariant();
        return d != null && Array.IndexOf(d.get("ffu").Replace(" ", "").Split(','), name) >= 0;
    }

    // Removes the staged medialess update. 0 = success.
    public static int CleanMedialess(string uuid)
    {
        try
        {
            string file = SimHost.path("medialess", uuid);
            if (uuid == "" || uuid.IndexOfAny(new char[] { '/', '\\' }) >= 0 || !File.Exists(file))
            {
                return (int)FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
            }
            File.Delete(file);
            return 0;
        }
        catch (Exception)
        {
            return (int)FENLAVAN_UTIL_STATUS.FENLAVAN_UTIL_STATUS_FAILED;
        }
    }
}
