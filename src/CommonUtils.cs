using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace ObtaRa
{
    public static class CommonUtils
    {
        /* This function converts SATA_SPEED_TYPE Enum elements
         * into SATA speed strings for display.
         */
        public static string getSATASpeedString(NativeMethods.SATA_SPEED_TYPE speed)
        {
            string speedString = "";

            switch (speed)
            {
                case NativeMethods.SATA_SPEED_TYPE.SATA_SPEED_1_5GB:
                    speedString = "1.5 Gb/s";
                    break;
                case NativeMethods.SATA_SPEED_TYPE.SATA_SPEED_3_0GB:
                    speedString = "3.0 Gb/s";
                    break;
                case NativeMethods.SATA_SPEED_TYPE.SATA_SPEED_6_0GB:
                    speedString = "6.0 Gb/s";
                    break;
                // Any speed not listed above, including undefined values, shows as "N/A".
                default:
                    speedString = "N/A";
                    break;
            }

            return speedString;
        }

        /* This function parse the arguments passed to this program
         * and returns a StringDictionary. Argument starts with '-' followed
         * by the argument identifier and its parameters follows it.
         */
        public static StringDictionary parseArguments(string[] args)
        {
            StringDictionary argsDictionary = null;
            try
            {
                // StringDictionary stores keys in lower case, so lookups ignore case.
                argsDictionary = new StringDictionary();
                Regex splitter = new Regex(@"^-{1,2}", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                string currentKey = null;

                bool isKey = false;
                StringBuilder combinationArgs = null;

                int argsLeft = args.Length; // arguments after the current one
                foreach (string arg in args)
                {
                    argsLeft--;
                    string[] parts = splitter.Split(arg);
                    // Only a leading '-' or '--' marks the argument as a switch; a '-' inside a
                    // value, as in a path, keeps it a value.
                    if (splitter.IsMatch(arg))
                    {
                        isKey = true;
                    }
                    else
                    {
                        isKey = false;
                    }

                    // combinedArgs contain all the variable parms that come along
                    // -parm1 -parm2 variableParm1 variableParm2 ....
                    if (!isKey)
                    {
                        if (combinationArgs == null)
                        {
                            combinationArgs = new StringBuilder();
                            combinationArgs.Append(parts[0]);
                        }
                        else
                        {
                            combinationArgs.Append(" ").Append(parts[0]);
                        }

                        // The value loop skips ahead unless arg is the last argument, so the final
                        // value falls through to be stored.
                        if (argsLeft > 0)
                        {
                            continue;
                        }


                    }

                    if (parts.Length == 1 && currentKey != null)
                    {
                        // Found a value for the current key -> Add key with value 
                        if (!argsDictionary.ContainsKey(currentKey))
                        {
                            if (combinationArgs != null)
                            {
                                // An empty trim array strips trailing white space.
                                argsDictionary.Add(currentKey, combinationArgs.ToString().TrimEnd(new char[] { }));
                                combinationArgs = null; // must clear after using it
                            }
                            else
                            {
                                argsDictionary.Add(currentKey, "");
                            }

                        }
                        currentKey = null;
                    }
                    else if (parts.Length == 2)
                    {
                        // A new pair of key and value were found
                        // Adding the previous key to the StringDictionary first
                        if (currentKey != null)
                        {
                            // A repeated switch keeps its first value.
                            if (!argsDictionary.ContainsKey(currentKey))
                            {
                                if (combinationArgs != null)
                                {
                                    argsDictionary.Add(currentKey, combinationArgs.ToString().TrimEnd(new char[] { }));
                                    combinationArgs = null; // must clear after using it
                                }
                                else
                                {
                                    argsDictionary.Add(currentKey, "");
                                }
                            }
                        }

                        // Values seen before the first switch stay in the buffer and are joined
                        // ahead of this switch's values.
                        currentKey = parts[1];
                    }

                }
                if ((currentKey != null) && (!argsDictionary.ContainsKey(currentKey)))
                {
                    // Only a trailing switch with no values gets "true"; an earlier one followed
                    // by another switch gets "". Example: "-a -b" gives a="", b="true".
                    argsDictionary.Add(currentKey, "true");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return argsDictionary;
        }

        /* This function converts a interop pointer to a string*/
        public static string PtrToStringUtf8(IntPtr iPtr)
        {
            string temp = "";
            if (iPtr == IntPtr.Zero)
            {
                return temp;
            }

            int len = 0;
            // Needs a zero terminator; the scan reads on until it finds one.
            while (Marshal.ReadByte(iPtr, len) != 0)
            {
                len++;
            }
            // A null pointer and an empty string both give "".
            if (len == 0)
            {
                return temp;
            }
            byte[] array = new byte[len];
            Marshal.Copy(iPtr, array, 0, len);
            // Invalid UTF-8 sequences become replacement characters.
            temp = Encoding.UTF8.GetString(array);
            return temp;
        }
    }
}
