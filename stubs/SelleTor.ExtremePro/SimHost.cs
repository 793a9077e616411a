// Stands in for the maker's drive library (and the drives behind it): works on simulated
// hardware in the folder named by SELLETOR_HOST (the current directory when unset).
//
// Host folder layout:
//   drives/<name>.txt   one SSD, key=value lines (model, serial, firmware, wwn, lba, port, type,
//                       sata_revision, link_speed, system_drive, sed, sed_activated, secure_erase,
//                       password, sanitize, sanitize_frozen, ffu, hw_raid, sw_raid, temperature,
//                       life, volumes); drives are listed in file-name order.
//   drives/<name>.data/ the user's data on that SSD; an erase empties it.
//   <letter>:/.stick    one USB stick (number=, size=, free= in bytes); boot files go to
//                       <letter>:/SELLETOR/.
//   firmware/list.txt   model|version|release notes url|file, one line per model ('#' = comment);
//                       firmware/<file> is the .flu (model= and version= lines).
//   medialess/<uuid>    a staged medialess update.
using System;
using System.Collections.Generic;
using System.IO;

namespace SelleTor.ExtremePro
{
    // A file of key=value lines that keeps its other lines when one key is set.
    internal class KeyFile
    {
        public readonly string m_path;
        private readonly List<string> m_lines;

        public KeyFile(string path)
        {
            m_path = path;
            m_lines = new List<string>(File.ReadAllLines(path));
        }

        private int find(string key)
        {
            return m_lines.FindIndex(l => l.IndexOf('=') > 0 && l.Substring(0, l.IndexOf('=')).Trim() == key);
        }

        // Empty when the key is missing.
        public string get(string key)
        {
            int i = find(key);
            return i < 0 ? "" : m_lines[i].Substring(m_lines[i].IndexOf('=') + 1).Trim();
        }

        public bool flag(string key)
        {
            return get(key) == "1";
        }

        public long number(string key, long fallback)
        {
            long value;
            return long.TryParse(get(key), out value) ? value : fallback;
        }

        public ulong size(string key)
        {
            ulong value;
            return ulong.TryParse(get(key), out value) ? value : 0;
        }

        // Sets one key and writes the file at once.
        public void set(string key, string value)
        {
            int i = find(key);
            if (i < 0)
            {
                m_lines.Add(key + "=" + value);
            }
            else
            {
                m_lines[i] = key + "=" + value;
            }
            File.WriteAllLines(m_path, m_lines.ToArray());
        }
    }

    // Finds the simulated drives, sticks and firmware server, and builds what a drive reports.
    internal static class SimHost
    {
        // Port of the drive SanMiddle.SelectDevice chose; -1 = none.
        public static int m_selected_port = -1;
        // secure_erase values in SECURE_ERASE_STATUS order (after INVALID); anything else = not supported.
        public static readonly string[] SE_STATES = { "normal", "frozen", "locked", "count_expired", "frozen_locked" };

        public static string path(params string[] parts)
        {
            string host = Environment.GetEnvironmentVariable("SELLETOR_HOST");
            string root = Path.GetFullPath(string.IsNullOrEmpty(host) ? "." : host);
            return Path.Combine(root, Path.Combine(parts));
        }

        public static List<KeyFile> drives()
        {
            List<KeyFile> list = new List<KeyFile>();
            if (Directory.Exists(path("drives")))
            {
                string[] files = Directory.GetFiles(path("drives"), "*.txt");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    list.Add(new KeyFile(file));
                }
            }
            return list;
        }

        // Read afresh on every call, so state written since is seen; null when no drive is there.
        public static KeyFile drive(int port)
        {
            return drives().Find(d => d.number("port", -1) == port);
        }

        public static KeyFile selected()
        {
            return m_selected_port < 0 ? null : drive(m_selected_port);
        }

        public static string dataFolder(KeyFile drive)
        {
            return Path.ChangeExtension(drive.m_path, ".data");
        }

        // The .stick file of every folder named like a drive letter, in name order.
        public static List<KeyFile> sticks()
        {
            List<KeyFile> list = new List<KeyFile>();
            string[] folders = Directory.GetDirectories(path(""));
            Array.Sort(folders, StringComparer.Ordinal);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                if (name.Length == 2 && name[1] == ':' && File.Exists(Path.Combine(folder, ".stick")))
                {
                    list.Add(new KeyFile(Path.Combine(folder, ".stick")));
                }
            }
            return list;
        }

        // The firmware server's line for a drive model: { model text, version, notes url, file },
        // or null. Throws when the list cannot be read.
        public static string[] firmwareEntry(string model)
        {
            foreach (string line in File.ReadAllLines(path("firmware", "list.txt")))
            {
                string[] parts = line.Split('|');
                if (parts.Length >= 4 && !line.TrimStart().StartsWith("#"))
                {
                    for (int i = 0; i < parts.Length; i++)
                    {
                        parts[i] = parts[i].Trim();
                    }
                    if (parts[0] != "" && model.Contains(parts[0]))
                    {
                        return parts;
                    }
                }
            }
            return null;
        }

        // The 512-byte ATA IDENTIFY DEVICE data the drive would return, from its fields.
        public static byte[] identify(KeyFile d)
        {
            ushort[] w = new ushort[256];
            ulong lba = d.size("lba");
            string se = d.get("secure_erase");
            bool security = Array.IndexOf(SE_STATES, se) >= 0;
            bool locked = se == "locked" || se == "frozen_locked";
            bool sed = d.flag("sed");
            bool wwn = d.get("wwn") != "";
            int gen = Array.IndexOf(new string[] { "1.5", "3.0", "6.0" }, d.get("link_speed")) + 1;

            w[0] = 0x0040;                          // fixed ATA device
            w[1] = 16383;                           // default geometry of drives over 8 GB
            w[3] = 16;
            w[6] = 63;
            putString(w, 10, 20, d.get("serial"));
            putString(w, 23, 8, d.get("firmware"));
            putString(w, 27, 40, d.get("model"));
            w[47] = 0x8010;                         // READ/WRITE MULTIPLE, 16 sectors
            w[48] = (ushort)(0x4000 | (sed ? 1 : 0)); // trusted computing on self-encrypting drives
            w[49] = 0x2F00;                         // LBA, DMA, IORDY, standby timer
            w[50] = 0x4000;
            w[53] = 0x0006;                         // words 64-70 and 88 valid
            w[59] = (ushort)(0x0110 | (d.flag("sanitize") ? 0xB000 : 0)); // multiple 16; sanitize, crypto, block erase
            uint lba28 = (uint)Math.Min(lba, 0x0FFFFFFFUL);
            w[60] = (ushort)lba28;
            w[61] = (ushort)(lba28 >> 16);
            w[63] = 0x0007;                         // multiword DMA 0-2
            w[64] = 0x0003;                         // PIO 3 and 4
            w[65] = w[66] = w[67] = w[68] = 120;
            w[69] = (ushort)(0x4120 | (sed ? 0x0080 : 0)); // deterministic, zeros after TRIM, microcode DMA
            w[75] = 31;                             // queue depth 32
            w[76] = 0x0700;                         // NCQ, HIPM, phy event counters
            for (int g = 1; g <= gen; g++)
            {
                w[76] |= (ushort)(1 << g);          // every generation up to the link speed
            }
            w[77] = (ushort)(gen << 1);             // negotiated speed
            w[78] = 0x004C;                         // DMA setup auto-activation, DIPM, SSP
            w[79] = 0x0040;
            w[80] = 0x07F0;                         // ATA/ATAPI-4 to ACS-3
            w[82] = (ushort)(0x7069 | (security ? 0x0002 : 0));
            w[83] = 0x7401;                         // 48-bit, flush cache (ext), microcode
            w[84] = (ushort)(0x4023 | (wwn ? 0x0100 : 0)); // SMART logging and self-test, GPL, WWN
            w[85] = (ushort)(0x7069 | (d.get("password") != "" || locked ? 0x0002 : 0));
            w[86] = 0xB401;                         // words 119-120 valid
            w[87] = w[84];
            w[88] = 0x407F;                         // UDMA 0-6, mode 6 active
            if (security)
            {
                w[89] = w[90] = 1;                  // erase takes 2 minutes
            }
            w[92] = 0xFFFE;
            for (int i = 0; i < 4; i++)
            {
                w[100 + i] = (ushort)(lba >> (16 * i));
            }
            w[105] = 8;
            w[106] = 0x4000;                        // one logical sector per physical sector
            ulong name;
            if (wwn && ulong.TryParse(d.get("wwn"), System.Globalization.NumberStyles.HexNumber, null, out name))
            {
                for (int i = 0; i < 4; i++)
                {
                    w[108 + i] = (ushort)(name >> (48 - 16 * i));
                }
            }
            w[119] = w[120] = 0x400C;               // write uncorrectable, log DMA ext
            if (security)
            {
                w[128] = (ushort)(0x0021 | (w[85] & 0x0002) | (locked ? 0x0004 : 0)
                    | (se.StartsWith("frozen") ? 0x0008 : 0) | (se == "count_expired" ? 0x0010 : 0));
            }
            w[168] = 3;                             // 2.5"
            w[169] = 1;                             // TRIM
            w[206] = 0x003D;                        // SCT transport and its commands
            w[217] = 1;                             // not rotating
            int rev = Array.IndexOf(new string[] { "1.0", "2.0", "2.5", "2.6", "3.0", "3.1", "3.2", "3.3" },
                d.get("sata_revision").Replace("SATA", "").Trim());
            w[222] = (ushort)(0x1000 | ((1 << (rev + 2)) - 1)); // serial; ATA8-AST and revisions up to it

            byte[] buf = new byte[512];
            Buffer.BlockCopy(w, 0, buf, 0, 512);
            buf[510] = 0xA5;                        // integrity word: signature and checksum
            int sum = 0;
            for (int i = 0; i < 511; i++)
            {
                sum += buf[i];
            }
            buf[511] = (byte)(256 - sum % 256);
            return buf;
        }

        // ATA string: space padded, first character of each word in its high byte.
        private static void putString(ushort[] w, int word, int length, string text)
        {
            text = text.PadRight(length).Substring(0, length);
            for (int i = 0; i < length / 2; i++)
            {
                w[word + i] = (ushort)((text[2 * i] << 8) | text[2 * i + 1]);
            }
        }
    }
}
