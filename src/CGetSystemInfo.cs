using System;

namespace ObtaRa
{
    /// <summary>
    /// Windows versions in release order, so that they compare as numbers.
    /// </summary>
    public enum EWinVersion
    {
        eWIN_UNKNOWN = 0,
        eWIN_XP = 1,
        eWIN_VISTA = 2,
        eWIN_7 = 3,
        eWIN_8 = 4,
        eWIN_8_1 = 5,
        eWIN_SERVER_2012R2 = 6,
        eWIN_10 = 7
    }

    /// <summary>
    /// The Windows version, read from the registry, and whether the system is 64-bit.
    /// </summary>
    public class CGetSystemInfo
    {
        /// <summary>
        /// The same members and values as EWinVersion.
        /// </summary>
        public enum windows_version
        {
            WIN_UNKNOWN = 0,
            WIN_XP = 1,
            WIN_VISTA = 2,
            WIN_7 = 3,
            WIN_8 = 4,
            WIN_8_1 = 5,
            WIN_SERVER_2012R2 = 6,
            WIN_10 = 7
        }

        private const string m_reg_current_version = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public EWinVersion win_version = EWinVersion.eWIN_UNKNOWN;
        public int m_bIs64Bit = 0;

        public void init(CRegHelper regHelper)
        {
            m_bIs64Bit = Environment.Is64BitOperatingSystem ? 1 : 0;

            // Windows 10 keeps "6.3" in CurrentVersion and sets CurrentMajorVersionNumber.
            if (regHelper.GetStringValueKey(m_reg_current_version, "CurrentMajorVersionNumber") == "10")
            {
                win_version = EWinVersion.eWIN_10;
                return;
            }
            switch (regHelper.GetStringValueKey(m_reg_current_version, "CurrentVersion"))
            {
                case "5.1":
                case "5.2": win_version = EWinVersion.eWIN_XP; break;
                case "6.0": win_version = EWinVersion.eWIN_VISTA; break;
                case "6.1": win_version = EWinVersion.eWIN_7; break;
                case "6.2": win_version = EWinVersion.eWIN_8; break;
                case "6.3":
                    if (regHelper.GetStringValueKey(m_reg_current_version, "ProductName").Contains("Server"))
                        win_version = EWinVersion.eWIN_SERVER_2012R2;
                    else
                        win_version = EWinVersion.eWIN_8_1;
                    break;
            }
        }
    }
}
