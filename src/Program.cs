/*
 * Starts the application in one of two modes. A TRIM argument runs an AutomaticTrimWorker for the
 * given MODEL and SERIAL values under a formless message loop. Without it, a named mutex limits
 * the process to one Dashboard instance.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Specialized;

namespace ObtaRa
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(String[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

            bool regular_operations = true;
            if (args.Length > 0)
            {
                StringDictionary parsed_args = CommonUtils.parseArguments(args);
                if (parsed_args.ContainsKey("TRIM"))
                {
                    String serialNumber = null;
                    String modelName = null;
                    // StringDictionary stores keys in lower case, so the comparisons ignore case.
                    // A value stays null if its key was not passed.
                    foreach (System.Collections.DictionaryEntry de in parsed_args)
                    {
                        String s = (String)de.Key;
                        if (s.Equals("MODEL", StringComparison.InvariantCultureIgnoreCase))
                        {
                            modelName = (String)de.Value;
                        }
                        if (s.Equals("SERIAL", StringComparison.InvariantCultureIgnoreCase))
                        {
                            serialNumber = (String)de.Value;
                        }
                    }

                    regular_operations = false;
                    // The worker is not stored, and the formless loop below keeps the process
                    // running.
                    new AutomaticTrimWorker(modelName, serialNumber);
                }
			}
            if (regular_operations)
            {
                bool createdNew = false;
                Mutex mutex = new Mutex(true, "ObtaRaMutex", out createdNew);
                // Another process already owns the mutex, so this one defers to it and exits.
                if (!createdNew)
                {
                    Dashboard.ShowToFront(Application.ProductName);
                    return;
                }
                Application.Run(new Dashboard(args));
                // Keeps the mutex referenced until the dashboard closes, so it is not collected
                // and released early.
                GC.KeepAlive(mutex);
            }
            else
            {
                Application.Run();
            }
		}
	}
}
