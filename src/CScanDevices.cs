using System.Collections.Generic;

namespace ObtaRa
{
    /// <summary>
    /// Fills the dashboard's device list from the drive library's scan.
    /// </summary>
    public class CScanDevices
    {
        public enum device_type
        {
            UNKNOWN = 0,
            OTHER_HDD = 1,
            OTHER_SSD = 2,
            SELLETOR_SSD = 3
        }

        public struct device_item
        {
            public NativeMethods.DeviceInfo dl;
            public bool isHWRaid;
            public bool isSWRaid;
            /// <summary>
            /// Another entry before this one has the same serial number.
            /// </summary>
            public bool isDuplicate;
        }

        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        /// <summary>
        /// Replaces the device list; a failed scan leaves it empty.
        /// </summary>
        public int scanDevices()
        {
            NativeMethods.DeviceList devices = new NativeMethods.DeviceList();
            List<device_item> list = new List<device_item>();

            if (NativeMethods.GetDeviceList(ref devices) == 0)
            {
                for (int i = 0; i < devices.count; i++)
                {
                    device_item item = new device_item();
                    item.dl = devices.devices[i];
                    item.isHWRaid = item.dl.hwRaid;
                    item.isSWRaid = item.dl.swRaid;
                    string serial = item.dl.idInfo.Serial_Num;
                    item.isDuplicate = list.Exists(d => d.dl.idInfo.Serial_Num == serial);
                    list.Add(item);
                }
            }
            m_dashboard.m_device_list = list;
            return list.Count;
        }
    }
}
