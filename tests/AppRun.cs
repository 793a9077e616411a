using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The programs started by the tests share two cores; one at a time keeps their timing steady.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObtaRa.Tests
{
    /// <summary>
    /// One start of stubs/start.sh in its own run folder: reads the screen (the renderer
    /// stand-in's standard output) and types clicks on its standard input.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        public static readonly string Repo = findRepo();
        public readonly string Folder;
        private readonly List<string> m_lines = new List<string>();
        private Process m_process;
        private int m_read;

        public AppRun(string folder = null)
        {
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "obtara-" + Guid.NewGuid().ToString("N"));
        }

        private static string findRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public AppRun Start(params string[] args)
        {
            m_read = 0;
            m_lines.Clear();
            ProcessStartInfo psi = new ProcessStartInfo("sh", "\"" + Path.Combine(Repo, "stubs", "start.sh") + "\" " + string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["OBTARA_RUN"] = Folder;
            m_process = Process.Start(psi);
            m_process.OutputDataReceived += (s, e) =>
            {
                lock (m_lines)
                {
                    if (e.Data != null)
                        m_lines.Add(e.Data);
                    Monitor.PulseAll(m_lines);
                }
            };
            m_process.BeginOutputReadLine();
            return this;
        }

        /// <summary>
        /// Waits for the program to end by itself, as a -TRIM run does.
        /// </summary>
        public bool WaitForExit(int seconds)
        {
            return m_process.WaitForExit(seconds * 1000);
        }

        public void Click(string line)
        {
            m_process.StandardInput.WriteLine(line);
            m_process.StandardInput.Flush();
        }

        /// <summary>
        /// Closes the box on screen as its OK button does (the page's hideLightBox ends with
        /// NavLightBoxHidden) once the box is fully shown, then clicks the rest of the line.
        /// </summary>
        public void CloseBox(string then = "")
        {
            WaitFor("showLightBox()");
            Click("external.NavLightBoxHidden();" + then);
        }

        /// <summary>
        /// The next screen line, after those already waited for, that contains every text.
        /// </summary>
        public string WaitFor(int seconds, params string[] texts)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            lock (m_lines)
            {
                while (true)
                {
                    for (; m_read < m_lines.Count; m_read++)
                    {
                        if (texts.All(t => m_lines[m_read].Contains(t)))
                            return m_lines[m_read++];
                    }
                    if (DateTime.Now > end)
                        throw new TimeoutException("no line with " + string.Join(" + ", texts) + "; last lines:\n" + string.Join("\n", m_lines.Skip(Math.Max(0, m_lines.Count - 15))));
                    Monitor.Wait(m_lines, 200);
                }
            }
        }

        public string WaitFor(params string[] texts)
        {
            return WaitFor(30, texts);
        }

        /// <summary>
        /// True when a line after those waited for contains the text, within the time.
        /// </summary>
        public bool Shows(string text, int seconds = 3)
        {
            try
            {
                WaitFor(seconds, text);
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        public string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        /// <summary>
        /// Sets one key of a simulated drive's file (drives/ssd0.txt is the first drive).
        /// </summary>
        public void SetDrive(int drive, string key, string value)
        {
            string file = PathOf("drives/ssd" + drive + ".txt");
            List<string> lines = File.ReadAllLines(file).Where(l => !l.StartsWith(key + "=")).ToList();
            lines.Add(key + "=" + value);
            File.WriteAllLines(file, lines);
        }

        public void Stop()
        {
            if (m_process != null && !m_process.HasExited)
                m_process.Kill();
            m_process = null;
        }

        public void Dispose()
        {
            Stop();
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }
}
