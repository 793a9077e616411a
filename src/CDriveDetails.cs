/*
 * Builds the HTML drive-details panel for the dashboard's selected drive. It fills a template
 * resource with summary values: model, serial, maximum LBA, WWN, SATA revision, link speed, and 4K
 * alignment taken from WMI partition offsets. When options are expanded, it also fills in a table
 * that decodes the raw ATA IDENTIFY buffer word by word. showMain drives the flow: it reads the
 * template, calls getDriveSummary, optionally calls getDriveIdentifyTable, then pushes the
 * finished markup into the page through the dashboard's JavaScript bridge. The table rows are
 * produced by the addSummaryRow and addSummaryGroup helpers, which append to a shared
 * StringBuilder and a shared row counter that getDriveIdentifyTable resets on each build. init
 * must run first, because every method reaches the dashboard through m_dashboard.
 */
using System;
using System.Management;
using ObtaRa.Properties;
using SecureAPI;
using System.Text;

namespace ObtaRa
{
    /// <summary>
    /// One instance keeps two kinds of state between calls. The panel's expanded or collapsed state
    /// lives in m_showOption and m_first. The table builder's state lives in identifyInfo and
    /// m_identify_count. Because the builder state is held in fields rather than locals, a new
    /// table build replaces the previous builder and restarts the row count.
    /// </summary>
    public class CDriveDetails
    {
        /// <summary>
        /// Set only by init. showMain, getDriveSummary, getDriveTipSummary and the error path of
        /// is4kAlligned all dereference it, so each of them needs init to have been called with a
        /// non-null dashboard.
        /// </summary>
        Dashboard m_dashboard;
        /// <summary>
        /// Resource name handed to the code helper's ReadResource in showMain. The returned text is
        /// the page template whose placeholder tags (MODEL_NAME, SERIAL, OPTIONS, IDENTIFY_VALUES
        /// and so on) are replaced one by one with String.Replace.
        /// </summary>
        const String m_resource_html = "drive_details.html";

        /// <summary>
        /// Template for one table row with three cells: word index, bit and title, and value.
        /// addSummaryRow copies it and replaces STYLE_NAME with evenRow or oddRow,
        /// SUMMARY_ITEM_WORD with the word label, SUMMARY_ITEM_NAME with the bit and title text,
        /// and SUMMARY_ITEM_VALUE with the decoded value.
        /// </summary>
        String HTML_SUMMARY_ITEM = "<tr class='<STYLE_NAME/>' height='25'><td class=\"tdValue\"  width='70'><SUMMARY_ITEM_WORD/></td> <td class=\"tdValue\" width='320'><SUMMARY_ITEM_NAME/></td><td class=\"tdValue\" width='260'><SUMMARY_ITEM_VALUE/></td></tr>";
        /// <summary>
        /// Template for a heading row that spans all three columns. addSummaryGroup fills only
        /// SUMMARY_ITEM_NAME and does not advance the row counter, so the even/odd striping
        /// continues unbroken across group headings.
        /// </summary>
        String HTML_SUMMARY_GROUP = "<tr><td colspan=\"3\" class=\"tableField\" width = '750'><SUMMARY_ITEM_NAME/></td></tr>";

        /// <summary>
        /// WMI query prefix. is4kAlligned appends the drive's port index as the DiskIndex value,
        /// for example "...WHERE DiskIndex=2", and reads StartingOffset from each returned
        /// partition.
        /// </summary>
        static String m_query = "SELECT StartingOffset FROM Win32_DiskPartition WHERE DiskIndex=";

        /// <summary>
        /// True until showMain has completed one render for a valid device. While it is true,
        /// showMain ignores the caller's flag and renders the collapsed view, so the first display
        /// never includes the identify table. If showMain returns early because no valid device is
        /// selected, the flag stays true.
        /// </summary>
        bool m_first = true;

        /// <summary>
        /// Row accumulator for the identify table. getDriveIdentifyTable creates a new builder at
        /// the start of every build. addSummaryRow and addSummaryGroup append to whatever builder
        /// is current, so calling them before any table build would find this field null.
        /// </summary>
        StringBuilder identifyInfo;
        /// <summary>
        /// Number of data rows appended so far in the current table. addSummaryRow uses its parity
        /// to choose the row style and then increments it. Group headings leave it unchanged.
        /// </summary>
        int m_identify_count = 0;

        /// <summary>
        /// Two-entry lookup tables indexed by a single decoded bit: index 0 is the text for a clear
        /// bit and index 1 for a set bit. Each caller masks its bit and shifts it down to position
        /// 0 before indexing, so the index is always 0 or 1. For bit 0 no shift is needed, because
        /// masking alone already yields 0 or 1.
        /// </summary>
        readonly String[] sv_supported = { "Not Supported", "Supported" };
        readonly String[] sv_enabled = { "Disabled", "Enabled" };
        readonly String[] sv_boolean = { "False", "True" };
        readonly String[] sv_yes_no_message = { "No", "Yes" };

        /// <summary>
        /// Current expanded state of the options section. showMain writes it on every call, forcing
        /// it to false on the first render, and it decides whether the identify table is built and
        /// inserted.
        /// </summary>
        public bool m_showOption = false;

        #region "Definition"
        /// <summary>
        /// Titles for identify-table rows. Each numeric suffix names the IDENTIFY word and, after
        /// the underscore, the bit or bit range shown beside it. For example, WORD49_8 is passed
        /// with word 49 and bit 8, and WORD106_3_0 with word 106 and bits 3:0. Some rows pass a
        /// literal string with the same text instead of the constant.
        /// </summary>
        public const String WORD1 = "# of Cylinders";
        public const String WORD2 = "Specific Configuration-Set Features";
        public const String WORD3 = "# of Heads";
        public const String WORD6 = "# of Sectors";
        public const String WORD7 = "Current Capacity in Sectors";
        public const String WORD22 = "# of ECC Bytes";
        public const String WORD47 = "Read/Write Multiple Commands";
        public const String WORD47_3_0 = "Maximum Sectors per Block";
        public const String WORD48_0 = "Trusted Computing feature set is supported";
        public const String WORD49 = "LBA Mode Supported";
        public const String WORD49_8 = "DMA Supported";
        public const String WORD49_10 = "IORDY can be disabled";
        public const String WORD49_11 = "IORDY Operation Supported";
        public const String WORD49_13 = "Standby Timer Supported";
        public const String WORD51_8 = "PIO Data Xfer Cycle Timing Mode";
        public const String WORD53 = "Ultra-DMA Modes Supported";
        public const String WORD54 = "Current Cylinders";
        public const String WORD55 = "Current Heads";
        public const String WORD56 = "Current Sectors";
        public const String WORD59 = "Current Sectors per Block";
        public const String WORD59_8 = "Sanitize Status";
        public const String WORD59_12 = "Sanitize Feature Set Supported";
        public const String WORD59_13 = "CRYPTO SCRAMBLE EXT Command";
        public const String WORD59_14 = "OVERWRITE EXT Command";
        public const String WORD59_15 = "BLOCK ERASE EXT Command";
        public const String WORD60_61 = "# of User Addressable Sectors";
        public const String WORD63 = "DMA Mode Supported";
        public const String WORD_64 = "Advanced PIO Modes Supported";
        public const String WORD65 = "Minimum DMA Cycle Time (ns)";
        public const String WORD66 = "Recommend DMA Cycle Time (ns)";
        public const String WORD67 = "Min PIO Cycle Time without IORDY (ns)";
        public const String WORD68 = "Min PIO Cycle Time with IORDY (ns)";
        public const String WORD69_5 = "Read 0's after Trim";
        public const String WORD69_6 = "Optional 28-bit Commands Not Supported";
        public const String WORD69_7 = "eDrive Supported";
        public const String WORD69_8 = "Download Microcode DMA Command Supported";
        public const String WORD69_9 = "Set MAX DMA Commands Supported";
        public const String WORD69_10 = "Write Buffer DMA Supported";
        public const String WORD69_11 = "Read Buffer DMA Supported";
        public const String WORD69_12 = "DCO DMA Commands Supported";
        public const String WORD69_14 = "Deterministic Behavior";
        public const String WORD69_15 = "CFast Specification Supported";
        public const String WORD75 = "Queue Depth";
        public const String WORD76_1_3 = "SATA Revision";
        public const String WORD76_4 = "NCQ Streaming Supported";
        public const String WORD76_5 = "NCQ Queue Management Cmnd Supported";
        public const String WORD76_8 = "NCQ Feature Set";
        public const String WORD76_9 = "Host Initiated Pwr Management (HIPM)";
        public const String WORD76_10 = "Phy Event Counters";
        public const String WORD76_11 = "Unload while NCQ cmnds outstanding";
        public const String WORD76_12 = "NCQ Priority Information";
        public const String WORD76_13 = "Host Auto Partial-to-Slumber Transitions";
        public const String WORD76_14 = "Device Auto Partial-to-Slumber Transitions";
        public const String WORD76_15 = "Read Log DMA Ext = Read Log Ext";
        public const String WORD77 = "SATA Negotiated Link Speed";
        public const String WORD78_1 = "Non-Zero Buffer Offsets";
        public const String WORD78_2 = "DMA Setup Auto-activation";
        public const String WORD78_3 = "Device Initiated Pwr Management (DIPM)";
        public const String WORD78_4 = "In-Order Data Delivery";
        public const String WORD78_6 = "Software Settings Preservation (SSP)";
        public const String WORD78_8 = "PHYSLP";
        public const String WORD79_7 = "Automatic Partial to Slumber transitions enabled";
        public const String WORD80 = "Major version number";
        public const String WORD81 = "Minor version number";
        public const String WORD82_0 = "S.M.A.R.T. Feature Set";
        public const String WORD82_1 = "Security Mode Feature Set";
        public const String WORD82_2 = "Removable Media Feature Set";
        public const String WORD82_3 = "Power Management Feature Set";
        public const String WORD82_5 = "Write Cache";
        public const String WORD82_6 = "Look-Ahead";
        public const String WORD82_7 = "Release Interrupt";
        public const String WORD82_8 = "SERVICE Interrupt";
        public const String WORD82_9 = "DEVICE RESET Command";
        public const String WORD82_10 = "Host Protected Area (HPA) Feature Set";
        public const String WORD82_12 = "WRITE BUFFER Command";
        public const String WORD82_13 = "READ BUFFER Command";
        public const String WORD82_14 = "NOP Command";
        public const String WORD83_0 = "DOWNLOAD MICROCODE Command";
        public const String WORD83_1 = "TCQ-Tagged Command Queuing Feature Set";
        public const String WORD83_2 = "CFA Feature Set";
        public const String WORD83_3 = "APM-Advanced Power Management Feature Set";
        public const String WORD83_5 = "PUIS-Powerup in Standby Feature Set";
        public const String WORD83_8 = "SET MAX Security Extension";
        public const String WORD83_9 = "AAM-Automatic Acoustic Management";
        public const String WORD83_10 = "48-bit Feature Set";
        public const String WORD83_11 = "DCO-Device Overlay Feature Set";
        public const String WORD83_12 = "Flush Cache Command";
        public const String WORD83_13 = "Flush Cache Ext Command";
        public const String WORD84_0 = "S.M.A.R.T. Error Logging";
        public const String WORD84_1 = "S.M.A.R.T. Self-Test";
        public const String WORD84_2 = "Media Serial Number";
        public const String WORD84_3 = "Media Card Pass Through Command Set";
        public const String WORD84_5 = "General Purpose Logging Feature Set";
        public const String WORD84_6 = "Write DMA/Multiple FUA Ext";
        public const String WORD84_8 = "64-bit WWN";
        public const String WORD85_0 = "S.M.A.R.T. Feature Set";
        public const String WORD85_1 = "Security Mode Feature Set";
        public const String WORD85_3 = "Power Management Feature Set";
        public const String WORD85_5 = "Write Cache";
        public const String WORD85_6 = "Look-Ahead";
        public const String WORD85_7 = "Release Interrupt";
        public const String WORD85_8 = "SERVICE Interrupt";
        public const String WORD85_9 = "DEVICE RESET Command";
        public const String WORD85_10 = "Host Protected Area (HPA) Feature Set";
        public const String WORD85_12 = "WRITE BUFFER Command";
        public const String WORD85_13 = "READ BUFFER Command";
        public const String WORD85_14 = "NOP Command";
        public const String WORD86_0 = "DOWNLOAD MICROCODE Command";
        public const String WORD86_2 = "CFA Feature Set";
        public const String WORD86_3 = "APM-Advanced Power Management Feature Set";
        public const String WORD86_5 = "PUIS-Powerup in Standby Feature Set";
        public const String WORD86_8 = "SET MAX Security Extension";
        public const String WORD86_9 = "AAM-Automatic Acoustic Management";
        public const String WORD86_10 = "48-bit Feature Set";
        public const String WORD86_11 = "DCO-Device Overlay Feature Set";
        public const String WORD86_12 = "Flush Cache Command";
        public const String WORD86_13 = "Flush Cache Ext Command";
        public const String WORD88 = "Ultra-DMA Mode Supported";
        public const String WORD89 = "Security Erase Time";
        public const String WORD90 = "Enhanced Mode Security Erase Time";
        public const String WORD91_15_8 = "Advanced Power Management Level";
        public const String WORD92 = "Master Password Revision Code";
        public const String WORD100_103 = "# of 48-bit User Addressable Sectors";
        public const String WORD105 = "Max # of 512-byte blocks per DATA SET MANAGEMENT command";
        public const String WORD106_3_0 = "2x logical sectors per physical sector";
        public const String WORD106_13 = "Device has multiple logical sectors per physical sector";
        public const String WORD108_15_12 = "IEEE - Naming Authority";
        public const String WORD109 = "Organization Unique Identifier";
        public const String WORD111 = "36-bit Unique Identifier";
        public const String WORD119_1 = "Write-Read-Verify Feature Set";
        public const String WORD119_2 = "Write Uncorrectable EXT Command";
        public const String WORD119_3 = "Read/Write Log DMA Ext Commands";
        public const String WORD119_4 = "Download Microcode with Mode 3";
        public const String WORD119_5 = "Free-fall Control Feature Set";
        public const String WORD119_6 = "Extended Status Reporting Feature Set";
        public const String WORD119_7 = "Extended Power Condition Feature Set";
        public const String WORD128_0 = "Security Status";
        public const String WORD128_1 = "Security Enabled";
        public const String WORD128_2 = "Security Locked";
        public const String WORD128_3 = "Security Frozen";
        public const String WORD128_4 = "Security Count Expired";
        public const String WORD128_5 = "Enhanced Security Erase Support";
        public const String WORD128_8 = "Security Level";
        public const String WORD160_11 = "Maximum Current";
        public const String WORD160_13 = "Power Level 1 Commands";
        public const String WORD160_15 = "Power Requirement Description";
        public const String WORD164_8_6 = "PIO Mode Active";
        public const String WORD168 = "Device Nominal Form Factor";
        public const String WORD169_0 = "TRIM Command";
        public const String WORD206 = "SCT Command Transport";
        public const String WORD206_0 = "The SCT Command Transport is supported";
        public const String WORD206_2 = "The SCT Write Same command is supported";
        public const String WORD206_3 = "The SCT Error Recovery Control command is supported";
        public const String WORD206_4 = "The SCT Feature Control command is supported";
        public const String WORD206_5 = "The SCT Data Tables command is supported";
        public const String WORD209 = "Logical Sector Offset";
        public const String WORD222 = "Transport Major Version";
        public const String WORD223 = "Transport Minor Version";
        public const String WORD234 = "Minimum number of 512-byte data blocks";
        public const String WORD235 = "Maximum number of 512-byte data blocks";

        /// <summary>
        /// Headings passed to addSummaryGroup. Each one opens a section of related bit rows in the
        /// identify table. Sections guarded by a validity test only get their heading when that
        /// test passes, so heading and rows appear or disappear together.
        /// </summary>
        public const String GROUP_ADDSUPPORT = "Additional Supported";
        public const String GROUP_COMMMANDSETSUPPORT = "Command Set Supported";
        public const String GROUP_FEATUREEXTSUPPORT = "Command Set/Feature Supported Extension";
        public const String GROUP_COMMMANDSETENABLED = "Command Set/Feature Enabled";
        public const String GROUP_COMMMANDSETSSUPPORT = "Command Sets Supported";
        public const String GROUP_SATA_SPECIFIC = "SATA-Specific";
        public const String GROUP_SATA_FEATURES = "SATA Features Supported";
        public const String GROUP_SATA_FEATURESENABLED = "SATA Features Enabled";
        public const String GROUP_EXTENEDCOMMANDS = "Extended Commands/Features Supported";
        public const String GROUP_EXTENEDENABLE = "Extended Commands/Features Enabled";
        /// <summary>
        /// Row titles with no word number. They are used through the two-argument addSummaryRow
        /// overload, which leaves the word cell empty.
        /// </summary>
        public const String UDMA_ACTIVE = "Ultra-DMA Mode Active";
        public const String DMA_ACTIVE = "DMA Mode Active";

        /// <summary>
        /// Fixed value strings. VALUE_PATA and VALUE_SATA begin the transport-version text and are
        /// followed by comma-terminated entries; the final character is then trimmed. When no entry
        /// is appended, that trim removes the trailing colon instead, giving for example "Serial
        /// (SATA) ".
        /// </summary>
        public const String VALUE_PATA = "Parallel (PATA) :";
        public const String VALUE_SATA = "Serial (SATA) :";
        public const String VALUE_RESERVED = "Reserved";
        public const String VALUE_UNKNOWN = "Unknown";
        public const String VALUE_NONE = "None";
        public const String VALUE_MAXIMUM = "Maximum";
        public const String VALUE_HIGH = "High";
        public const String VALUE_NOTDEFINED = "Not Defined";
        public const String VALUE_VALID = "Valid";
        public const String VALUE_NOTVALID = "Not Valid";

        #endregion

        #region "CONSTANTS"

        /// <summary>
        /// The offset constants in this region are byte offsets into the IDENTIFY buffer, equal to
        /// twice the word number shown in the table. For example, NUM_OF_CYLINDERS = 2 is read for
        /// word 1, and MAJOR_VERSION_NUMBER = 160 for word 80. The _BIT constants are bit positions
        /// within the 16-bit word read at that offset, used as 1 &lt;&lt; bit. The _MASK constants
        /// are applied directly to the word.
        /// </summary>
        public const int GENERAL_CONFIG_WORD = 0;
        public const int DEVICE_TYPE_BIT = 15;
        public const int REMOVABLE_DEVICE_BIT = 7;
        public const int FIXED_DEVICE_BIT = 6;

        /// <summary>
        /// Words 1, 2, 3 and 6 and the following fields. The string fields (serial at byte 20 for
        /// 20 bytes, firmware at 46 for 8, model at 54 for 40) are not read here: the summary uses
        /// the Serial_Num and Model_Name strings already supplied in the identify struct.
        /// </summary>
        public const int NUM_OF_CYLINDERS = 2;
        public const int SPECIFIC_CONFIGURATION = 4;
        public const int NUM_OF_HEADS = 6;
        public const int RETIRED_4 = 8;
        public const int RETIRED_5 = 10;
        public const int NUM_OF_SECTORS = 12;
        public const int CURRENT_CAPACITY_CHS = 14;
        public const int SERIAL_NUMBER_OFFSET = 20;
        public const int SERIAL_NUMBER_LEN = 20;
        public const int RETIRED_20 = 40;
        public const int RETIRED_21 = 42;
        public const int ECC_BYTES = 44;
        public const int FIRMWARE_REVISION_OFFSET = 46;
        public const int FIRMWARE_REVISION_LEN = 8;
        public const int MODEL_NAME_OFFSET = 54;
        public const int MODEL_NAME_LEN = 40;

        /// <summary>
        /// Word 47. getDriveIdentifyTable tests and prints only the low byte (identifyBuf[94] &amp;
        /// 0xff), so the "supported" decision and the shown count both come from that byte.
        /// </summary>
        public const int RW_MULTIPLE_COMMANDS = 94;
        public const int RW_MULTIPLE_VALID_BIT = 15;
        public const int RW_MULTIPLE_VALUE_MASK = 0xff;

        public const int TRUSTED_FEATURE_SET = 96;
        public const int TFS_SUPPORTED_BIT = 0;
        public const int TFS_MANDATORY_BIT = 14;

        /// <summary>
        /// Word 49 capability bits. They are read in several places: LBA at bit 9, DMA at bit 8,
        /// IORDY at bits 10 and 11, and the standby timer at bit 13.
        /// </summary>
        public const int CAPABILITIES_1 = 98;
        public const int DMA_SUPPORTED_BIT = 8;
        public const int LBA_SUPPORTED_BIT = 9;
        public const int IORDY_DISABLEABLE_BIT = 10;
        public const int IORDY_SUPPORTED_BIT = 11;
        public const int STANDBY_TIMER_VALUES_SUPPORTED_BIT = 13;

        public const int CAPABILITIES_2 = 100;
        public const int CAPABILITIES_2_MANDATORY_BIT = 14;

        public const int PIO_DATA_TIMING = 102;
        public const int DMA_DATA_TIMING = 104;

        /// <summary>
        /// Word 53 validity flags. Bit 0 gates the current CHS rows, bit 2 gates the Ultra-DMA
        /// rows, and bit 1 gates the entire second half of the table.
        /// </summary>
        public const int FIELDS_VALID = 106;
        public const int CURRENT_VALUES_BIT = 0;
        public const int ADDITIONAL_TIMING_BIT = 1;
        public const int ULTRA_DMA_TIMING_BIT = 2;

        public const int NUM_OF_CURRENT_CYLINDERS = 108;
        public const int NUM_OF_CURRENT_HEADS = 110;
        public const int NUM_OF_CURRENT_SECTORS = 112;
        public const int CURRENT_CAPACITY = 114;

        /// <summary>
        /// Word 59 is decoded in two places. Bit 8 validates the low byte (the current multiple
        /// setting), and bits 12 to 15 give the sanitize support rows, which are only shown when
        /// bit 8 is set.
        /// </summary>
        public const int CURRENT_MULTIPLE_VALUES = 118;
        public const int MULTIPLE_SETTING_VALID_BIT = 8;
        public const int CURRENT_MULTIPLE_SETTING_MASK = 0xff;
        public const int SANITIZE_FEATURE_SET_SUPPORTED_BIT = 12;
        public const int CRYPTO_SCRAMBLE_EXT_SUPPORTED_BIT = 13;
        public const int OVERWRITE_EXT_SUPPORTED_BIT = 14;
        public const int BLOCK_ERASE_EXT_SUPPORTED_BIT = 15;

        /// <summary>
        /// Words 60-61, read as one 32-bit little-endian value from byte 120.
        /// </summary>
        public const int MAXIMUM_USER_LBA_28BIT_MODE = 120;
        public const int WORD_62_OBSOLETE = 124;

        /// <summary>
        /// Word 63. Bits 0-2 are modes supported and bits 8-10 are the selected mode; the
        /// _SELECTED_BIT constants hold those bit numbers.
        /// </summary>
        public const int MULTIWORD_DMA = 126;
        public const int DMA_MODE_SUPPORTED_MASK = 0x7;
        public const int DMA_MODE_0_SUPPORTED_BIT = 0x0;
        public const int DMA_MODE_1_SUPPORTED_BIT = 0x1;
        public const int DMA_MODE_2_SUPPORTED_BIT = 0x2;
        public const int DMA_MODE_0_SELECTED_BIT = 0x8;
        public const int DMA_MODE_1_SELECTED_BIT = 0x9;
        public const int DMA_MODE_2_SELECTED_BIT = 0xa;


        /// <summary>
        /// Word 64. Only its low byte is read, for the mode 3 and mode 4 bits.
        /// </summary>
        public const int ADVANCED_PIO = 128;
        public const int PIO_MODE_3_SUPPORTED_BIT = 0x0;
        public const int PIO_MODE_4_SUPPORTED_BIT = 0x1;

        public const int MIN_MULTIWORD_DMA_TIMING = 130;
        public const int MANU_MULTIWORD_DMA_TIMING = 132;
        public const int MIN_PIO_WITHOUT_IORDY = 134;
        public const int MIN_PIO_WITH_IORDY = 136;

        /// <summary>
        /// Word 69. Its bits fill the Additional Supported section and the TRIM section. Bit 6 is
        /// shown inverted, as explained where it is read.
        /// </summary>
        public const int ADDITIONAL_SUPPORTED = 138;
        public const int READ_0_AFTER_TRIM_SUPPORTED_BIT = 0x5;
        public const int OPTIONAL_ATA_28BIT_SUPPORTED_BIT = 0x6;
        public const int EDRIVE_SUPPORTED_BIT = 0x7;
        public const int DL_MICROCODE_DMA_SUPPORTED_BIT = 0x8;
        public const int SET_MAX_DMA_SUPPORTED_BIT = 0x9;
        public const int WRITE_BUFFER_DMA_SUPPORTED_BIT = 0xa;
        public const int READ_BUFFER_DMA_SUPPORTED_BIT = 0xb;
        public const int DCO_DMA_SUPPORTED_BIT = 0xc;
        public const int LPS_ALIGNMENT_ERROR_SUPPORTED_BIT = 0xd;

        public const int DETERMINISTIC_READ_SUPPORTED_BIT = 0xe;
        public const int CFAST_SPEC_SUPPORTED_BIT = 0xf;

        /// <summary>
        /// Word 75. The low five bits hold the queue depth minus one, so the table adds 1 when
        /// printing.
        /// </summary>
        public const int QUEUE_DEPTH = 150;
        public const int QUEUE_DEPTH_MASK = 0x1f;

        /// <summary>
        /// Word 76. A non-zero value opens the whole SATA-specific block. Bits 1-3 give the highest
        /// supported generation, and bits 8-15 are individual capability flags.
        /// </summary>
        public const int SATA_CAPABILITIES = 152;
        public const int GEN1_SUPPORTED_BIT = 0x1;
        public const int GEN2_SUPPORTED_BIT = 0x2;
        public const int GEN3_SUPPORTED_BIT = 0x3;
        public const int NCQ_SUPPORTED_BIT = 0x8;
        public const int HIPM_SUPPORTED_BIT = 0x9;
        public const int PHY_EVENT_COUNTERS_SUPPORTED_BIT = 0xa;
        public const int UNLOAD_DURING_NCQ_SUPPORTED_BIT = 0xb;
        public const int NCQ_PRIORITY_INFO_SUPPORTED_BIT = 0xc;
        public const int HOST_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT = 0xd;
        public const int DEVICE_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT = 0xe;
        public const int RDLOG_DMAEXT_EQUIV_RDLOG_EXT_SUPPORTED_BIT = 0xf;


        /// <summary>
        /// Word 77. After shifting right by one, its low three bits give the negotiated speed code.
        /// </summary>
        public const int SATA_ADDITIONAL_CAPABILITIES = 154;
        public const int SATA_NEGOTIATED_SPEED_MASK = 0x7;
        public const int SATA_1_SPEED_NEGOTIATED_VALUE = 0x1;
        public const int SATA_2_SPEED_NEGOTIATED_VALUE = 0x2;
        public const int SATA_3_SPEED_NEGOTIATED_VALUE = 0x3;
        public const int NCQ_STREAMING_SUPPORTED_BIT = 0x4;
        public const int NCQ_QUEUE_MNGT_CMND_SUPPORTED_BIT = 0x5;


        /// <summary>
        /// Words 78 and 79 share bit positions. Bit 7 appears only in the enabled word, where it is
        /// shown as device automatic partial-to-slumber enabled.
        /// </summary>
        public const int SATA_FEATURES_SUPPORTED = 156;
        public const int NON_0_BUFFER_OFFSETS_SUPPORTED_BIT = 0x1;
        public const int DMA_SETUP_AUTO_SUPPORTED_BIT = 0x2;
        public const int DIPM_SUPPORTED_BIT = 0x3;
        public const int IN_ORDER_DATA_SUPPORTED_BIT = 0x4;
        public const int SSP_SUPPORTED_BIT = 0x6;
        public const int PHYSLP_SUPPORTED_BIT = 0x8;

        public const int SATA_FEATURES_ENABLED = 158;

        public const int NON_0_BUFFER_OFFSETS_ENABLED_BIT = 0x1;
        public const int DMA_SETUP_AUTO_ENABLED_BIT = 0x2;
        public const int DIPM_ENABLED_BIT = 0x3;
        public const int IN_ORDER_DATA_ENABLED_BIT = 0x4;
        public const int SSP_ENABLED_BIT = 0x6;
        public const int DEVICE_AUTO_PARTIAL_SLUMBER_ENABLED_BIT = 0x7;
        public const int PHYSLP_ENABLED_BIT = 0x8;

        /// <summary>
        /// Word 80 bits. getDriveIdentifyTable checks bits 10 down to 5 from highest to lowest and
        /// takes the first one set as the version.
        /// </summary>
        public const int MAJOR_VERSION_NUMBER = 160;
        public const int ATA1_BIT = 0x1;
        public const int ATA2_BIT = 0x2;
        public const int ATA3_BIT = 0x3;
        public const int ATA4_BIT = 0x4;
        public const int ATA5_BIT = 0x5;
        public const int ATA6_BIT = 0x6;
        public const int ATA7_BIT = 0x7;
        public const int ATA8_BIT = 0x8;
        public const int ACS2_BIT = 0x9;
        public const int ACS3_BIT = 0xa;

        public const int MINOR_VERSION_NUMBER = 162;

        /// <summary>
        /// Words 82, 83 and 84 are the supported sets, and words 85, 86 and 87 are the enabled or
        /// default counterparts. The same bit number means the same feature in each pair.
        /// </summary>
        public const int COMMAND_SET_SUPPORTED = 164;
        public const int SMART_FEATURE_SUPPORTED_BIT = 0x0;
        public const int SECURITY_MODE_SUPPORTED_BIT = 0x1;
        public const int REMOVABLE_MEDIA_SUPPORTED_BIT = 0x2;
        public const int POWER_MANAGEMENT_SUPPORTED_BIT = 0x3;
        public const int WRITE_CACHE_SUPPORTED_BIT = 0x5;
        public const int READ_LOOK_AHEAD_SUPPORTED_BIT = 0x6;
        public const int RELEASE_INT_SUPPORTED_BIT = 0x7;
        public const int SERVICE_INT_SUPPORTED_BIT = 0x8;
        public const int DEVICE_RESET_COMMAND_SUPPORTED_BIT = 0x9;
        public const int HPA_FEATURE_SET_SUPPORTED_BIT = 0xa;
        public const int WRITE_BUFFER_SUPPORTED_BIT = 0xc;
        public const int READ_BUFFER_SUPPORTED_BIT = 0xd;
        public const int NOP_SUPPORTED_BIT = 0xe;

        public const int COMMAND_SETS_SUPPORTED = 166;
        public const int DOWNLOAD_MICROCODE_SUPPORTED_BIT = 0x0;
        public const int TCQ_FEATURE_SET_SUPPORTED_BIT = 0x1;
        public const int CFA_FEATURE_SET_SUPPORTED_BIT = 0x2;
        public const int APM_FEATURE_SET_SUPPORTED_BIT = 0x3;
        public const int PUIS_FEATURE_SET_SUPPORTED_BIT = 0x5;
        public const int SET_FEATURES_REQ_TO_SPINUP_BIT = 0x6;
        public const int SET_MAX_SECURITY_EXT_SUPPORTED_BIT = 0x8;
        public const int AAM_FEATURE_SET_SUPPORTED_BIT = 0x9;
        public const int ADDR_48_BIT_SUPPORTED_BIT = 0xa;
        public const int DCO_FEATURE_SET_SUPPORTED_BIT = 0xb;
        public const int FLUSH_CACHE_SUPPORTED_BIT = 0xc;
        public const int FLUSH_CACHE_EXT_SUPPORTED_BIT = 0xd;
        public const int COMMAND_SETS_BIT_14 = 0xe;

        public const int COMMAND_SET_FEATURE_SUPPORTED = 168;
        public const int SMART_ERROR_LOGGING_SUPPORTED_BIT = 0x0;
        public const int SMART_SELF_TEST_SUPPORTED_BIT = 0x1;
        public const int MEDIA_SERIAL_NUMBER_SUPPORTED_BIT = 0x2;
        public const int MEDIA_CARD_PASS_THRU_SUPPORTED_BIT = 0x3;
        public const int STREAMING_FEATURE_SET_SUPPORTED_BIT = 0x4;
        public const int GPL_FEATURE_SET_SUPPORTED_BIT = 0x5;
        public const int FUA_EXT_SUPPORTED_BIT = 0x6;
        public const int DMA_QUEUED_FUA_EXT_SUPPORTED_BIT = 0x7;
        public const int WWN_SUPPORTED_BIT = 0x8;
        public const int IDLE_IMMED_UNLOAD_SUPPORTED_BIT = 0xd;
        public const int COMMAND_SET_FEATURE_BIT_14 = 0xe;

        /// <summary>
        /// Word 85, read as a whole; each bit is shown as Enabled or Disabled.
        /// </summary>
        public const int SET_FEATURE_ENABLED1 = 170;
        public const int SMART_FEATURE_ENABLED1_BIT = 0x00;
        public const int SECURITY_MODE_ENABLED1_BIT = 0x1;
        public const int POWER_MANAGEMENT_SUPPORTED1_BIT = 0x3;
        public const int WRITE_CACHE_ENABLED1_BIT = 0x5;
        public const int READ_LOOK_AHEAD_ENABLED1_BIT = 0x6;
        public const int RELEASE_INT_ENABLED1_BIT = 0x7;
        public const int SERVICE_INT_ENABLED1_BIT = 0x8;
        public const int DEVICE_RESET_COMMAND_SUPPORTED1_BIT = 0x9;
        public const int HPA_FEATURE_SET_SUPPORTED1_BIT = 0xa;
        public const int WRITE_BUFFER_SUPPORTED1_BIT = 0xc;
        public const int READ_BUFFER_SUPPORTED1_BIT = 0xd;
        public const int NOP_SUPPORTED1_BIT = 0xe;

        public const int SET_FEATURE_ENABLED2 = 172;
        public const int DOWNLOAD_MICROCODE_SUPPORTED2_BIT = 0x0;
        public const int TCQ_FEATURE_SET_SUPPORTED2_BIT = 0x1;
        public const int CFA_FEATURE_SET_SUPPORTED2_BIT = 0x2;
        public const int APM_FEATURE_SET_ENABLED2_BIT = 0x3;
        public const int PUIS_FEATURE_SET_ENABLED2_BIT = 0x5;
        public const int SET_FEATURES_REQ_TO_SPINUP2_BIT = 0x6;
        public const int SET_MAX_SECURITY_EXT_ENABLED2_BIT = 0x8;
        public const int AAM_FEATURE_SET_ENABLED2_BIT = 0x9;
        public const int ADDR_48_BIT_SUPPORTED2_BIT = 0xa;
        public const int DCO_FEATURE_SET_SUPPORTED2_BIT = 0xb;
        public const int FLUSH_CACHE_SUPPORTED2_BIT = 0xc;
        public const int FLUSH_CACHE_EXT_SUPPORTED2_BIT = 0xd;
        public const int EXT_COMMAND_SETS_VALID_BIT = 0xf;

        /// <summary>
        /// Word 87. Only its bits 15:14 are tested, as the validity pattern that gates the enabled
        /// rows for words 85 and 86.
        /// </summary>
        public const int COMMAND_SET_FEATURE_DEFAULT = 174;
        public const int SMART_ERROR_LOGGING_SUPPORTED2_BIT = 0x0;
        public const int SMART_SELF_TEST_SUPPORTED2_BIT = 0x1;
        public const int MEDIA_SERIAL_NUMBER_VALID_BIT = 0x2;
        public const int MEDIA_CARD_PASS_THRU_SUPPORTED2_BIT = 0x3;
        public const int GPL_FEATURE_SET_SUPPORTED2_BIT = 0x5;
        public const int FUA_EXT_SUPPORTED2_BIT = 0x6;
        public const int DMA_QUEUED_FUA_EXT_SUPPORTED2_BIT = 0x7;
        public const int WWN_SUPPORTED2_BIT = 0x8;
        public const int IDLE_IMMED_UNLOAD_SUPPORTED2_BIT = 0xd;
        public const int COMMAND_SET_FEATURE2_BIT_14 = 0xe;

        /// <summary>
        /// Word 88. The low byte holds supported Ultra-DMA modes and the high byte the active mode.
        /// </summary>
        public const int ULTRA_DMA_MODES = 176;
        public const int UDMA_MODE_SUPPORTED_MASK = 0x7f;
        public const int UDMA_MODE_0_BIT = 0x0;
        public const int UDMA_MODE_1_BIT = 0x1;
        public const int UDMA_MODE_2_BIT = 0x2;
        public const int UDMA_MODE_3_BIT = 0x3;
        public const int UDMA_MODE_4_BIT = 0x4;
        public const int UDMA_MODE_5_BIT = 0x5;
        public const int UDMA_MODE_6_BIT = 0x6;

        /// <summary>
        /// Words 89 and 90 hold erase-time units. The table doubles each unit count into minutes,
        /// with 0 and 0xFF handled as special cases.
        /// </summary>
        public const int SECURITY_ERASE_TIME_TO_UA = 178;
        public const int ENHANCED_SECURITY_ERASE_TIME = 180;

        public const int CURRENT_APM_LEVEL_VALUE = 182;

        public const int MASTER_PASSWORD_REVISION_CODE = 184;

        /// <summary>
        /// Word 93 constants.
        /// </summary>
        public const int HARDWARE_RESET_RESULT = 186;
        public const int HRR_BIT_0 = 0x00;
        public const int HRR_DEVICE_NUMBER_MASK = 0x06;
        public const int HRR_DEVICE_0_PASSED_DIAG_BIT = 0x03;
        public const int HRR_DEVICE_0_PDIAG_BIT = 0x04;
        public const int HRR_DEVICE_0_DASP_BIT = 0x05;
        public const int HRR_DEVICE_0_RESPONSE_DEVICE_1_BIT = 0x06;
        public const int HRR_DEVICE_DETECTED_CBLID_BIT = 0x0d;
        public const int HRR_BIT_14 = 0x0e;

        public const int ACOUSTIC_MANAGEMENT = 188;
        public const int CURRENT_AAM_VALUE_MASK = 0xFF;
        public const int VENDOR_RECOMMENDED_AAM_VALUE_MASK = 0xFF00;

        public const int STREAM_MIN_REQUEST_SIZE = 190;
        public const int STREAM_TRANSFER_TIME = 192;
        public const int STREAM_ACCESS_LATENCY = 194;
        public const int STREAM_PERFORMANCE_GRANULARITY = 196;

        /// <summary>
        /// Words 100-103 hold the 48-bit maximum LBA and are read as one 64-bit value starting at
        /// byte 200.
        /// </summary>
        public const int MAXIMUM_USER_LBA_48BIT_MODE = 200;

        public const int STREAM_TRANSFER_TIME_PIO = 208;

        public const int DATA_SET_CMND_MAX_SC = 210;

        /// <summary>
        /// Word 106. Bit 14 validates the word, bit 13 says there are several logical sectors per
        /// physical sector, and bits 3:0 hold that ratio as a power of two.
        /// </summary>
        public const int SECTOR_SIZE_INFO = 212;
        public const int SECTORS_PER_PHYSICAL_SECTOR_MASK = 0x0f;
        public const int LOGICAL_SECTOR_OVER_256_WORDS = 0x0c;
        public const int MULTIPLE_LOG_PER_PHY_SECTORS = 0x0d;
        public const int PHYSICAL_SECTOR_WORD_VALID = 0x0e;

        public const int INTER_SEEK_DELAY = 214;

        /// <summary>
        /// Words 108-111 form the 64-bit WWN. The table splits it into a 4-bit NAA field, a 24-bit
        /// OUI spanning words 108 and 109, and a 36-bit ID spanning words 109 to 111.
        /// </summary>
        public const ushort WWN1 = 216;
        public const int WWN1_NA_MASK = 0xF000;

        public const ushort WWN1_OUI_MASK = 0x0FFF;

        public const ushort WWN2 = 218;
        public const ushort WWN2_OUI_MASK = 0xFFF0;

        public const int WWN2_ID_MASK = 0x000F;

        /// <summary>
        /// Words 110 and 111, printed as four hex digits each after the ID nibble taken from word
        /// 109.
        /// </summary>
        public const int WWN3 = 220;

        public const int WWN4 = 222;


        public const int LOGICAL_SECTOR_SIZE = 234;

        public const int EXT_COMMAND_SET_SUPPORTED = 238;
        public const int WR_RD_VFY_FEATURE_SET_SUPPORTED_BIT = 0x1;
        public const int WRITE_UNCORR_EXT_SUPPORTED_BIT = 0x2;
        public const int LOG_DMA_EXT_CMNDS_SUPPORTED_BIT = 0x3;
        public const int DL_MICROCODE_MODE_3_SUPPORTED_BIT = 0x4;
        public const int FFC_FEATURE_SET_SUPPORTED_BIT = 0x5;
        public const int EXT_STATUS_REPORTING_SUPPORTED_BIT = 0x6;
        public const int EXT_POWER_CONDITIONS_SUPPORTED_BIT = 0x7;
        public const int EXT_COMMAND_SET_BIT_14 = 0xe;

        public const int EXT_COMMAND_SET_ENABLED = 240;
        public const int WR_RD_VFY_FEATURE_SET_ENABLED_BIT = 0x1;
        public const int WRITE_UNCORR_EXT_SUPPORTED2_BIT = 0x2;
        public const int LOG_DMA_EXT_CMNDS_SUPPORTED2_BIT = 0x3;
        public const int DL_MICROCODE_MODE_3_SUPPORTED2_BIT = 0x4;
        public const int FFC_FEATURE_SET_ENABLED_BIT = 0x5;
        public const int EXT_STATUS_REPORTING_ENABLED_BIT = 0x6;
        public const int EXT_POWER_CONDITIONS_ENABLED_BIT = 0x7;

        /// <summary>
        /// 0x100 is byte 256, which is word 128. Bit 0 gates all the other security rows.
        /// </summary>
        public const int SECURITY_STATUS = 0x100;
        public const int SECURITY_SUPPORTED_BIT = 0x0;
        public const int SECURITY_ENABLED_BIT = 0x1;
        public const int SECURITY_LOCKED_BIT = 0x2;
        public const int SECURITY_FROZEN_BIT = 0x3;
        public const int SECURITY_COUNT_EXPIRED_BIT = 0x4;
        public const int ENHANCED_SECURITY_ERASE_SUPPORTED_BIT = 0x5;
        public const int MASTER_PASSWORD_CAPABILITY_BIT = 0x8;

        /// <summary>
        /// 0x140 is byte 320, which is word 160. Bit 15 validates the word, bit 13 reports the
        /// commands, bit 12 is shown as enabled when clear, and bits 11:0 are the current in mA.
        /// </summary>
        public const int CFA_POWER_MODE = 0x140;
        public const int MAX_CURRENT_MASK = 0x0fff;
        public const int CFA_POWER_MODE_1_DISABLED_BIT = 0x0c;
        public const int CFA_POWER_MODE_1_CMNDS_BIT = 0x0d;
        public const int CFA_POWER_MODE_SUPPORTED_BIT = 0x0f;

        /// <summary>
        /// 0x146 is byte 326, which is word 163. Bits 2:0, 5:3, 8:6 and 11:9 hold the supported and
        /// selected PIO and DMA modes beyond the standard ones. The _VALUE constants are compared
        /// after shifting left to each field's position, for example 1 &lt;&lt; 6 = 0x40 for PIO
        /// mode 5 selected.
        /// </summary>
        public const int CF_ADVANCED_IDE = 0x146;
        public const int ADV_PIO_MODE_MASK = 0x0007;
        public const int PIO_MODE_5_VALUE = 0x0001;
        public const int PIO_MODE_6_VALUE = 0x0002;
        public const int ADV_DMA_MODE_MASK = 0x0038;
        public const int DMA_MODE_3_VALUE = 0x0001;
        public const int DMA_MODE_4_VALUE = 0x0002;
        public const int ADV_CURRENT_PIO_MODE_MASK = 0x01c0;
        public const int PIO_MODE_5_SELECTED_VALUE = 0x0001;
        public const int PIO_MODE_6_SELECTED_VALUE = 0x0002;
        public const int ADV_CURRENT_DMA_MODE_MASK = 0x0e00;
        public const int DMA_MODE_3_SELECTED_VALUE = 0x0001;
        public const int DMA_MODE_4_SELECTED_VALUE = 0x0002;

        /// <summary>
        /// 0x148 is byte 328, which is word 164.
        /// </summary>
        public const int CF_PCCARD_MODES = 0x148;
        public const int PCCARD_IO_TIMING_MODE_MASK = 0x0007;
        public const int PCCARD_250ns_IO_VALUE = 0x0000;
        public const int PCCARD_120ns_IO_VALUE = 0x0001;
        public const int PCCARD_100ns_IO_VALUE = 0x0002;
        public const int PCCARD_80ns_IO_VALUE = 0x0003;
        public const int PCCARD_MEM_TIMING_MODE_MASK = 0x0038;
        public const int PCCARD_250ns_MEM_VALUE = 0x0000;
        public const int PCCARD_120ns_MEM_VALUE = 0x0001;
        public const int PCCARD_100ns_MEM_VALUE = 0x0002;
        public const int PCCARD_80ns_MEM_VALUE = 0x0003;
        public const int PCCARD_UDMA_IO_MODE_MASK = 0x01c0;
        public const int PCCARD_UDMA_MEM_MODE_MASK = 0x0e00;
        public const int PCCARD_UDMA_SELECTED_MODE_MASK = 0x7000;
        public const int PCCARD_MODES_SUPPORTED_BIT = 0x0f;

        /// <summary>
        /// Word 168. Only the low nibble is read, and values 0 to 5 map to named form factors.
        /// </summary>
        public const int DEVICE_NOMINAL_FORM_FACTOR = 336;
        public const int FORM_FACTOR_MASK = 0x0F;
        public const int NO_FORM_FACTOR_VALUE = 0;
        public const int FORM_FACTOR_525_VALUE = 1;
        public const int FORM_FACTOR_35_VALUE = 2;
        public const int FORM_FACTOR_25_VALUE = 3;
        public const int FORM_FACTOR_18_VALUE = 4;
        public const int FORM_FACTOR_LESS18_VALUE = 5;


        public const int DATA_SET_MANAGEMENT_SUPPORTED = 338;
        public const int TRIM_BIT_SUPPORTED_BIT = 0x00;

        public const int ADDITIONAL_PRODUCT_IDENTIFIER = 340;

        public const int CURRENT_MEDIA_SERIAL_NUMBER = 352;
        public const int MEDIA_SERIAL_NUMBER_LEN = 60;

        /// <summary>
        /// Word 206. Bits 0 and 2-5 are shown in the SCT section.
        /// </summary>
        public const int SCT_COMMAND_TRANSPORT = 412;
        public const int SCT_CMND_TRANSPORT_SUPPORTED_BIT = 0x0;
        public const int SCT_WRRD_LONG_CMND_SUPPORTED_BIT = 0x1;
        public const int SCT_WR_SAME_CMND_SUPPORTED_BIT = 0x2;
        public const int SCT_ERR_RECOVERY_CMND_SUPPORTED_BIT = 0x3;
        public const int SCT_FEATURE_CMND_SUPPORTED_BIT = 0x4;
        public const int SCT_DATA_TBLS_CMND_SUPPORTED_BIT = 0x5;

        /// <summary>
        /// Word 209. The low 14 bits give the logical sector offset within a physical sector.
        /// </summary>
        public const int LOGICAL_SECTOR_ALIGNMENT = 418;
        public const int LOGICAL_SECTOR_OFFSET_MASK = 0x3FFF;

        public const int NV_CACHE_CAPABILITIES = 428;
        public const int NV_CACHE_POWER_MODE_SUPPORTED_BIT = 0x0;
        public const int NV_CACHE_POWER_MODE_ENABLED_BIT = 0x1;
        public const int NV_CACHE_FEATURE_SET_ENABLED_BIT = 0x4;
        public const int NV_CACHE_POWER_MODE_VERSION_MASK = 0xF00;
        public const int NV_CACHE_FEATURE_SET_VERSION_MASK = 0xF000;

        public const int NV_CACHE_SIZE_IN_LOGICAL_BLOCKS = 430;
        public const int NOMINAL_MEDIA_ROTATION_RATE = 434;
        public const int NV_CACHE_OPTIONS = 438;
        public const int NV_CACHE_SPIN_UP_TIME_MASK = 0xff;

        /// <summary>
        /// Word 222. Bits 15:12 give the transport type (0 for parallel, 1 for serial), and the low
        /// bits list the transport versions.
        /// </summary>
        public const int TRANSPORT_MAJOR_VERSION_NUMBER = 444;
        public const int ATA8_APT_OR_AST_BIT = 0x00;
        public const int ATA7_OR_SATA1_BIT = 0x01;
        public const int SATAII_EXTENSIONS_BIT = 0x02;
        public const int SATA_REV25_BIT = 0x03;
        public const int SATA_REV26_BIT = 0x04;
        public const int SATA_REV30_BIT = 0x05;
        public const int TRANSPORT_TYPE_MASK = 0xF000;

        public const int TRANSPORT_MINOR_VERSION_NUMBER = 446;

        public const int EXTENDED_NUMBER_OF_USER_ADDR_SECTORS = 460;

        public const int MINIMUN_NUMBER_OF_BLOCK = 468;

        public const int MAXIMUN_NUMBER_OF_BLOCK = 470;

        /// <summary>
        /// Byte 510, which is word 255.
        /// </summary>
        public const int INTEGRITY_WORD = 510;


        #endregion
        /// <summary>
        /// Stores the dashboard reference that all other methods use to fetch text, device lists,
        /// helpers and the JavaScript bridge. It must be called before showMain or
        /// getDriveTipSummary.
        /// </summary>
        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }
 

        /// <summary>
        /// Renders the drive-details panel. The template is always read, but it is only filled and
        /// pushed to the page when m_selected_device indexes a real entry of m_device_list;
        /// otherwise the method does nothing visible. The showOption argument chooses between the
        /// expanded view (identify table plus a "hide" link) and the collapsed view (a "show"
        /// link), except on the first render.
        /// </summary>
        public void showMain(bool showOption)
        {
            // Forcing the collapsed view on the first render means the page's initial state is
            // always collapsed, whatever the caller passed. Later calls follow showOption.
            if (m_first)
            {
                m_showOption = false;
            }
            else
            {
                m_showOption = showOption;
            }     
            // The template is reread on every call, so each call starts from fresh placeholders.
            // Replace calls made on a previous render do not carry over.
            String strHtml = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                
            // This range check is the only guard on m_selected_device. getDriveSummary indexes
            // m_device_list again without its own check, so it must be reached only through this
            // branch.
            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
            {
                // Takes the IDENTIFY data captured for the selected device. Both the summary and
                // the word table are built from this struct.
                NativeMethods.IdentifyDataInfoStruct idInfo = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;
                    
                strHtml = getDriveSummary(strHtml, idInfo);
                    
                // Expanded view: swaps in the hide label, the up-triangle icon and a link that
                // calls the host's NavDriveDetailsHideOption. It then adds the three column
                // headers before the decoded rows are inserted.
                if (m_showOption)
                {                    
                    strHtml = strHtml.Replace("<OPTIONS/>", m_dashboard.getText("drive_hide_options"));
                    strHtml = strHtml.Replace("<ICON/>", "triangle_up_blue.png");
                    strHtml = strHtml.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavDriveDetailsHideOption();");
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<tr height='25'>");
                    sb.Append("<td class='tableField' width='70'>").Append(m_dashboard.getText("drive_Word")).Append("</td>");
                    sb.Append("<td class='tableField' width='320'>").Append(m_dashboard.getText("drive_Name")).Append("</td>");
                    sb.Append("<td class='tableField' width='260'>").Append(m_dashboard.getText("drive_Value")).Append("</td>");
                    sb.Append("</tr>");

                    strHtml = strHtml.Replace("<IDENTIFY_FIELDS/>", sb.ToString());
                    // The scroll container's CSS class depends on whether the partners object
                    // reports an active ISV (any value above zero). This changes only the class
                    // name written into the template.
                    if (m_dashboard.getPartnersInstance().getActiveIsv() > 0)
                    {
                        strHtml = strHtml.Replace("<IDENTIFY_CLASS/>", "identifyScroll");
                    }
                    else
                    {
                        strHtml = strHtml.Replace("<IDENTIFY_CLASS/>", "identifyScroll2");
                    }
                    // Must run after IDENTIFY_FIELDS and IDENTIFY_CLASS have been replaced,
                    // because it fills only the IDENTIFY_VALUES tag in the same string.
                    strHtml = getDriveIdentifyTable(strHtml, idInfo);
                }
                else
                {
                    strHtml = strHtml.Replace("<OPTIONS/>", m_dashboard.getText("drive_show_options"));
                    strHtml = strHtml.Replace("<ICON/>", "triangle_down_blue.png");
                    strHtml = strHtml.Replace("<OPTIONS_LINK/>", "javascript:window.external.NavDriveDetailsShowOption();");                        
                }
                    
                // Replaces the inner HTML of the ToolsSubPanel element with the finished markup.
                m_dashboard.getJavascriptInstance().PutInnerJS("ToolsSubPanel", strHtml);
                // Cleared only after a successful render, so a call made while no valid device is
                // selected leaves the next real render still forced to collapsed.
                m_first = false;
            }
        }
       
        /// <summary>
        /// Fills the summary placeholders from the identify struct and from dashboard-computed SATA
        /// values. The 4K alignment cell comes from one of three paths: RAID, which shows
        /// not-applicable; no partitions, which shows not-applicable for that reason; or a yes/no
        /// result from is4kAlligned.
        /// </summary>
        private String getDriveSummary(String strTmp, NativeMethods.IdentifyDataInfoStruct idinfo)
        {
                
            // The title cell uses the product name mapped by the code helper, while MODEL_STRING
            // later shows the raw Model_Name, so the two cells can differ.
            String strProduct = m_dashboard.getCodeHelperInstance().ChangeProductName(idinfo.Model_Name);
                
            strTmp = strTmp.Replace("<MODEL_NAME/>", strProduct);
            strTmp = strTmp.Replace("<DRIVE_SUMMARY/>", m_dashboard.getText("drive_summary"));
            strTmp = strTmp.Replace("<MODEL_NAME_TITLE/>", m_dashboard.getText("drive_model_name"));
            strTmp = strTmp.Replace("<SERIAL_TITLE/>", m_dashboard.getText("drive_serial_number"));
            strTmp = strTmp.Replace("<SERIAL/>", idinfo.Serial_Num);
            strTmp = strTmp.Replace("<MODEL_STRING_TITLE/>", m_dashboard.getText("drive_model_string"));
            strTmp = strTmp.Replace("<MODEL_STRING/>", idinfo.Model_Name);
            strTmp = strTmp.Replace("<MAXIMUM_LBA_TITLE/>", m_dashboard.getText("drive_maximum_lba"));
            // Num_Lba is printed in decimal with Convert.ToString, with no hex form, unlike the
            // rows of the identify table.
            strTmp = strTmp.Replace("<MAXIMUM_LBA/>", Convert.ToString(idinfo.Num_Lba));
            strTmp = strTmp.Replace("<SATA_REVISION_TITLE/>", m_dashboard.getText("drive_sata_revision"));
            strTmp = strTmp.Replace("<SATA_REVISION/>", m_dashboard.GetSataRevisionString());
            strTmp = strTmp.Replace("<WWN_TITLE/>", m_dashboard.getText("drive_worldwide_name"));
            strTmp = strTmp.Replace("<WWN/>", idinfo.WWN);
            // The "#,0.0" format always shows one decimal and group separators, and it follows the
            // current culture. For example, 6 becomes "6.0 Gb/s" and 1.5 becomes "1.5 Gb/s".
            double linkSpeed = m_dashboard.GetSataLinkSpeed();
            strTmp = strTmp.Replace("<SATA_LINK_SPEED_TITLE/>", m_dashboard.getText("drive_sata_link_speed"));
            strTmp = strTmp.Replace("<SATA_LINK_SPEED/>", linkSpeed.ToString("#,0.0") + " Gb/s");
            strTmp = strTmp.Replace("<ALIGNMENT_4K_TITLE/>", m_dashboard.getText("drive_4k_alignment"));
            // Both hardware and software RAID members skip the WMI partition query and show the
            // RAID not-applicable text.
            if (m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid || m_dashboard.m_device_list[m_dashboard.m_selected_device].isSWRaid)
            {
                strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("drive_4k_na_raid"));
            }
            else
            {
                int numofpartitions = 0;
                // The disk index passed to WMI is the device's portId. numofpartitions is counted
                // inside is4kAlligned and decides between the yes/no text and the no-partitions
                // text.
                bool isAligned = is4kAlligned(m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.portId, ref numofpartitions);
                // is4kAlligned returns true with a count of 0 when the disk has no partitions. It
                // also returns false with a count of 0 when the query throws before the first
                // partition. Both cases land in the no-partitions text rather than yes or no.
                if (numofpartitions > 0)
                {
                    if (isAligned)
                    {
                        strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("text_yes"));
                    }
                    else
                    {
                        strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("text_no"));
                    }
                }
                else
                {
                    strTmp = strTmp.Replace("<ALIGNMENT_4K/>", m_dashboard.getText("drive_4k_na_no_partitions"));
                }
            }
                
            return strTmp;
        }

        /// <summary>
        /// Public variant for a tooltip template. It fills only the serial, model string, maximum
        /// LBA and WWN placeholders, with their titles, and returns the string. It does not index
        /// the device list, so the caller chooses which struct to pass.
        /// </summary>
        public string getDriveTipSummary(String strTmp, NativeMethods.IdentifyDataInfoStruct idinfo)
        {               
            strTmp = strTmp.Replace("<SERIAL_TITLE/>", m_dashboard.getText("drive_serial_number"));
            strTmp = strTmp.Replace("<SERIAL/>", idinfo.Serial_Num);
            strTmp = strTmp.Replace("<MODEL_STRING_TITLE/>", m_dashboard.getText("drive_model_string"));
            strTmp = strTmp.Replace("<MODEL_STRING/>", idinfo.Model_Name);
            strTmp = strTmp.Replace("<MAXIMUM_LBA_TITLE/>", m_dashboard.getText("drive_maximum_lba"));
            strTmp = strTmp.Replace("<MAXIMUM_LBA/>", Convert.ToString(idinfo.Num_Lba));
            strTmp = strTmp.Replace("<WWN_TITLE/>", m_dashboard.getText("drive_worldwide_name"));
            strTmp = strTmp.Replace("<WWN/>", idinfo.WWN);

            return strTmp;
        }

        /// <summary>
        /// Appends one table row. A negative indexStart leaves the word cell empty; a non-negative
        /// indexEnd turns it into a range such as "100-103". A non-negative bitUp prefixes the
        /// title with "Bit n - " or, if bitDown is also set, with "Bit n:m - ". For example, (76,
        /// -1, 3, 1, "SATA Revision", "6.0Gbps") gives word "76", name "Bit 3:1 - SATA Revision"
        /// and value "6.0Gbps".
        /// </summary>
        private void addSummaryRow(int indexStart, int indexEnd, int bitUp, int bitDown, String title, String value)
        {
            String strIndex;
            // indexEnd is only consulted when indexStart is non-negative, so a range with no start
            // is shown as an empty word cell.
            if (indexStart >= 0)
            {
                if (indexEnd >= 0)
                {
                    strIndex = String.Format("{0}-{1}", indexStart, indexEnd);
                }
                else
                {
                    strIndex = String.Format("{0}", indexStart);
                }
            }
            else
            {
                strIndex = "";
            }
            String strTmp = HTML_SUMMARY_ITEM;
                
            // Striping follows the data-row count, not the position in the HTML. The first row
            // (count 0) is evenRow, the next is oddRow, and group headings in between do not shift
            // the pattern.
            if ((m_identify_count & 0x01) == 0)
            {
                strTmp = strTmp.Replace("<STYLE_NAME/>", "evenRow");
            }
            else
            {
                strTmp = strTmp.Replace("<STYLE_NAME/>", "oddRow");
            }
                
            strTmp = strTmp.Replace("<SUMMARY_ITEM_WORD/>", strIndex);
                
            // bitDown is ignored unless bitUp is non-negative. With bitUp negative, the title is
            // used unchanged.
            if (bitUp >= 0)
            {
                if (bitDown >= 0)
                {
                    strIndex = String.Format("Bit {0}:{1} - {2}", bitUp, bitDown, title);
                }
                else
                {
                    strIndex = String.Format("Bit {0} - {1}", bitUp, title);
                }
                strTmp = strTmp.Replace("<SUMMARY_ITEM_NAME/>", strIndex);
            }
            else
            {
                strTmp = strTmp.Replace("<SUMMARY_ITEM_NAME/>", title);
            }
            // The value is inserted as given. Callers format numbers themselves, for example as
            // "123 (0x7b)".
            strTmp = strTmp.Replace("<SUMMARY_ITEM_VALUE/>", value);

            // Requires identifyInfo to have been created by getDriveIdentifyTable. The count is
            // bumped only after the row is appended, so the next row takes the other style.
            identifyInfo.Append(strTmp);
            m_identify_count++;
        }

        /// <summary>
        /// Word index only, with no range and no bit label.
        /// </summary>
        private void addSummaryRow(int indexStart, String title, String value)
        {
            addSummaryRow(indexStart, -1, -1, -1, title, value);
        }
        /// <summary>
        /// Word range with no bit label. Passing -1 as indexEnd gives a single word.
        /// </summary>
        private void addSummaryRow(int indexStart, int indexEnd, String title, String value)
        {
            addSummaryRow(indexStart, indexEnd, -1, -1, title, value);
        }
        /// <summary>
        /// Neither word nor bit is shown, leaving an empty first cell. Used for UDMA_ACTIVE and
        /// DMA_ACTIVE.
        /// </summary>
        private void addSummaryRow(String title, String value)
        {
            addSummaryRow(-1, -1, -1, -1, title, value);
        }
        /// <summary>
        /// Appends a spanning heading row. It neither reads nor changes m_identify_count.
        /// </summary>
        private void addSummaryGroup(String title)
        {
            String strTmp = HTML_SUMMARY_GROUP;
            strTmp = strTmp.Replace("<SUMMARY_ITEM_NAME/>", title);
            identifyInfo.Append(strTmp);
        }
        
        /// <summary>
        /// Decodes the raw IDENTIFY bytes into table rows and inserts them into IDENTIFY_VALUES.
        /// Multi-byte fields are read with BitConverter, which follows the machine byte order; on a
        /// little-endian host this matches the device's word layout. The first part (geometry,
        /// version, transport, LBA, CHS, DMA modes) always runs. Everything after the word 53 bit 1
        /// test, from the timing rows to the download-microcode block, is nested inside that test,
        /// so a device that clears the bit gets a short table.
        /// </summary>
        private String getDriveIdentifyTable(String strTmp, NativeMethods.IdentifyDataInfoStruct idinfo)
        {
            // Resetting the count and creating a new builder makes each build independent: rows
            // from an earlier call are dropped, and the first row is always evenRow.
            m_identify_count = 0;
            Byte[] identifyBuf = idinfo.IdentifyBuf;
            identifyInfo = new StringBuilder();

            // Words 1, 3 and 6 are printed in plain decimal with no hex form and no validity
            // check.
            addSummaryRow(1, WORD1, Convert.ToString(BitConverter.ToUInt16(identifyBuf, NUM_OF_CYLINDERS)));
            addSummaryRow(3, WORD3, Convert.ToString(BitConverter.ToUInt16(identifyBuf, NUM_OF_HEADS)));
            addSummaryRow(6, WORD6, Convert.ToString(BitConverter.ToUInt16(identifyBuf, NUM_OF_SECTORS)));

            String strTemp;
            UInt16 data, dataUpper;
            int i;
            UInt32 data32;
            ulong data64;

            // Picks the highest supported standard from word 80, checking bits 10, 9, 8, 7, 6 and
            // 5 in that order. ataVersion is kept as a number because later sections require at
            // least 6 (additional supported, extended feature support) or at least 7 (form factor,
            // WWN, TRIM, SATA).
            UInt16 majorVersion = BitConverter.ToUInt16(identifyBuf, MAJOR_VERSION_NUMBER);
            UInt16 ataVersion;

            // The if/else order means the highest set bit wins. For example, 0x01F0 has bits 4 to
            // 8 set, which gives "ATA8-ACS" and ataVersion 8.
            if ((majorVersion & (1 << ACS3_BIT)) != 0)
            {
                strTemp = "ATA-ACS3";
                ataVersion = 10;
            }
            else if ((majorVersion & (1 << ACS2_BIT)) != 0)
            {
                strTemp = "ATA-ACS2";
                ataVersion = 9;
            }
            else if ((majorVersion & (1 << ATA8_BIT)) != 0)
            {
                strTemp = "ATA8-ACS";
                ataVersion = 8;
            }
            else if ((majorVersion & (1 << ATA7_BIT)) != 0)
            {
                strTemp = "ATA/ATAPI-7";
                ataVersion = 7;
            }
            else if ((majorVersion & (1 << ATA6_BIT)) != 0)
            {
                strTemp = "ATA/ATAPI-6";
                ataVersion = 6;
            }
            else if ((majorVersion & (1 << ATA5_BIT)) != 0)
            {
                strTemp = "ATA/ATAPI-5";
                ataVersion = 5;
            }
            else
            {
                // Fallback when none of bits 5 to 10 is set: ataVersion counts how many of bits 1
                // to 4 are set. For example, 0x001E gives "ATA-4" and 0x0006 gives "ATA-2". With
                // none set it gives "ATA-0", which keeps every version-gated section hidden.
                ataVersion = 0;
                if ((majorVersion & 0x2) != 0)
                    ataVersion++;
                if ((majorVersion & 0x4) != 0)
                    ataVersion++;
                if ((majorVersion & 0x8) != 0)
                    ataVersion++;
                if ((majorVersion & 0x10) != 0)
                    ataVersion++;

                strTemp = String.Format("ATA-{0}", ataVersion);
            }

            addSummaryRow(80, WORD80, strTemp);

            // Reuses majorVersion for word 222. A zero word adds no transport row at all.
            majorVersion = BitConverter.ToUInt16(identifyBuf, TRANSPORT_MAJOR_VERSION_NUMBER);

            if (majorVersion != 0)
            {
                // Bits 15:12 shifted down give the transport type. For example, 0x101F gives type
                // 1 (serial), 0x0003 gives type 0 (parallel), and types 2 to 15 are shown as
                // Reserved.
                data = (UInt16)((majorVersion & TRANSPORT_TYPE_MASK) >> 12);

                if (data == 0)
                {
                    //Parallel
                    strTemp = VALUE_PATA;
                    if ((majorVersion & (1 << ATA8_APT_OR_AST_BIT)) != 0)
                    {
                        strTemp += " ATA8-APT,";
                    }
                    if ((majorVersion & (1 << ATA7_OR_SATA1_BIT)) != 0)
                    {
                        strTemp += " ATA/ATAPI-7,";
                    }
                    // Each version entry ends with a comma, so removing the last character drops
                    // the final comma. For example, "Parallel (PATA) : ATA8-APT, ATA/ATAPI-7,"
                    // becomes "Parallel (PATA) : ATA8-APT, ATA/ATAPI-7". With no entries it
                    // removes the colon instead.
                    strTemp = strTemp.Remove(strTemp.Length - 1, 1);
                    addSummaryRow(222, WORD222, strTemp);
                }
                else if (data == 1)
                {
                    //Serial
                  
                    strTemp = VALUE_SATA;
                    if ((majorVersion & (1 << ATA8_APT_OR_AST_BIT)) != 0)
                    {
                        strTemp += " ATA8-AST,";
                    }
                    if ((majorVersion & (1 << ATA7_OR_SATA1_BIT)) != 0)
                    {
                        strTemp += " 1.0a,";
                    }
                    if ((majorVersion & (1 << SATAII_EXTENSIONS_BIT)) != 0)
                    {
                        strTemp += " II:Ext,";
                    }
                    if ((majorVersion & (1 << SATA_REV25_BIT)) != 0)
                    {
                        strTemp += " Rev 2.5,";
                    }
                    if ((majorVersion & (1 << SATA_REV26_BIT)) != 0)
                    {
                        strTemp += " Rev 2.6,";
                    }
                    if ((majorVersion & (1 << SATA_REV30_BIT)) != 0)
                    {
                        strTemp += " Rev 3.0,";
                    }
                    // Same trailing trim as the parallel case. For word 222 = 0x103F the result is
                    // "Serial (SATA) : ATA8-AST, 1.0a, II:Ext, Rev 2.5, Rev 2.6, Rev 3.0".
                    strTemp = strTemp.Remove(strTemp.Length - 1, 1);
                    addSummaryRow(222, WORD222, strTemp);
                }
                else
                {
                    strTemp = VALUE_RESERVED;
                    addSummaryRow(222, WORD222, strTemp);
                }
            }

            // Word 223 is decoded by exact value. Only 0x0021 and 0x0051 have names, any other
            // non-zero value shows Unknown, and zero adds no row.
            majorVersion = BitConverter.ToUInt16(identifyBuf, TRANSPORT_MINOR_VERSION_NUMBER);

            if (majorVersion != 0)
            {
                if (majorVersion == 0x0021)
                {
                    strTemp = "ATA8-AST T13 D1697 Version 0b";
                }
                else if (majorVersion == 0x0051)
                    strTemp = "ATA-AST T13 D1697 Version 1";
                else
                    strTemp = VALUE_UNKNOWN;
                addSummaryRow(223, WORD223, strTemp);
            }

            // Masking bit 9 and shifting it down yields 0 or 1, which indexes the No/Yes table.
            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CAPABILITIES_1) & (1 << LBA_SUPPORTED_BIT)) >>
                            LBA_SUPPORTED_BIT);

            strTemp = sv_yes_no_message[data];
            addSummaryRow(49, WORD49, strTemp);

            // The 48-bit LBA row only appears when word 83 bit 10 reports 48-bit support; the
            // 28-bit row that follows is always shown.
            if ((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << ADDR_48_BIT_SUPPORTED_BIT)) != 0)
            {
                // Reads 8 bytes starting at word 100. BitConverter.ToInt64 returns a signed value,
                // and the cast to ulong keeps the same bits. For example, words 0x6DB0, 0x7470, 0
                // and 0 give 1953525168 (0x7470 6db0).
                data64 = (ulong)BitConverter.ToInt64(identifyBuf, MAXIMUM_USER_LBA_48BIT_MODE);

                strTemp = String.Format("{0} (0x{1:x})", data64, data64);
                addSummaryRow(100, 103, WORD100_103, strTemp);
            }

            // Words 60 and 61 as one little-endian 32-bit value. For example, 0xFFFF and 0x0FFF
            // give 268435455 (0xfffffff).
            data32 = (UInt32)BitConverter.ToInt32(identifyBuf, MAXIMUM_USER_LBA_28BIT_MODE);

            strTemp = String.Format("{0} (0x{1:x})", data32, data32);
            addSummaryRow(60, 61, WORD60_61, strTemp);

            // Word 53 bit 0 says the current CHS words are valid. Without it, words 54 to 58 are
            // not shown.
            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, FIELDS_VALID) & (1 << CURRENT_VALUES_BIT)));
            if (data != 0)
            {
                // Each current-geometry row shows decimal then hex, for example "16383 (0x3fff)".
                strTemp = String.Format("{0} (0x{1:x})", BitConverter.ToUInt16(identifyBuf, NUM_OF_CURRENT_CYLINDERS), BitConverter.ToUInt16(identifyBuf, NUM_OF_CURRENT_CYLINDERS));
                addSummaryRow(54, -1, WORD54, strTemp);
                strTemp = String.Format("{0} (0x{1:x})", BitConverter.ToUInt16(identifyBuf, NUM_OF_CURRENT_HEADS), BitConverter.ToUInt16(identifyBuf, NUM_OF_CURRENT_HEADS));
                addSummaryRow(55, -1, WORD55, strTemp);
                strTemp = String.Format("{0} (0x{1:x})", BitConverter.ToUInt16(identifyBuf, NUM_OF_CURRENT_SECTORS), BitConverter.ToUInt16(identifyBuf, NUM_OF_CURRENT_SECTORS));
                addSummaryRow(56, -1, WORD56, strTemp);
                // Reads 32 bits at byte 14, covering words 7 and 8, and labels the row as word 7.
                data32 = (UInt32)BitConverter.ToInt32(identifyBuf, CURRENT_CAPACITY_CHS);
                strTemp = String.Format("{0} (0x{1:x})", data32, data32);
                addSummaryRow(7, WORD7, strTemp);
            }

            // Word 53 bit 2 gates the Ultra-DMA rows. The else branch shows a single None row
            // labelled with that validity bit.
            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, FIELDS_VALID) & (1 << ULTRA_DMA_TIMING_BIT)));
            
            if (data != 0)
            {
                // The whole of word 88 is kept in dataUpper for the supported list, whose bits 0
                // to 6 are tested below, while data takes the high byte for the active mode.
                dataUpper = BitConverter.ToUInt16(identifyBuf, ULTRA_DMA_MODES);
                // The loop shifts the high byte right until it equals 1, so i ends as the index of
                // the highest set bit. For example, word 88 = 0x207F gives high byte 0x20 and i =
                // 5. If the high byte is 0, the loop stops at the cap of 64, and the active row
                // below is skipped because 64 exceeds mode 6.
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ULTRA_DMA_MODES)) >> 8);
                i = 0;
                while ((data != 0x01) && (i < 64))
                {
                    data >>= 1;
                    i++;
                }
                strTemp = "";

                // When word 88 is zero the supported-modes cell stays empty. Otherwise each of
                // bits 0 to 6 adds "n," and the last comma is trimmed, so 0x007F gives
                // "0,1,2,3,4,5,6".
                if (dataUpper != 0)
                {
                    if ((dataUpper & 0x01) != 0)
                        strTemp += "0,";
                    if ((dataUpper & 0x02) != 0)
                        strTemp += "1,";
                    if ((dataUpper & 0x04) != 0)
                        strTemp += "2,";
                    if ((dataUpper & 0x08) != 0)
                        strTemp += "3,";
                    if ((dataUpper & 0x10) != 0)
                        strTemp += "4,";
                    if ((dataUpper & 0x20) != 0)
                        strTemp += "5,";
                    if ((dataUpper & 0x40) != 0)
                        strTemp += "6,";

                    strTemp = strTemp.Remove(strTemp.Length - 1, 1);
                }
                addSummaryRow(88, WORD88, strTemp);
                // Only indexes 0 to 6 (UDMA_MODE_6_BIT) give an active-mode row; the capped value
                // 64 from an empty high byte does not.
                if (i <= UDMA_MODE_6_BIT)
                {
                    strTemp = Convert.ToString(i);
                    addSummaryRow(UDMA_ACTIVE, strTemp);
                }

            }
            else
            {
                // Labelled as word 53 bit 2, the validity bit that was found clear, with the value
                // None.
                addSummaryRow(53, -1, UDMA_MODE_2_BIT, -1, WORD53, VALUE_NONE);
            }

            // The literal shift of 8 equals DMA_SUPPORTED_BIT, so data is 0 or 1.
            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CAPABILITIES_1) & (1 << DMA_SUPPORTED_BIT)) >> 8);

            strTemp = sv_supported[data];

            addSummaryRow(49, -1, DMA_SUPPORTED_BIT, -1, WORD49_8, strTemp);

            // Reads only the low byte of word 63. Bits 0 to 2 list the supported multiword DMA
            // modes, and if none is set a single None row is shown instead.
            if ((identifyBuf[MULTIWORD_DMA] & 0x7) != 0)
            {
                // The list is built from the same low byte. For example, 0x07 gives "0,1,2" and
                // 0x05 gives "0,2".
                dataUpper = identifyBuf[MULTIWORD_DMA];
                strTemp = "";
                if ((dataUpper & 0x1) != 0)
                    strTemp += "0,";
                if ((dataUpper & 0x2) != 0)
                    strTemp += "1,";
                if ((dataUpper & 0x4) != 0)
                    strTemp += "2,";
                strTemp = strTemp.Remove(strTemp.Length - 1, 1);
                addSummaryRow(63, WORD63, strTemp);

                // The high byte of word 63 holds the selected mode. The loop stops at the highest
                // set bit, for example 0x04 gives i = 2, or at the cap of 8 when the byte is 0.
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, MULTIWORD_DMA)) >> 8);
                i = 0;
                while ((data != 0x01) && (i < 8))
                {
                    data >>= 1;
                    i++;
                }
                // Modes 0 to 2 come from word 63 itself. Higher multiword DMA modes are reported
                // only through bits 11:9 of the CompactFlash word 163, compared after shifting the
                // mode value by 9. If neither matches, no multiword DMA mode is active.
                if (i <= DMA_MODE_2_SUPPORTED_BIT)
                    strTemp = Convert.ToString(i);
                else if ((BitConverter.ToUInt16(identifyBuf, CF_ADVANCED_IDE) & ADV_CURRENT_DMA_MODE_MASK) == (DMA_MODE_3_SELECTED_VALUE << 9))
                    strTemp = "3";
                else if ((BitConverter.ToUInt16(identifyBuf, CF_ADVANCED_IDE) & ADV_CURRENT_DMA_MODE_MASK) == (DMA_MODE_4_SELECTED_VALUE << 9))
                    strTemp = "4";
                else
                    strTemp = VALUE_NONE;

                addSummaryRow(DMA_ACTIVE, strTemp);

            }
            else
            {
                // Labelled as word 63 bit 7 with the value None.
                addSummaryRow(63, -1, 7, -1, WORD63, VALUE_NONE);
            }


            // Word 53 bit 1 gates everything from here to the download-microcode block: timing,
            // PIO, IORDY, ECC, multiple-sector, every command-set section, the version-7 block
            // (TRIM, SATA), APM, security, sanitize, CFA power, sector size, extended sets and
            // SCT.
            if ((BitConverter.ToUInt16(identifyBuf, FIELDS_VALID) & (1 << ADDITIONAL_TIMING_BIT)) != 0)
            {
                // identifyBuf[offset] reads one byte, the low byte of words 65 and 66, so a cycle
                // time above 255 shows only its low 8 bits.
                strTemp = Convert.ToString(identifyBuf[MIN_MULTIWORD_DMA_TIMING]);

                addSummaryRow(65, WORD65, strTemp);
                strTemp = Convert.ToString(identifyBuf[MANU_MULTIWORD_DMA_TIMING]);
                addSummaryRow(66, WORD66, strTemp);
                // Word 64 with neither bit 0 nor bit 1 set shows Not Supported, and the
                // CompactFlash PIO 5/6 bits are not checked in that case.
                if ((identifyBuf[ADVANCED_PIO] & ((1 << PIO_MODE_4_SUPPORTED_BIT) | (1 << PIO_MODE_3_SUPPORTED_BIT))) == 0)
                {
                    strTemp = sv_supported[0];
                }
                else
                {
                    strTemp = "";
                    if ((identifyBuf[ADVANCED_PIO] & (1 << PIO_MODE_3_SUPPORTED_BIT)) != 0)
                        strTemp += "3,";
                    if ((identifyBuf[ADVANCED_PIO] & (1 << PIO_MODE_4_SUPPORTED_BIT)) != 0)
                        strTemp += "4,";
                    // Bits 2:0 of word 163 add CompactFlash PIO modes. A value of 1 adds "5," and
                    // a value of 2 adds "5,6,". For example, word 64 = 0x03 with word 163 low bits
                    // = 2 gives "3,4,5,6".
                    if ((identifyBuf[CF_ADVANCED_IDE] & ADV_PIO_MODE_MASK) == PIO_MODE_5_VALUE)
                        strTemp += "5,";
                    else if ((identifyBuf[CF_ADVANCED_IDE] & ADV_PIO_MODE_MASK) == PIO_MODE_6_VALUE)
                        strTemp += "5,6,";

                    strTemp = strTemp.Remove(strTemp.Length - 1, 1);
                }
                addSummaryRow(64, WORD_64, strTemp);

                // Bits 8:6 of word 163 are compared with 1 << 6 (0x40) and 2 << 6 (0x80). Any
                // other value, including 0, adds no active-PIO row.
                if ((BitConverter.ToUInt16(identifyBuf, CF_ADVANCED_IDE) & ADV_CURRENT_PIO_MODE_MASK) == (PIO_MODE_5_SELECTED_VALUE << 6))
                {
                    addSummaryRow(163, -1, 8, 6, WORD164_8_6, "5");
                }
                else if ((BitConverter.ToUInt16(identifyBuf, CF_ADVANCED_IDE) & ADV_CURRENT_PIO_MODE_MASK) == (PIO_MODE_6_SELECTED_VALUE << 6))
                {
                    addSummaryRow(163, -1, 8, 6, WORD164_8_6, "6");
                }

                // The high byte of word 51 is printed as the PIO timing mode, labelled word 51 bit
                // 8.
                strTemp = Convert.ToString(BitConverter.ToUInt16(identifyBuf, PIO_DATA_TIMING) >> 8);
                addSummaryRow(51, -1, 8, -1, WORD51_8, strTemp);
                strTemp = Convert.ToString(BitConverter.ToUInt16(identifyBuf, MIN_PIO_WITHOUT_IORDY));

                addSummaryRow(67, WORD67, strTemp);
                strTemp = Convert.ToString(BitConverter.ToUInt16(identifyBuf, MIN_PIO_WITH_IORDY));

                addSummaryRow(68, WORD68, strTemp);

                // Bit 10 goes to the Yes/No table and bit 11 to Supported/Not Supported, each
                // shifted down to 0 or 1 first.
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CAPABILITIES_1) & (1 << IORDY_DISABLEABLE_BIT)) >> IORDY_DISABLEABLE_BIT);
                strTemp = sv_yes_no_message[data];

                addSummaryRow(49, -1, IORDY_DISABLEABLE_BIT, -1, WORD49_10, strTemp);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CAPABILITIES_1) & (1 << IORDY_SUPPORTED_BIT)) >> IORDY_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(49, -1, IORDY_SUPPORTED_BIT, -1, WORD49_11, strTemp);

                // The low byte of word 22 only.
                strTemp = String.Format("{0} (0x{1:x})", identifyBuf[ECC_BYTES], identifyBuf[ECC_BYTES]);
                addSummaryRow(22, WORD22, strTemp);

                // A non-zero low byte of word 47 gives a Supported row followed by the byte value,
                // labelled bits 3:0. The value shown is the whole masked byte (mask 0xff), so for
                // example 0x10 prints "16 (0x10)".
                if ((identifyBuf[RW_MULTIPLE_COMMANDS] & RW_MULTIPLE_VALUE_MASK) != 0)
                {
                    strTemp = sv_supported[1];
                    addSummaryRow(47, WORD47, strTemp);
                    strTemp = String.Format("{0} (0x{1:x})", (identifyBuf[RW_MULTIPLE_COMMANDS] & RW_MULTIPLE_VALUE_MASK), (identifyBuf[RW_MULTIPLE_COMMANDS] & RW_MULTIPLE_VALUE_MASK));
                    addSummaryRow(47, -1, 3, 0, WORD47_3_0, strTemp);
                }
                else
                {
                    strTemp = sv_supported[0];
                    addSummaryRow(47, WORD47, strTemp);
                }


                // TEST BIT 8 TO CHECK IF DATA IS VALID
                if ((BitConverter.ToUInt16(identifyBuf, CURRENT_MULTIPLE_VALUES) & (1 << MULTIPLE_SETTING_VALID_BIT)) != 0)
                {
                    // Printed only when word 59 bit 8 marks the setting valid. The value is the
                    // low byte, for example "16 (0x10)".
                    strTemp = String.Format("{0} (0x{1:x})", (identifyBuf[CURRENT_MULTIPLE_VALUES] & CURRENT_MULTIPLE_SETTING_MASK), (identifyBuf[CURRENT_MULTIPLE_VALUES] & CURRENT_MULTIPLE_SETTING_MASK));
                    addSummaryRow(59, -1, 7, 0, WORD59, strTemp);
                }


                // Bit 0 needs no shift, because masking alone yields 0 or 1.
                data = (UInt16)(BitConverter.ToUInt16(identifyBuf, TRUSTED_FEATURE_SET) & (1 << TFS_SUPPORTED_BIT));
                strTemp = sv_supported[data];
                addSummaryRow(48, -1, TFS_SUPPORTED_BIT, -1, WORD48_0, strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CAPABILITIES_1) & (1 << STANDBY_TIMER_VALUES_SUPPORTED_BIT))
                            >> STANDBY_TIMER_VALUES_SUPPORTED_BIT);
                strTemp = sv_supported[data];
                addSummaryRow(49, -1, STANDBY_TIMER_VALUES_SUPPORTED_BIT, -1, WORD49_13, strTemp);
                // The Additional Supported section (word 69) requires ataVersion 6 or higher. The
                // rows go from bit 15 down to bit 6.
                if (ataVersion >= 6)
                {
                    addSummaryGroup(GROUP_ADDSUPPORT);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << CFAST_SPEC_SUPPORTED_BIT))
                                >> CFAST_SPEC_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, CFAST_SPEC_SUPPORTED_BIT, -1, WORD69_15, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << DCO_DMA_SUPPORTED_BIT))
                                >> DCO_DMA_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, DCO_DMA_SUPPORTED_BIT, -1, WORD69_12, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << READ_BUFFER_DMA_SUPPORTED_BIT))
                                >> READ_BUFFER_DMA_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, READ_BUFFER_DMA_SUPPORTED_BIT, -1, WORD69_11, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << WRITE_BUFFER_DMA_SUPPORTED_BIT))
                                >> WRITE_BUFFER_DMA_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, WRITE_BUFFER_DMA_SUPPORTED_BIT, -1, WORD69_10, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << SET_MAX_DMA_SUPPORTED_BIT))
                                >> SET_MAX_DMA_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, SET_MAX_DMA_SUPPORTED_BIT, -1, WORD69_9, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << DL_MICROCODE_DMA_SUPPORTED_BIT))
                                >> DL_MICROCODE_DMA_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, DL_MICROCODE_DMA_SUPPORTED_BIT, -1, WORD69_8, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << EDRIVE_SUPPORTED_BIT))
                                >> EDRIVE_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, EDRIVE_SUPPORTED_BIT, -1, WORD69_7, strTemp);
                    // This bit is shown inverted by swapping 0 and 1 before indexing: a clear bit
                    // 6 displays Supported and a set bit 6 displays Not Supported, under the title
                    // for the bit.
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << OPTIONAL_ATA_28BIT_SUPPORTED_BIT))
                                >> OPTIONAL_ATA_28BIT_SUPPORTED_BIT);
                    if (data == 0)
                        data = 1;
                    else if (data == 1)
                        data = 0;
                    strTemp = sv_supported[data];
                    addSummaryRow(69, -1, OPTIONAL_ATA_28BIT_SUPPORTED_BIT, -1, WORD69_6, strTemp);
                }

                // The word 82 and word 83 sections are always shown inside the timing block, with
                // no validity check on either word. Rows run from high bits to low.
                addSummaryGroup(GROUP_COMMMANDSETSUPPORT);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << NOP_SUPPORTED_BIT))
                            >> NOP_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, NOP_SUPPORTED_BIT, -1, "NOP Command", strTemp);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << READ_BUFFER_SUPPORTED_BIT))
                            >> READ_BUFFER_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, READ_BUFFER_SUPPORTED_BIT, -1, "READ BUFFER Command", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << WRITE_BUFFER_SUPPORTED_BIT))
                            >> WRITE_BUFFER_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, WRITE_BUFFER_SUPPORTED_BIT, -1, "WRITE BUFFER Command", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << HPA_FEATURE_SET_SUPPORTED_BIT))
                            >> HPA_FEATURE_SET_SUPPORTED_BIT);
                strTemp = sv_supported[data];
                addSummaryRow(82, -1, HPA_FEATURE_SET_SUPPORTED_BIT, -1, "Host Protected Area (HPA) Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << DEVICE_RESET_COMMAND_SUPPORTED_BIT))
                            >> DEVICE_RESET_COMMAND_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, DEVICE_RESET_COMMAND_SUPPORTED_BIT, -1, "DEVICE RESET Command", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << SERVICE_INT_SUPPORTED_BIT))
                            >> SERVICE_INT_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, SERVICE_INT_SUPPORTED_BIT, -1, "SERVICE Interrupt", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << RELEASE_INT_SUPPORTED_BIT))
                            >> RELEASE_INT_SUPPORTED_BIT);
                strTemp = sv_supported[data];
                addSummaryRow(82, -1, RELEASE_INT_SUPPORTED_BIT, -1, "Release Interrupt", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << READ_LOOK_AHEAD_SUPPORTED_BIT))
                            >> READ_LOOK_AHEAD_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, READ_LOOK_AHEAD_SUPPORTED_BIT, -1, "Look-Ahead", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << WRITE_CACHE_SUPPORTED_BIT))
                            >> WRITE_CACHE_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, WRITE_CACHE_SUPPORTED_BIT, -1, "Write Cache", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << POWER_MANAGEMENT_SUPPORTED_BIT))
                            >> POWER_MANAGEMENT_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, POWER_MANAGEMENT_SUPPORTED_BIT, -1, "Power Management Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << REMOVABLE_MEDIA_SUPPORTED_BIT))
                            >> REMOVABLE_MEDIA_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, REMOVABLE_MEDIA_SUPPORTED_BIT, -1, WORD82_2, strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << SECURITY_MODE_SUPPORTED_BIT))
                            >> SECURITY_MODE_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, SECURITY_MODE_SUPPORTED_BIT, -1, "Security Mode Feature Set", strTemp);

                // Bit 0 needs no shift here either.
                data = (UInt16)(BitConverter.ToUInt16(identifyBuf, COMMAND_SET_SUPPORTED) & (1 << SMART_FEATURE_SUPPORTED_BIT));

                strTemp = sv_supported[data];
                addSummaryRow(82, -1, SMART_FEATURE_SUPPORTED_BIT, -1, "S.M.A.R.T. Feature Set", strTemp);

                data = (UInt16)(BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << DOWNLOAD_MICROCODE_SUPPORTED_BIT));

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, DOWNLOAD_MICROCODE_SUPPORTED_BIT, -1, "DOWNLOAD MICROCODE Command", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << TCQ_FEATURE_SET_SUPPORTED_BIT))
                            >> TCQ_FEATURE_SET_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, TCQ_FEATURE_SET_SUPPORTED_BIT, -1, WORD83_1, strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << CFA_FEATURE_SET_SUPPORTED_BIT))
                            >> CFA_FEATURE_SET_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, CFA_FEATURE_SET_SUPPORTED_BIT, -1, "CFA Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << APM_FEATURE_SET_SUPPORTED_BIT))
                            >> APM_FEATURE_SET_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, APM_FEATURE_SET_SUPPORTED_BIT, -1, "APM-Advanced Power Management Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << PUIS_FEATURE_SET_SUPPORTED_BIT))
                            >> PUIS_FEATURE_SET_SUPPORTED_BIT);
                strTemp = sv_supported[data];
                addSummaryRow(83, -1, PUIS_FEATURE_SET_SUPPORTED_BIT, -1, "PUIS-Powerup in Standby Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << SET_MAX_SECURITY_EXT_SUPPORTED_BIT))
                            >> SET_MAX_SECURITY_EXT_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, SET_MAX_SECURITY_EXT_SUPPORTED_BIT, -1, "SET MAX Security Extension", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << AAM_FEATURE_SET_SUPPORTED_BIT))
                            >> AAM_FEATURE_SET_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, AAM_FEATURE_SET_SUPPORTED_BIT, -1, "AAM-Automatic Acoustic Management", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << ADDR_48_BIT_SUPPORTED_BIT))
                            >> ADDR_48_BIT_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, ADDR_48_BIT_SUPPORTED_BIT, -1, "48-bit Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << DCO_FEATURE_SET_SUPPORTED_BIT))
                            >> DCO_FEATURE_SET_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, DCO_FEATURE_SET_SUPPORTED_BIT, -1, "DCO-Device Overlay Feature Set", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << FLUSH_CACHE_SUPPORTED_BIT))
                            >> FLUSH_CACHE_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, FLUSH_CACHE_SUPPORTED_BIT, -1, "Flush Cache Command", strTemp);

                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SETS_SUPPORTED) & (1 << FLUSH_CACHE_EXT_SUPPORTED_BIT))
                            >> FLUSH_CACHE_EXT_SUPPORTED_BIT);

                strTemp = sv_supported[data];
                addSummaryRow(83, -1, FLUSH_CACHE_EXT_SUPPORTED_BIT, -1, "Flush Cache Ext Command", strTemp);

                // Word 84 is only decoded when ataVersion is at least 6 and bits 15:14 read
                // exactly 01, that is (word & 0xC000) == 0x4000. For example, 0x4163 passes, while
                // 0x0000 and 0xFFFF fail and the whole section is skipped.
                if ((ataVersion >= 6) && ((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & ((1 << EXT_COMMAND_SETS_VALID_BIT) | (1 << COMMAND_SET_FEATURE_BIT_14)))
                                                                        == (1 << COMMAND_SET_FEATURE_BIT_14)))
                {
                    addSummaryGroup(GROUP_FEATUREEXTSUPPORT);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << WWN_SUPPORTED_BIT))
                                >> WWN_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, WWN_SUPPORTED_BIT, -1, WORD84_8, strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << FUA_EXT_SUPPORTED_BIT))
                                >> FUA_EXT_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, FUA_EXT_SUPPORTED_BIT, -1, WORD84_6, strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << GPL_FEATURE_SET_SUPPORTED_BIT))
                                >> GPL_FEATURE_SET_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, GPL_FEATURE_SET_SUPPORTED_BIT, -1, WORD84_5, strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << MEDIA_CARD_PASS_THRU_SUPPORTED_BIT))
                                >> MEDIA_CARD_PASS_THRU_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, MEDIA_CARD_PASS_THRU_SUPPORTED_BIT, -1, WORD84_3, strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << MEDIA_SERIAL_NUMBER_SUPPORTED_BIT))
                                >> MEDIA_SERIAL_NUMBER_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, MEDIA_SERIAL_NUMBER_SUPPORTED_BIT, -1, WORD84_2, strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << SMART_SELF_TEST_SUPPORTED_BIT))
                                >> SMART_SELF_TEST_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, SMART_SELF_TEST_SUPPORTED_BIT, -1, WORD84_1, strTemp);

                    data = (UInt16)(BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << SMART_ERROR_LOGGING_SUPPORTED_BIT));
                    strTemp = sv_supported[data];
                    addSummaryRow(84, -1, SMART_ERROR_LOGGING_SUPPORTED_BIT, -1, WORD84_0, strTemp);
                }
                // Word 87 must show the same 01 pattern in bits 15:14 before the word 85 (enabled)
                // and word 86 sections appear. Unlike the word 84 test, this one has no ataVersion
                // requirement.
                if ((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_DEFAULT) & ((1 << EXT_COMMAND_SETS_VALID_BIT) | (1 << COMMAND_SET_FEATURE2_BIT_14)))
                                                                        == (1 << COMMAND_SET_FEATURE2_BIT_14))
                {
                    addSummaryGroup(GROUP_COMMMANDSETENABLED);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << NOP_SUPPORTED1_BIT))
                                >> NOP_SUPPORTED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, NOP_SUPPORTED1_BIT, -1, "NOP Command", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << READ_BUFFER_SUPPORTED1_BIT))
                                >> READ_BUFFER_SUPPORTED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, READ_BUFFER_SUPPORTED1_BIT, -1, "READ BUFFER Command", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << WRITE_BUFFER_SUPPORTED1_BIT))
                                >> WRITE_BUFFER_SUPPORTED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, WRITE_BUFFER_SUPPORTED1_BIT, -1, "WRITE BUFFER Command", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << HPA_FEATURE_SET_SUPPORTED1_BIT))
                                >> HPA_FEATURE_SET_SUPPORTED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, HPA_FEATURE_SET_SUPPORTED1_BIT, -1, "Host Protected Area (HPA) Feature Set", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << DEVICE_RESET_COMMAND_SUPPORTED1_BIT))
                                >> DEVICE_RESET_COMMAND_SUPPORTED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, DEVICE_RESET_COMMAND_SUPPORTED1_BIT, -1, "DEVICE RESET Command", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << SERVICE_INT_ENABLED1_BIT)) 
                                >> SERVICE_INT_ENABLED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, SERVICE_INT_ENABLED1_BIT, -1, "SERVICE Interrupt", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << RELEASE_INT_ENABLED1_BIT))
                                >> RELEASE_INT_ENABLED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, RELEASE_INT_ENABLED1_BIT, -1, "Release Interrupt", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << READ_LOOK_AHEAD_ENABLED1_BIT))
                                >> READ_LOOK_AHEAD_ENABLED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, READ_LOOK_AHEAD_ENABLED1_BIT, -1, "Look-Ahead", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << WRITE_CACHE_ENABLED1_BIT))
                                >> WRITE_CACHE_ENABLED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, WRITE_CACHE_ENABLED1_BIT, -1, "Write Cache", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << POWER_MANAGEMENT_SUPPORTED1_BIT))
                                >> POWER_MANAGEMENT_SUPPORTED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, POWER_MANAGEMENT_SUPPORTED1_BIT, -1, "Power Management Feature Set", strTemp);

                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << SECURITY_MODE_ENABLED1_BIT)) 
                                >> SECURITY_MODE_ENABLED1_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, SECURITY_MODE_ENABLED1_BIT, -1, "Security Mode Feature Set", strTemp);

                    data = (UInt16)(BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED1) & (1 << SMART_FEATURE_ENABLED1_BIT));

                    strTemp = sv_enabled[data];
                    addSummaryRow(85, -1, SMART_FEATURE_ENABLED1_BIT, -1, "S.M.A.R.T. Feature Set", strTemp);
                    // The word 86 rows use Supported or Enabled text per bit, depending on the sv_
                    // table passed for each one, so some rows read Supported while others read
                    // Enabled.
                    addSummaryGroup(GROUP_COMMMANDSETSSUPPORT);
                    data = (UInt16)(BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << DOWNLOAD_MICROCODE_SUPPORTED2_BIT));
                    strTemp = sv_supported[data];
                    addSummaryRow(86, -1, DOWNLOAD_MICROCODE_SUPPORTED2_BIT, -1, "DOWNLOAD MICROCODE Command", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << CFA_FEATURE_SET_SUPPORTED2_BIT))
                                >> CFA_FEATURE_SET_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(86, -1, CFA_FEATURE_SET_SUPPORTED2_BIT, -1, "CFA Feature Set", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << APM_FEATURE_SET_ENABLED2_BIT))
                                >> APM_FEATURE_SET_ENABLED2_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(86, -1, APM_FEATURE_SET_ENABLED2_BIT, -1, "APM-Advanced Power Management Feature Set", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << PUIS_FEATURE_SET_ENABLED2_BIT))
                                >> PUIS_FEATURE_SET_ENABLED2_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(86, -1, PUIS_FEATURE_SET_ENABLED2_BIT, -1, "PUIS-Powerup in Standby Feature Set", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << SET_MAX_SECURITY_EXT_ENABLED2_BIT))
                                >> SET_MAX_SECURITY_EXT_ENABLED2_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(86, -1, SET_MAX_SECURITY_EXT_ENABLED2_BIT, -1, "SET MAX Security Extension", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << AAM_FEATURE_SET_ENABLED2_BIT))
                                >> AAM_FEATURE_SET_ENABLED2_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(86, -1, AAM_FEATURE_SET_ENABLED2_BIT, -1, "AAM-Automatic Acoustic Management", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << ADDR_48_BIT_SUPPORTED2_BIT))
                                >> ADDR_48_BIT_SUPPORTED2_BIT);

                    strTemp = sv_supported[data];
                    addSummaryRow(86, -1, ADDR_48_BIT_SUPPORTED2_BIT, -1, "48-bit Feature Set", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << DCO_FEATURE_SET_SUPPORTED2_BIT))
                                >> DCO_FEATURE_SET_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(86, -1, DCO_FEATURE_SET_SUPPORTED2_BIT, -1, "DCO-Device Overlay Feature Set", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << FLUSH_CACHE_SUPPORTED2_BIT))
                                >> FLUSH_CACHE_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(86, -1, FLUSH_CACHE_SUPPORTED2_BIT, -1, "Flush Cache Command", strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SET_FEATURE_ENABLED2) & (1 << FLUSH_CACHE_EXT_SUPPORTED2_BIT))
                                >> FLUSH_CACHE_EXT_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(86, -1, FLUSH_CACHE_EXT_SUPPORTED2_BIT, -1, "Flush Cache Ext Command", strTemp);
                }

                // Form factor, WWN, TRIM and the whole SATA block require ataVersion 7 or higher.
                if (ataVersion >= 7)
                {
                    // Byte 4 is word 2. Only the four listed values produce a row, printed as four
                    // hex digits followed by the fixed text; any other value adds nothing.
                    data = BitConverter.ToUInt16(identifyBuf, 4);
                    if ((data == 0x37c8) || (data == 0x738c) || (data == 0x8c73) || (data == 0xc837))
                    {
                        strTemp = String.Format("{0:x4}, Required/ID incomplete", data);
                        addSummaryRow(2, WORD2, strTemp);
                    }
                    // The low nibble of word 168 with "{0:x4}" padding. For example, 3 gives
                    // "0003, 2.5\" Form Factor", and values 6 to 15 show only the padded hex.
                    data = (UInt16)(identifyBuf[DEVICE_NOMINAL_FORM_FACTOR] & FORM_FACTOR_MASK);
                    if (data == NO_FORM_FACTOR_VALUE)
                    {
                        strTemp = String.Format("{0:x4}, Not Reported", data);
                    }
                    else if (data == FORM_FACTOR_525_VALUE)
                    {
                        strTemp = String.Format("{0:x4}, 5.25\" Form Factor", data);
                    }
                    else if (data == FORM_FACTOR_35_VALUE)
                    {
                        strTemp = String.Format("{0:x4}, 3.5\" Form Factor", data);
                    }
                    else if (data == FORM_FACTOR_25_VALUE)
                    {
                        strTemp = String.Format("{0:x4}, 2.5\" Form Factor", data);
                    }
                    else if (data == FORM_FACTOR_18_VALUE)
                    {
                        strTemp = String.Format("{0:x4}, 1.8\" Form Factor", data);
                    }
                    else if (data == FORM_FACTOR_LESS18_VALUE)
                    {
                        strTemp = String.Format("{0:x4}, <1.8\" Form Factor", data);
                    }
                    else
                    {
                        strTemp = String.Format("{0:x4}", data);
                    }
                    addSummaryRow(168, WORD168, strTemp);
                    // The WWN rows depend only on word 84 bit 8. They are not tied to the word 84
                    // validity pattern used by the extended-support section above.
                    if ((BitConverter.ToUInt16(identifyBuf, COMMAND_SET_FEATURE_SUPPORTED) & (1 << WWN_SUPPORTED_BIT)) != 0)
                    {
                        // The NAA nibble is the top four bits of word 108. For example, 0x5123
                        // gives "0x5".
                        strTemp = String.Format("0x{0:X}", (BitConverter.ToUInt16(identifyBuf, WWN1) & 0xF000) >> 12);
                        addSummaryRow(108, -1, 15, 12, WORD108_15_12, strTemp);
                        ushort w108 = BitConverter.ToUInt16(identifyBuf, WWN1);
                        ushort w109 = BitConverter.ToUInt16(identifyBuf, WWN2);
                        // The 24-bit OUI combines the low 12 bits of word 108, moved up 12 places,
                        // with the top 12 bits of word 109, moved down 4. For example, w108 =
                        // 0x5123 and w109 = 0x4567 give 0x123000 | 0x456 = 0x123456.
                        uint upper = (uint)((w108 & 0x0fff) << 12);
                        ushort lower = (ushort)((w109 & 0xfff0) >> 4);
                        uint w108_109 = upper | lower;
                        strTemp = String.Format("0x{0:X}", w108_109);
                        addSummaryRow(108, 109, -1, -1, WORD109, strTemp);
                        // The 36-bit ID is the low nibble of word 109 followed by words 110 and
                        // 111 as four hex digits each. For example, 0x7, 0x89AB and 0xCDEF give
                        // "0x789ABCDEF". Only the first nibble is unpadded.
                        strTemp = String.Format("0x{0:X}{1:X4}{2:X4}", BitConverter.ToUInt16(identifyBuf, WWN2) & 0x000F, BitConverter.ToUInt16(identifyBuf, WWN3), BitConverter.ToUInt16(identifyBuf, WWN4));
                        addSummaryRow(109, 111, -1, -1, WORD111, strTemp);

                    }

                    // The TRIM heading is always added in this block, and a single Not Supported
                    // row follows when word 169 bit 0 is clear.
                    addSummaryGroup("TRIM");
                    if ((BitConverter.ToUInt16(identifyBuf, DATA_SET_MANAGEMENT_SUPPORTED) & (1 << TRIM_BIT_SUPPORTED_BIT)) != 0)
                    {
                        addSummaryRow(169, -1, TRIM_BIT_SUPPORTED_BIT, -1, WORD169_0, sv_supported[1]);
                        // Deterministic behaviour (word 69 bit 14) is always shown when TRIM is
                        // supported. Read-zero-after-trim (bit 5) is only shown when bit 14 is
                        // set.
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << DETERMINISTIC_READ_SUPPORTED_BIT))
                                    >> DETERMINISTIC_READ_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(69, -1, DETERMINISTIC_READ_SUPPORTED_BIT, -1, WORD69_14, strTemp);
                        if ((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << DETERMINISTIC_READ_SUPPORTED_BIT)) != 0)
                        {
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, ADDITIONAL_SUPPORTED) & (1 << READ_0_AFTER_TRIM_SUPPORTED_BIT))
                                        >> READ_0_AFTER_TRIM_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(69, -1, READ_0_AFTER_TRIM_SUPPORTED_BIT, -1, WORD69_5, strTemp);
                        }

                        // Word 105, the data set management block limit, printed in decimal.
                        strTemp = Convert.ToString(BitConverter.ToUInt16(identifyBuf, DATA_SET_CMND_MAX_SC));
                        addSummaryRow(105, WORD105, strTemp);
                    }
                    else
                    {
                        addSummaryRow(169, -1, TRIM_BIT_SUPPORTED_BIT, -1, WORD169_0, sv_supported[0]);
                    }

                    // Assigning inside the condition loads word 76 into data. A zero word skips
                    // the entire SATA-specific block, including both feature sections.
                    if ((data = BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES)) != 0)
                    {
                        addSummaryGroup(GROUP_SATA_SPECIFIC);
                        String t = "";
                        // The highest generation bit wins. For example, word 76 = 0x070E has bits
                        // 1 to 3 set and gives "6.0Gbps". With none of the three set, the row
                        // value is empty.
                        if ((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << GEN3_SUPPORTED_BIT)) != 0)
                            t = "6.0Gbps";
                        else if ((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << GEN2_SUPPORTED_BIT)) != 0)
                            t = "3.0Gbps";
                        else if ((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << GEN1_SUPPORTED_BIT)) != 0)
                            t = "1.5Gbps";
                        addSummaryRow(76, -1, GEN3_SUPPORTED_BIT, GEN1_SUPPORTED_BIT, WORD76_1_3, t);

                        // Shifting word 77 right by one puts the speed code in bits 2:0. Code 1
                        // maps to 1.5Gbps, 2 to 3.0Gbps, and every other non-zero code (3 to 7) to
                        // 6.0Gbps. For example, word 77 = 0x0006 gives code 3 and "6.0Gbps". Code
                        // 0 adds no row.
                        data = (UInt16)(BitConverter.ToUInt16(identifyBuf, SATA_ADDITIONAL_CAPABILITIES) >> 1);

                        if ((data & SATA_NEGOTIATED_SPEED_MASK) != 0)
                        {
                            if ((data & SATA_NEGOTIATED_SPEED_MASK) == SATA_1_SPEED_NEGOTIATED_VALUE)
                                t = "1.5Gbps";
                            else if ((data & SATA_NEGOTIATED_SPEED_MASK) == SATA_2_SPEED_NEGOTIATED_VALUE)
                                t = "3.0Gbps";
                            else
                                t = "6.0Gbps";
                            addSummaryRow(77, WORD77, t);
                        }

                        if ((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << NCQ_SUPPORTED_BIT)) != 0)
                        {
                            addSummaryRow(76, -1, NCQ_SUPPORTED_BIT, -1, WORD76_8, sv_supported[1]);
                            // Word 75 bits 4:0 hold the depth minus one. For example, 0x1F gives
                            // 32.
                            strTemp = Convert.ToString((BitConverter.ToUInt16(identifyBuf, QUEUE_DEPTH) & QUEUE_DEPTH_MASK) + 1);
                            addSummaryRow(75, -1, 4, 0, WORD75, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << UNLOAD_DURING_NCQ_SUPPORTED_BIT))
                                        >> UNLOAD_DURING_NCQ_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(76, -1, UNLOAD_DURING_NCQ_SUPPORTED_BIT, -1, WORD76_11, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << NCQ_PRIORITY_INFO_SUPPORTED_BIT))
                                        >> NCQ_PRIORITY_INFO_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(76, -1, NCQ_PRIORITY_INFO_SUPPORTED_BIT, -1, WORD76_12, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << NCQ_STREAMING_SUPPORTED_BIT))
                                        >> NCQ_STREAMING_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(76, -1, NCQ_STREAMING_SUPPORTED_BIT, -1, WORD76_4, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << NCQ_QUEUE_MNGT_CMND_SUPPORTED_BIT))
                                        >> NCQ_QUEUE_MNGT_CMND_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(76, -1, NCQ_QUEUE_MNGT_CMND_SUPPORTED_BIT, -1, WORD76_5, strTemp);
                        }
                        else
                        {
                            addSummaryRow(76, -1, NCQ_SUPPORTED_BIT, -1, WORD76_8, sv_supported[0]);
                        }

                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << HIPM_SUPPORTED_BIT)) >> HIPM_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(76, -1, HIPM_SUPPORTED_BIT, -1, WORD76_9, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << PHY_EVENT_COUNTERS_SUPPORTED_BIT))
                                    >> PHY_EVENT_COUNTERS_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(76, -1, PHY_EVENT_COUNTERS_SUPPORTED_BIT, -1, WORD76_10, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << HOST_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT))
                                    >> HOST_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(76, -1, HOST_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT, -1, WORD76_13, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << DEVICE_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT))
                                    >> DEVICE_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(76, -1, DEVICE_AUTO_PARTIAL_SLUMBER_SUPPORTED_BIT, -1, WORD76_14, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << RDLOG_DMAEXT_EQUIV_RDLOG_EXT_SUPPORTED_BIT))
                                    >> RDLOG_DMAEXT_EQUIV_RDLOG_EXT_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(76, -1, RDLOG_DMAEXT_EQUIV_RDLOG_EXT_SUPPORTED_BIT, -1, WORD76_15, strTemp);

                        // In the supported (word 78) and enabled (word 79) sections, the
                        // buffer-offset, DMA-setup and in-order rows only appear when word 76
                        // reports NCQ. The DIPM, SSP, PHYSLP and, for word 79, auto-slumber rows
                        // always appear.
                        addSummaryGroup(GROUP_SATA_FEATURES);
                        if ((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << NCQ_SUPPORTED_BIT)) != 0)
                        {
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_SUPPORTED) & (1 << NON_0_BUFFER_OFFSETS_SUPPORTED_BIT))
                                        >> NON_0_BUFFER_OFFSETS_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(78, -1, NON_0_BUFFER_OFFSETS_SUPPORTED_BIT, -1, WORD78_1, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_SUPPORTED) & (1 << DMA_SETUP_AUTO_SUPPORTED_BIT))
                                        >> DMA_SETUP_AUTO_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(78, -1, DMA_SETUP_AUTO_SUPPORTED_BIT, -1, WORD78_2, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_SUPPORTED) & (1 << IN_ORDER_DATA_SUPPORTED_BIT))
                                        >> IN_ORDER_DATA_SUPPORTED_BIT);
                            strTemp = sv_supported[data];
                            addSummaryRow(78, -1, IN_ORDER_DATA_SUPPORTED_BIT, -1, WORD78_4, strTemp);
                        }
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_SUPPORTED) & (1 << DIPM_SUPPORTED_BIT)) >> DIPM_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(78, -1, DIPM_SUPPORTED_BIT, -1, WORD78_3, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_SUPPORTED) & (1 << SSP_SUPPORTED_BIT)) >> SSP_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(78, -1, SSP_SUPPORTED_BIT, -1, WORD78_6, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_SUPPORTED) & (1 << PHYSLP_SUPPORTED_BIT))
                                    >> PHYSLP_SUPPORTED_BIT);
                        strTemp = sv_supported[data];
                        addSummaryRow(78, -1, PHYSLP_SUPPORTED_BIT, -1, WORD78_8, strTemp);

                        addSummaryGroup(GROUP_SATA_FEATURESENABLED);
                        if ((BitConverter.ToUInt16(identifyBuf, SATA_CAPABILITIES) & (1 << NCQ_SUPPORTED_BIT)) != 0)
                        {
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << NON_0_BUFFER_OFFSETS_ENABLED_BIT)) 
                                        >> NON_0_BUFFER_OFFSETS_ENABLED_BIT);
                            strTemp = sv_enabled[data];
                            addSummaryRow(79, -1, NON_0_BUFFER_OFFSETS_ENABLED_BIT, -1, WORD78_1, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << DMA_SETUP_AUTO_ENABLED_BIT))
                                        >> DMA_SETUP_AUTO_ENABLED_BIT);
                            strTemp = sv_enabled[data];
                            addSummaryRow(79, -1, DMA_SETUP_AUTO_ENABLED_BIT, -1, WORD78_2, strTemp);
                            data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << IN_ORDER_DATA_ENABLED_BIT))
                                        >> IN_ORDER_DATA_ENABLED_BIT);
                            strTemp = sv_enabled[data];
                            addSummaryRow(79, -1, IN_ORDER_DATA_ENABLED_BIT, -1, WORD78_4, strTemp);
                        }
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << DIPM_ENABLED_BIT)) 
                                    >> DIPM_ENABLED_BIT);
                        strTemp = sv_enabled[data];
                        addSummaryRow(79, -1, DIPM_ENABLED_BIT, -1, WORD78_3, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << SSP_ENABLED_BIT)) 
                                    >> SSP_ENABLED_BIT);
                        strTemp = sv_enabled[data];
                        addSummaryRow(79, -1, SSP_ENABLED_BIT, -1, WORD78_6, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << DEVICE_AUTO_PARTIAL_SLUMBER_ENABLED_BIT))
                                    >> DEVICE_AUTO_PARTIAL_SLUMBER_ENABLED_BIT);
                        strTemp = sv_enabled[data];
                        addSummaryRow(79, -1, DEVICE_AUTO_PARTIAL_SLUMBER_ENABLED_BIT, -1, WORD79_7, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SATA_FEATURES_ENABLED) & (1 << PHYSLP_ENABLED_BIT)) >> PHYSLP_ENABLED_BIT);
                        strTemp = sv_enabled[data];
                        addSummaryRow(79, -1, PHYSLP_ENABLED_BIT, -1, WORD78_8, strTemp);
                    }
                }

                // The high byte of word 91, labelled bits 15:8. For example, 0x80FE gives "128".
                strTemp = Convert.ToString(BitConverter.ToUInt16(identifyBuf, CURRENT_APM_LEVEL_VALUE) >> 8);
                
                addSummaryRow(91, -1, 15, 8, WORD91_15_8, strTemp);

                // Uppercase hex with an "h" suffix. For example, 0xFFFE gives "FFFEh".
                strTemp = String.Format("{0:X}h", BitConverter.ToUInt16(identifyBuf, MASTER_PASSWORD_REVISION_CODE));
                addSummaryRow(92, WORD92, strTemp);

                // Word 128 bit 0 gates the security rows. Bits 1 to 4 use True/False text, bit 5
                // uses Supported text, and bit 8 chooses Maximum (set) or High (clear).
                if ((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << SECURITY_SUPPORTED_BIT)) != 0)
                {
                    addSummaryRow(128, -1, SECURITY_SUPPORTED_BIT, -1, WORD128_0, sv_supported[1]);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << SECURITY_ENABLED_BIT)) >> SECURITY_ENABLED_BIT);
                    strTemp = sv_boolean[data];
                    addSummaryRow(128, -1, SECURITY_ENABLED_BIT, -1, WORD128_1, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << SECURITY_LOCKED_BIT)) >> SECURITY_LOCKED_BIT);
                    strTemp = sv_boolean[data];
                    addSummaryRow(128, -1, SECURITY_LOCKED_BIT, -1, WORD128_2, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << SECURITY_FROZEN_BIT)) >> SECURITY_FROZEN_BIT);
                    strTemp = sv_boolean[data];
                    addSummaryRow(128, -1, SECURITY_FROZEN_BIT, -1, WORD128_3, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << SECURITY_COUNT_EXPIRED_BIT))
                                >> SECURITY_COUNT_EXPIRED_BIT);
                    strTemp = sv_boolean[data];
                    addSummaryRow(128, -1, SECURITY_COUNT_EXPIRED_BIT, -1, WORD128_4, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << ENHANCED_SECURITY_ERASE_SUPPORTED_BIT))
                                >> ENHANCED_SECURITY_ERASE_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(128, -1, ENHANCED_SECURITY_ERASE_SUPPORTED_BIT, -1, WORD128_5, strTemp);

                    if ((BitConverter.ToUInt16(identifyBuf, SECURITY_STATUS) & (1 << MASTER_PASSWORD_CAPABILITY_BIT)) != 0)
                    {
                        strTemp = VALUE_MAXIMUM;
                    }
                    else
                    {
                        strTemp = VALUE_HIGH;
                    }
                    addSummaryRow(128, -1, MASTER_PASSWORD_CAPABILITY_BIT, -1, WORD128_8, strTemp);

                    // Word 89 erase time. 0 shows Not Defined, 0xFF shows ">508 minutes", and any
                    // other value is doubled into minutes, for example 30 gives "60 minutes". The
                    // product is cast back to 16 bits, so a value of 32768 or more wraps.
                    data = BitConverter.ToUInt16(identifyBuf, SECURITY_ERASE_TIME_TO_UA);
                    if (data == 0)
                    {
                        strTemp = VALUE_NOTDEFINED;
                    }
                    else if (data == 0xFF)
                    {
                        strTemp = ">508 minutes";
                    }
                    else
                    {
                        data = (UInt16)(data * 2);
                        strTemp = String.Format("{0} minutes", data);
                    }
                    addSummaryRow(89, WORD89, strTemp);
                    // Word 90 is decoded with exactly the same three cases and the same 16-bit
                    // doubling as word 89.
                    data = BitConverter.ToUInt16(identifyBuf, ENHANCED_SECURITY_ERASE_TIME);
                    if (data == 0)
                    {
                        strTemp = VALUE_NOTDEFINED;
                    }
                    else if (data == 0xFF)
                    {
                        strTemp = ">508 minutes";
                    }
                    else
                    {
                        data = (UInt16)(data * 2);
                        strTemp = String.Format("{0} minutes", data);
                    }
                    addSummaryRow(90, WORD90, strTemp);
                }
                else
                {
                    addSummaryRow(128, -1, SECURITY_SUPPORTED_BIT, -1, WORD128_0, sv_supported[0]);
                }

                // Word 59 again. Bit 8 decides Valid or Not Valid. Only when it is valid is bit 12
                // (sanitize) checked, and only when bit 12 is set are bits 13 to 15 shown as
                // True/False.
                if ((BitConverter.ToUInt16(identifyBuf, CURRENT_MULTIPLE_VALUES) & (1 << MULTIPLE_SETTING_VALID_BIT)) != 0)
                {
                    addSummaryRow(59, -1, MULTIPLE_SETTING_VALID_BIT, -1, WORD59_8, VALUE_VALID);
                    if ((BitConverter.ToUInt16(identifyBuf, CURRENT_MULTIPLE_VALUES) & (1 << SANITIZE_FEATURE_SET_SUPPORTED_BIT)) != 0)
                    {
                        addSummaryRow(59, -1, SANITIZE_FEATURE_SET_SUPPORTED_BIT, -1, WORD59_12, sv_supported[1]);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CURRENT_MULTIPLE_VALUES) & (1 << CRYPTO_SCRAMBLE_EXT_SUPPORTED_BIT))
                                    >> CRYPTO_SCRAMBLE_EXT_SUPPORTED_BIT);
                        strTemp = sv_boolean[data];
                        addSummaryRow(59, -1, CRYPTO_SCRAMBLE_EXT_SUPPORTED_BIT, -1, WORD59_13, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CURRENT_MULTIPLE_VALUES) & (1 << OVERWRITE_EXT_SUPPORTED_BIT))
                                    >> OVERWRITE_EXT_SUPPORTED_BIT);
                        strTemp = sv_boolean[data];
                        addSummaryRow(59, -1, OVERWRITE_EXT_SUPPORTED_BIT, -1, WORD59_14, strTemp);
                        data = (UInt16)((BitConverter.ToUInt16(identifyBuf, CURRENT_MULTIPLE_VALUES) & (1 << BLOCK_ERASE_EXT_SUPPORTED_BIT))
                                    >> BLOCK_ERASE_EXT_SUPPORTED_BIT);
                        strTemp = sv_boolean[data];
                        addSummaryRow(59, -1, BLOCK_ERASE_EXT_SUPPORTED_BIT, -1, WORD59_15, strTemp);
                    }
                    else
                    {
                        addSummaryRow(59, -1, SANITIZE_FEATURE_SET_SUPPORTED_BIT, -1, WORD59_12, sv_supported[0]);
                    }
                }
                else
                {
                    addSummaryRow(59, -1, MULTIPLE_SETTING_VALID_BIT, -1, WORD59_8, VALUE_NOTVALID);
                }

                // Word 160. For example, 0xA064 has bit 15 set (Valid) and bit 13 set (Supported),
                // a current of 0x064 = "100mA", and bit 12 clear, shown as Enabled. When bit 15 is
                // clear, only a Not Valid row is added.
                if ((BitConverter.ToUInt16(identifyBuf, CFA_POWER_MODE) & (1 << CFA_POWER_MODE_SUPPORTED_BIT)) != 0)
                {
                    addSummaryRow(160, -1, CFA_POWER_MODE_SUPPORTED_BIT, -1, WORD160_15, VALUE_VALID);
                    if ((BitConverter.ToUInt16(identifyBuf, CFA_POWER_MODE) & (1 << CFA_POWER_MODE_1_CMNDS_BIT)) != 0)
                    {
                        addSummaryRow(160, -1, CFA_POWER_MODE_1_CMNDS_BIT, -1, WORD160_13, sv_supported[1]);
                        data = (UInt16)(BitConverter.ToUInt16(identifyBuf, CFA_POWER_MODE) & MAX_CURRENT_MASK);
                        strTemp = String.Format("{0}mA", data);
                        addSummaryRow(160, -1, 11, 0, WORD160_11, strTemp);
                        // The enabled state is read from bit 12 with inverted sense: clear shows
                        // Enabled and set shows Disabled. The row title is the one used for bit
                        // 13.
                        if ((BitConverter.ToUInt16(identifyBuf, CFA_POWER_MODE) & (1 << CFA_POWER_MODE_1_DISABLED_BIT)) == 0)
                        {
                            addSummaryRow(160, -1, CFA_POWER_MODE_1_DISABLED_BIT, -1, WORD160_13, sv_enabled[1]);
                        }
                        else
                        {
                            addSummaryRow(160, -1, CFA_POWER_MODE_1_DISABLED_BIT, -1, WORD160_13, sv_enabled[0]);
                        }
                    }
                    else
                    {
                        addSummaryRow(160, -1, CFA_POWER_MODE_1_CMNDS_BIT, -1, WORD160_13, sv_supported[0]);
                    }
                }
                else
                {
                    addSummaryRow(160, -1, CFA_POWER_MODE_SUPPORTED_BIT, -1, WORD160_15, VALUE_NOTVALID);
                }

                // Word 106 adds no rows unless bit 14 marks it valid. With bit 13 clear, a single
                // Not Supported row follows.
                if ((BitConverter.ToUInt16(identifyBuf, SECTOR_SIZE_INFO) & (1 << PHYSICAL_SECTOR_WORD_VALID)) != 0)
                {
                    if ((BitConverter.ToUInt16(identifyBuf, SECTOR_SIZE_INFO) & (1 << MULTIPLE_LOG_PER_PHY_SECTORS)) != 0)
                    {
                        addSummaryRow(106, -1, MULTIPLE_LOG_PER_PHY_SECTORS, -1, WORD106_13, sv_supported[1]);
                        data = (UInt16)(BitConverter.ToUInt16(identifyBuf, SECTOR_SIZE_INFO) & SECTORS_PER_PHYSICAL_SECTOR_MASK);
                        // Bits 3:0 are an exponent. For example, 3 gives 1 << 3 = 8 logical
                        // sectors per physical sector.
                        data = (UInt16)(1 << data);
                        strTemp = Convert.ToString(data);
                        addSummaryRow(106, -1, 3, 0, WORD106_3_0, strTemp);
                        // The low 14 bits of word 209, in decimal.
                        data = (UInt16)(BitConverter.ToUInt16(identifyBuf, LOGICAL_SECTOR_ALIGNMENT) & LOGICAL_SECTOR_OFFSET_MASK);
                        strTemp = Convert.ToString(data);
                        addSummaryRow(209, -1, 13, 0, WORD209, strTemp);
                    }
                    else
                    {
                        addSummaryRow(106, -1, MULTIPLE_LOG_PER_PHY_SECTORS, -1, WORD106_13, sv_supported[0]);
                    }
                }

                // The word 119 section needs its own bit 14, and the word 120 section below tests
                // bit 14 of word 120. Neither checks bit 15.
                if ((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << EXT_COMMAND_SET_BIT_14)) != 0)
                {
                    addSummaryGroup(GROUP_EXTENEDCOMMANDS);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << WR_RD_VFY_FEATURE_SET_SUPPORTED_BIT))
                                >> WR_RD_VFY_FEATURE_SET_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, WR_RD_VFY_FEATURE_SET_SUPPORTED_BIT, -1, WORD119_1, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << WRITE_UNCORR_EXT_SUPPORTED_BIT))
                                >> WRITE_UNCORR_EXT_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, WRITE_UNCORR_EXT_SUPPORTED_BIT, -1, WORD119_2, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << LOG_DMA_EXT_CMNDS_SUPPORTED_BIT))
                                >> LOG_DMA_EXT_CMNDS_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, LOG_DMA_EXT_CMNDS_SUPPORTED_BIT, -1, WORD119_3, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << DL_MICROCODE_MODE_3_SUPPORTED_BIT))
                                >> DL_MICROCODE_MODE_3_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, DL_MICROCODE_MODE_3_SUPPORTED_BIT, -1, WORD119_4, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << FFC_FEATURE_SET_SUPPORTED_BIT))
                                >> FFC_FEATURE_SET_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, FFC_FEATURE_SET_SUPPORTED_BIT, -1, WORD119_5, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << EXT_STATUS_REPORTING_SUPPORTED_BIT))
                                >> EXT_STATUS_REPORTING_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, EXT_STATUS_REPORTING_SUPPORTED_BIT, -1, WORD119_6, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << EXT_POWER_CONDITIONS_SUPPORTED_BIT))
                                >> EXT_POWER_CONDITIONS_SUPPORTED_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(119, -1, EXT_POWER_CONDITIONS_SUPPORTED_BIT, -1, WORD119_7, strTemp);
                }

                // Word 120 uses the same bit positions as word 119. Its rows mix Enabled and
                // Supported text, depending on the sv_ table passed for each bit.
                if ((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << EXT_COMMAND_SET_BIT_14)) != 0)
                {
                    addSummaryGroup(GROUP_EXTENEDENABLE);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << WR_RD_VFY_FEATURE_SET_ENABLED_BIT))
                                >> WR_RD_VFY_FEATURE_SET_ENABLED_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(120, -1, WR_RD_VFY_FEATURE_SET_ENABLED_BIT, -1, WORD119_1, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << WRITE_UNCORR_EXT_SUPPORTED2_BIT))
                                >> WRITE_UNCORR_EXT_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(120, -1, WRITE_UNCORR_EXT_SUPPORTED2_BIT, -1, WORD119_2, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << LOG_DMA_EXT_CMNDS_SUPPORTED2_BIT)) 
                                >> LOG_DMA_EXT_CMNDS_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(120, -1, LOG_DMA_EXT_CMNDS_SUPPORTED2_BIT, -1, WORD119_3, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << DL_MICROCODE_MODE_3_SUPPORTED2_BIT))
                                >> DL_MICROCODE_MODE_3_SUPPORTED2_BIT);
                    strTemp = sv_supported[data];
                    addSummaryRow(120, -1, DL_MICROCODE_MODE_3_SUPPORTED2_BIT, -1, WORD119_4, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << FFC_FEATURE_SET_ENABLED_BIT))
                                >> FFC_FEATURE_SET_ENABLED_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(120, -1, FFC_FEATURE_SET_ENABLED_BIT, -1, WORD119_5, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << EXT_STATUS_REPORTING_ENABLED_BIT)) 
                                >> EXT_STATUS_REPORTING_ENABLED_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(120, -1, EXT_STATUS_REPORTING_ENABLED_BIT, -1, WORD119_6, strTemp);
                    data = (UInt16)((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_ENABLED) & (1 << EXT_POWER_CONDITIONS_ENABLED_BIT))
                                >> EXT_POWER_CONDITIONS_ENABLED_BIT);
                    strTemp = sv_enabled[data];
                    addSummaryRow(120, -1, EXT_POWER_CONDITIONS_ENABLED_BIT, -1, WORD119_7, strTemp);
                }

                // The SCT heading and rows are always added inside the timing block, even when
                // word 206 is zero, in which case every row reads Disabled. Bit 0 is used
                // unshifted.
                addSummaryGroup(WORD206);
                data = (UInt16)(BitConverter.ToUInt16(identifyBuf, SCT_COMMAND_TRANSPORT) & (1 << SCT_CMND_TRANSPORT_SUPPORTED_BIT));
                strTemp = sv_enabled[data];
                addSummaryRow(206, -1, SCT_CMND_TRANSPORT_SUPPORTED_BIT, -1, WORD206_0, strTemp);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SCT_COMMAND_TRANSPORT) & (1 << SCT_WR_SAME_CMND_SUPPORTED_BIT))
                            >> SCT_WR_SAME_CMND_SUPPORTED_BIT);
                strTemp = sv_enabled[data];
                addSummaryRow(206, -1, SCT_WR_SAME_CMND_SUPPORTED_BIT, -1, WORD206_2, strTemp);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SCT_COMMAND_TRANSPORT) & (1 << SCT_ERR_RECOVERY_CMND_SUPPORTED_BIT))
                            >> SCT_ERR_RECOVERY_CMND_SUPPORTED_BIT);
                strTemp = sv_enabled[data];
                addSummaryRow(206, -1, SCT_ERR_RECOVERY_CMND_SUPPORTED_BIT, -1, WORD206_3, strTemp);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SCT_COMMAND_TRANSPORT) & (1 << SCT_FEATURE_CMND_SUPPORTED_BIT))
                            >> SCT_FEATURE_CMND_SUPPORTED_BIT);
                strTemp = sv_enabled[data];
                addSummaryRow(206, -1, SCT_FEATURE_CMND_SUPPORTED_BIT, -1, WORD206_4, strTemp);
                data = (UInt16)((BitConverter.ToUInt16(identifyBuf, SCT_COMMAND_TRANSPORT) & (1 << SCT_DATA_TBLS_CMND_SUPPORTED_BIT))
                            >> SCT_DATA_TBLS_CMND_SUPPORTED_BIT);
                strTemp = sv_enabled[data];
                addSummaryRow(206, -1, SCT_DATA_TBLS_CMND_SUPPORTED_BIT, -1, WORD206_5, strTemp);
                // Word 119 bit 4 alone, without the word 119 bit 14 check, gates the download
                // block-count rows for words 234 and 235.
                if ((BitConverter.ToUInt16(identifyBuf, EXT_COMMAND_SET_SUPPORTED) & (1 << DL_MICROCODE_MODE_3_SUPPORTED_BIT)) >> DL_MICROCODE_MODE_3_SUPPORTED_BIT != 0)
                {
                    addSummaryGroup(WORD119_4);
                    data = BitConverter.ToUInt16(identifyBuf, MINIMUN_NUMBER_OF_BLOCK);
                    strTemp = String.Format("{0} (0x{1:x})", data, data);
                    addSummaryRow(234, WORD234, strTemp);
                    data = BitConverter.ToUInt16(identifyBuf, MAXIMUN_NUMBER_OF_BLOCK);
                    strTemp = String.Format("{0} (0x{1:x})", data, data);
                    addSummaryRow(235, WORD235, strTemp);
                }
            }

            // The accumulated rows go into the IDENTIFY_VALUES tag. If the timing block was
            // skipped, this holds only the rows from the first part.
            strTmp = strTmp.Replace("<IDENTIFY_VALUES/>", identifyInfo.ToString());
            return strTmp;
        }
                
        /// <summary>
        /// Returns whether every partition WMI reports for the disk index starts on a 4096-byte
        /// boundary, and counts partitions through numofpartitions. The first misaligned partition
        /// returns false at once, so the count stops there. No partitions gives true with a count
        /// of 0. Any exception, including a failed cast of StartingOffset, is logged and gives
        /// false.
        /// </summary>
        private bool is4kAlligned(int index, ref int numofpartitions)
        {
            try
            {
                UInt64 startingOffset = 0;
                // The index is appended as a bare number. For example, 2 gives "...WHERE
                // DiskIndex=2".
                String query = m_query + index.ToString();
                // The searcher and the collection are disposed when the loop ends or returns
                // early, through the nested using statements.
                using (ManagementObjectSearcher searcher =  new ManagementObjectSearcher(query))
                using (ManagementObjectCollection partitions = searcher.Get())
                foreach (ManagementObject partition in partitions)
                {
                    // numofpartitions is incremented before the offset check, so a misaligned
                    // first partition still leaves the count at 1 and the caller shows "no" rather
                    // than the no-partitions text.
                    numofpartitions++;
                    // The cast unboxes the WMI value as UInt64. If the boxed value has another
                    // type, the exception is caught below.
                    startingOffset = (UInt64)partition["StartingOffset"];
                    // For example, 1048576 % 4096 = 0 keeps the loop going, while 32256 % 4096 =
                    // 3584 returns false.
                    if ((startingOffset % 4096) > 0)
                    {
                        return false;
                    }
                }

                // Reached after every partition passed, or when none were returned. The caller
                // tells these two apart by the count.
                return true;
            }
            catch (Exception ex)
            {
                // Logs the message through the dashboard's debug printer. The count may be 0 or
                // more depending on how far the loop got.
                m_dashboard.getDebugPrintInstance().print("queryStartingOffset exception: " + ex.Message);
                return false;
            }
        }

    }
}
