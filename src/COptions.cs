/*
 * Keeps two startup preferences, start with Windows and start minimized, in step across stored
 * boolean values read and written through the dashboard's registry helper, two in-memory flags,
 * and an HTML options panel. init must run first: it stores the dashboard, reads both stored
 * values and re-creates the run-once entry. showMain fills a template resource with text, checkbox
 * states and a language list, then hands it to the page. setStartWithWindows and setStartMinimized
 * toggle the stored values and the flags. The class also holds interop structs, control-code
 * constants and kernel32 imports for disk cache device I/O.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace ObtaRa
{
    public class COptions
    {
        /// <summary>
        /// Assigned only in init, and every other instance method dereferences it, so calling them
        /// before init throws NullReferenceException.
        /// </summary>
        private Dashboard m_dashboard = null;

        /// <summary>
        /// Name of the template read through ReadResource in showMain; its self-closing placeholder
        /// tags are swapped out one by one with string.Replace.
        /// </summary>
        private const string m_resource_html = "settings_options.html";
        /// <summary>
        /// Pattern for one language entry: buildLanguages puts the culture name in NUMBER, the
        /// display name in NAME, and either "selected" or an empty string in SELECTED, so a match
        /// on "de-DE" yields value de-DE, the word selected, and the label Deutsch.
        /// </summary>
        private const string m_language_item = "<option value=\"<NUMBER/>\" <SELECTED/> ><NAME/></option>";

        /// <summary>
        /// Stored value names; StartMinimized is public so other code can address the same stored
        /// value.
        /// </summary>
        private const string m_reg_start_with_windows = "StartWithWindows";
        public const string m_reg_start_minimized = "StartMinimized";

        /// <summary>
        /// In-memory copies of the two preferences; showMain forces m_is_minimized to false
        /// whenever m_is_start_windows is false, so minimized only counts while starting with
        /// Windows.
        /// </summary>
        private bool m_is_start_windows = false;
        private bool m_is_minimized = false;

        /// <summary>
        /// Start-minimized takes precedence: when its stored value is true, both flags become true
        /// whatever StartWithWindows holds. Only when it is false is StartWithWindows checked. With
        /// neither set, both flags stay false and nothing is written.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;

            if (m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_minimized))
            {
                // The run-once entry is re-created on each init, and its argument matches the
                // minimized choice, true here and false in the branch below.
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(true);
                m_is_minimized = true;
                m_is_start_windows = true;
            }
            else
            {
                if (m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_with_windows))
                {
                    m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(false);
                    m_is_start_windows = true;
                    m_is_minimized = false;
                }
            }
        }

        /// <summary>
        /// Returns the flag set by init or the last toggle, not a fresh read of the stored value.
        /// </summary>
        public bool isStartWithWindows()
        {
            return m_is_start_windows;
        }

        /// <summary>
        /// The start-with-Windows block must run before the minimized block, because it can clear
        /// m_is_minimized; when start-with-Windows is off, the minimized box therefore renders
        /// unchecked and the DISABLED placeholder gets "disabled".
        /// </summary>
        public void showMain()
        {
            string optionsHTML = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);

            optionsHTML = optionsHTML.Replace("<START_WINDOWS_TITLE/>", m_dashboard.getText("options_start_with_windows"));
            optionsHTML = optionsHTML.Replace("<START_MINIMIZED_TITLE/>", m_dashboard.getText("options_start_minimized_windows"));
            optionsHTML = optionsHTML.Replace("<SELECT_LANGUAGE_TITLE/>", m_dashboard.getText("options_select_language"));

            // Click handlers call methods on window.external, the object the hosting form exposes
            // to page script.
            optionsHTML = optionsHTML.Replace("<ON_CLICK_START_WINDOWS/>", "javascript:external.NavStartWithWindows();");
            if (m_is_start_windows == true)
            {
                optionsHTML = optionsHTML.Replace("<START_WINDOWS_VALUE/>", "checked");
                optionsHTML = optionsHTML.Replace("<DISABLED/>", "");
            }
            else
            {
                optionsHTML = optionsHTML.Replace("<START_WINDOWS_VALUE/>", "");
                optionsHTML = optionsHTML.Replace("<DISABLED/>", "disabled");
                m_is_minimized = false;
            }

            optionsHTML = optionsHTML.Replace("<ON_CLICK_MINIMIZED/>", "javascript:external.NavStartMinimized();");
            if (m_is_minimized == true)
            {
                optionsHTML = optionsHTML.Replace("<MINIMIZED_WINDOWS_VALUE/>", "checked");
            }
            else
            {
                optionsHTML = optionsHTML.Replace("<MINIMIZED_WINDOWS_VALUE/>", "");
            }

            // The current culture string is matched exactly against each language's value, so only
            // one entry is marked selected, or none if nothing matches.
            optionsHTML = optionsHTML.Replace("<SELECT_LANGUAGE/>", buildLanguages(m_dashboard.getCurrentCulture()));


            // The finished HTML is passed with the target name SettingsSubPanel, so each call
            // rebuilds the whole panel from the current flags.
            m_dashboard.getJavascriptInstance().PutInnerJS("SettingsSubPanel", optionsHTML);

            // Tooltip for the StartWindowsTip element, with title and body from the text table and
            // offsets 20 and -24.
            m_dashboard.getTooltipsInstance().createTooltip("StartWindowsTip", m_dashboard.getText("tooltip_options_start_with_windows_title"), m_dashboard.getText("tooltip_options_start_with_windows"), 20, -24);
        }

        /// <summary>
        /// Builds seventeen option entries in a fixed order, each from a fresh copy of
        /// m_language_item, and concatenates them. String.Compare returns 0 only for equal strings,
        /// and a null strSelected compares unequal to every entry, so no entry is selected in that
        /// case.
        /// </summary>
        private string buildLanguages(string strSelected)
        {
            string languages = "";

            // Each block restarts from the template, because the previous block's Replace calls
            // left no placeholders in languages.
            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "cs-CZ");
            languages = languages.Replace("<NAME/>", "Čeština");
            if (String.Compare(strSelected, "cs-CZ") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            // strTemp accumulates the output; every later block appends its finished entry here.
            string strTemp = languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "da-DK");
            languages = languages.Replace("<NAME/>", "Dansk");
            if (String.Compare(strSelected, "da-DK") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "nl-NL");
            languages = languages.Replace("<NAME/>", "Nederlands");
            if (String.Compare(strSelected, "nl-NL") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "en-US");
            languages = languages.Replace("<NAME/>", "English");
            if (String.Compare(strSelected, "en-US") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "fr-FR");
            languages = languages.Replace("<NAME/>", "Français");
            if (String.Compare(strSelected, "fr-FR") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "de-DE");
            languages = languages.Replace("<NAME/>", "Deutsch");
            if (String.Compare(strSelected, "de-DE") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "it-IT");
            languages = languages.Replace("<NAME/>", "Italiano");
            if (String.Compare(strSelected, "it-IT") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "ja-JP");
            languages = languages.Replace("<NAME/>", "日本語");
            if (String.Compare(strSelected, "ja-JP") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "ko-KR");
            languages = languages.Replace("<NAME/>", "한국어");
            if (String.Compare(strSelected, "ko-KR") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "pl-PL");
            languages = languages.Replace("<NAME/>", "Polski");
            if (String.Compare(strSelected, "pl-PL") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "pt-PT");
            languages = languages.Replace("<NAME/>", "Português");
            if (String.Compare(strSelected, "pt-PT") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "ru-RU");
            languages = languages.Replace("<NAME/>", "Pусский");
            if (String.Compare(strSelected, "ru-RU") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            // The Chinese entries use the culture names zh-CHS and zh-CHT, so a current culture of
            // zh-CN or zh-TW matches neither and leaves both unselected.
            languages = languages.Replace("<NUMBER/>", "zh-CHS");
            languages = languages.Replace("<NAME/>", "简体中文");
            if (String.Compare(strSelected, "zh-CHS") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "es-ES");
            languages = languages.Replace("<NAME/>", "Español");
            if (String.Compare(strSelected, "es-ES") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "sv-SE");
            languages = languages.Replace("<NAME/>", "Svenskt");
            if (String.Compare(strSelected, "sv-SE") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "zh-CHT");
            languages = languages.Replace("<NAME/>", "繁體中文");
            if (String.Compare(strSelected, "zh-CHT") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            languages = m_language_item;
            languages = languages.Replace("<NUMBER/>", "tr-TR");
            languages = languages.Replace("<NAME/>", "Türkçe");
            if (String.Compare(strSelected, "tr-TR") == 0)
            {
                languages = languages.Replace("<SELECTED/>", "selected");
            }
            else
            {
                languages = languages.Replace("<SELECTED/>", "");
            }

            strTemp += languages;

            // Concatenation of all seventeen entries, ready for the SELECT_LANGUAGE placeholder.
            return strTemp;
        }

        /// <summary>
        /// The toggle direction comes from the stored StartWithWindows value, not from
        /// m_is_start_windows. Turning it off also clears StartMinimized and both flags. Turning it
        /// on leaves StartMinimized untouched and creates a run-once entry with false.
        /// </summary>
        public void setStartWithWindows()
        {
            m_is_start_windows = m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_with_windows);
            if (m_is_start_windows)
            {
                // disable
                m_dashboard.getRegHelperInstance().DeleteRegRunOnceKey();
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_with_windows, false);
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_minimized, false);
                m_is_start_windows = false;
                m_is_minimized = false;
            }
            else
            {
                // enable
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(false);
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_with_windows, true);
                m_is_start_windows = true;
            }

            // Redraws the panel so the checkbox, the disabled state and the minimized box reflect
            // the new flags.
            showMain();
        }

        /// <summary>
        /// Turns minimized off only when the flag says start-with-Windows is on and the stored
        /// minimized value is true. Every other case turns it on, including when start-with-Windows
        /// is off. The panel is not redrawn here.
        /// </summary>
        public void setStartMinimized()
        {
            m_is_minimized = m_dashboard.getRegHelperInstance().GetBoolValueKey(m_reg_start_minimized);
            if ((m_is_start_windows == true) && (m_is_minimized == true))
            {
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_minimized, false);
                // Turning minimized off keeps the run-once entry but re-creates it with false,
                // matching the entry that enabling start-with-Windows creates.
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(false);
                m_is_minimized = false;
            }
            else
            {
                m_dashboard.getRegHelperInstance().SetBoolValueKey(m_reg_start_minimized, true);
                m_dashboard.getRegHelperInstance().CreateRegRunOnceKey(true);
                m_is_minimized = true;
            }
        }

        /// <summary>
        /// Layout for a disk cache setting buffer. Struct fields are laid out sequentially, and
        /// MarshalAs I1 makes the bool a single byte instead of the default four-byte Win32 BOOL.
        /// </summary>
        public struct DiskCacheSetting
        {
            public static readonly int SizeOf;

            public int Version;

            public DiskCacheState State;

            [MarshalAs(UnmanagedType.I1)]
            public bool IsPowerProtected;

            /// <summary>
            /// Computes the unmanaged size once, when the type is first used, so callers can size
            /// buffers from SizeOf without calling Marshal again.
            /// </summary>
            static DiskCacheSetting()
            {
                SizeOf = Marshal.SizeOf(typeof(DiskCacheSetting));
            }
        }

        /// <summary>
        /// Values are 0, 1 and 2 in declaration order, matching their use as the State field.
        /// </summary>
        public enum DiskCacheState
        {
            Normal,
            WriteThroughNotSupported,
            ModifyUnsuccessful
        }

        /// <summary>
        /// Sequential layout with default packing, so padding follows the three byte fields before
        /// ReadRetentionPriority.
        /// </summary>
        public struct DISK_CACHE_INFORMATION
        {
            public byte ParametersSavable;
            public byte ReadCacheEnabled;
            public byte WriteCacheEnabled;

            public int ReadRetentionPriority;      // defines retention priorities of cached data for each of a set of types
            public int WriteRetentionPriority;     // valid values are the following contents of the DISK_CACHE_RETENTION_PRIORITY enum

            public short DisablePrefetchTransferLength; //sectors
            public byte PrefetchScalar;
        }

        private const Int32 IOCTL_DISK_GET_CACHE_SETTING = 475360;
        private const Int32 IOCTL_DISK_SET_CACHE_SETTING = 508132;
        private const Int32 IOCTL_DISK_SET_CACHE_INFORMATION = 508120;
        private const Int32 IOCTL_DISK_GET_CACHE_INFORMATION = 475348;

        /// <summary>
        /// The value CreateFile returns on failure; the IntPtr result is compared against it.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;

        /// <summary>
        /// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error; with no
        /// CharSet given, strings are marshalled as ANSI.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr CreateFile(
        string FileName,          // file name
        uint DesiredAccess,       // access mode
        uint ShareMode,           // share mode
        IntPtr SecurityAttributes, // SD
        uint CreationDisposition,  // how to create
        uint FlagsAndAttributes,   // file attributes
        IntPtr hTemplate     // handle to template file
        );

        /// <summary>
        /// Buffers are raw IntPtr, so the caller allocates unmanaged memory of the right size and
        /// passes its length; lpBytesReturned receives the number of bytes written.
        /// </summary>
        [DllImport("KERNEL32", SetLastError = true)]
        public static extern bool DeviceIoControl(
        IntPtr hDevice,                // handle to device
        uint IoControlCode,          // operation
        IntPtr lpInBuffer,            // input data buffer
        uint InBufferSize,           // size of input data buffer
        IntPtr lpOutBuffer,           // output data buffer
        uint nOutBufferSize,         // size of output data buffer
        ref uint lpBytesReturned,     // byte count
        IntPtr lpOverlapped          // overlapped information
        );

        /// <summary>
        /// Returns nonzero on success and zero on failure, with the error code available through
        /// SetLastError.
        /// </summary>
        [DllImport("KERNEL32", SetLastError = true)]
        public static extern int CloseHandle(
              IntPtr hObject   // handle to object
            );
    }
}
