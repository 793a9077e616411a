/*
 * Fills the dashboard's USB drive list for display. It calls the native enumeration into the
 * dashboard's shared USBDriveList, then turns each usable drive into a size-labelled name and its
 * drive number. init must run first so the native call has a structure to fill.
 */
using System.Collections.Generic;

namespace ObtaRa
{
    public class CUsbDrives
    {
        private Dashboard m_dashboard;

        /// <summary>
        /// Binary units: 1 GB here is 1024 cubed bytes and 1 MB is 1024 squared bytes.
        /// </summary>
        public static ulong SIZE_1GB = 1073741824;
        public static ulong SIZE_1MB = 1048576;
        public struct drive_item
        {
            public string name;
            public int number;
        }

        private int m_total_usb_drives;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;

            m_dashboard.m_USBdrives = new NativeMethods.USBDriveList();
        }

        public int getUSBDrives()
        {
            // A return of 0 means the native call filled the structure; on any other value the
            // method returns 0 and leaves the dashboard's existing list as it is.
            int ret = NativeMethods.GetUSBDrives(ref m_dashboard.m_USBdrives);

            m_total_usb_drives = 0;
            drive_item item;
            int count = 0;
            string resultStrSize;

            if (ret == 0)
            {
                m_total_usb_drives = m_dashboard.m_USBdrives.count;

                if (m_total_usb_drives > 0)
                {
                    m_dashboard.m_usb_drives_list = new List<drive_item>(m_total_usb_drives);
                    for (int i = 0; i < m_total_usb_drives; i++)
                    {
                        // Drives reporting zero size or zero free space are left out, so the
                        // returned count can be lower than the native count.
                        if (m_dashboard.m_USBdrives.drives[i].size == 0  || m_dashboard.m_USBdrives.drives[i].free == 0)
                        {
                        }
                        else
                        {
                            // Sizes strictly above 1 GB are shown in whole GB, truncated, so
                            // 16,000,000,000 bytes gives 14GB; exactly 1 GB falls to the MB branch
                            // as 1024MB.
                            if (m_dashboard.m_USBdrives.drives[i].size > SIZE_1GB)
                            {
                                resultStrSize = (m_dashboard.m_USBdrives.drives[i].size / SIZE_1GB) + "GB";
                            }
                            else
                            {
                                resultStrSize = (m_dashboard.m_USBdrives.drives[i].size / SIZE_1MB) + "MB";
                            }

                            string comboPrettyPrint = m_dashboard.m_USBdrives.drives[i].driveName + "(" + resultStrSize + ")";
                            item.name = comboPrettyPrint;
                            item.number = m_dashboard.m_USBdrives.drives[i].driveNumber;

                            m_dashboard.m_usb_drives_list.Add(item);
                            count++;
                        }
                    }
                }
            }

            // Returns the number of entries added, not the native total.
            return count;
        }
    }
}
