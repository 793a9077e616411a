// Stands in for the page renderer: Internet Explorer inside System.Windows.Forms.WebBrowser.
// It draws nothing. Mono's WebBrowser takes it as its engine when MONO_BROWSER_ENGINE=webkit and
// mono-webkit.dll lies beside the exe. A script that the program runs through
// Document.InvokeScript is printed as one line on standard output (that is the screen); a line
// typed on standard input is a click on a link: each external.Name(args) in it is called on the
// form's ObjectForScripting, anything else is a page function and is printed as not run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    /// <summary>
    /// The engine, its navigation and its document in one object. Mono creates it through
    /// Mono.WebBrowser.Manager (Assembly.LoadWithPartialName("mono-webkit") and
    /// CreateInstance("Mono.WebKit.WebBrowser"), so it needs a public parameterless constructor)
    /// and calls Load with the handle of the WebBrowser control. Loading a page, InvokeScript and
    /// the clicks read from standard input do the work; the other members are the smallest bodies
    /// the interfaces ask for.
    /// </summary>
    public class WebBrowser : IWebBrowser, INavigation, IDocument
    {
        // One statement of a clicked line: quoted strings may hold ';'.
        private static readonly Regex m_statement = new Regex(@"(?:'[^']*'|""[^""]*""|[^;'""])+");
        private static readonly Regex m_call = new Regex(@"^(?:window\.)?external\.(\w+)\s*\((.*)\)$");
        private static readonly Regex m_arg = new Regex(@"\G\s*(?:'([^']*)'|""([^""]*)""|([-+]?\d+(?:\.\d+)?))\s*(?:,|$)");
        // The engine that gets the clicks: the last one loaded. The reader starts once per process.
        private static WebBrowser m_clicked = null;
        private static bool m_reading = false;

        private IntPtr m_handle;
        // What was navigated to, for Reload; null after Render.
        private string m_location = null;
        private string m_url = "about:blank";

#pragma warning disable 67
        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown,
            MouseEnter, MouseLeave, MouseMove, MouseUp, Click, DoubleClick, MouseOver, OnFocus, OnBlur;
        public event EventHandler Focus, LoadStopped;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
#pragma warning restore 67

        /// <summary>
        /// Called from the constructor of Mono's WebBrowserBase, whose handle this is; returning
        /// false would leave the control without events.
        /// </summary>
        public bool Load(IntPtr handle, int width, int height)
        {
            m_handle = handle;
            m_clicked = this;
            if (!m_reading)
            {
                m_reading = true;
                Thread reader = new Thread(readClicks);
                reader.IsBackground = true;
                reader.Start();
            }
            return true;
        }

        /// <summary>
        /// Reads the page at a file path or file: URL (only to tell a missing one: nothing is
        /// drawn). LoadFinished (DocumentCompleted) comes from the message loop, after Navigate
        /// has returned, as with IE.
        /// </summary>
        public void Go(string url)
        {
            m_location = url;
            m_url = "about:blank";
            if (url != "about:blank")
            {
                try
                {
                    string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    File.ReadAllText(path);
                    m_url = new Uri(Path.GetFullPath(path)).AbsoluteUri;
                }
                catch (System.Exception ex)
                {
                    print("not loaded: " + url + " (" + ex.Message + ")");
                }
            }
            finish();
        }

        public void Render(string html, string uri, string contentType)
        {
            m_location = null;
            m_url = uri ?? "about:blank";
            finish();
        }

        public void Render(string html)
        {
            Render(html, "about:blank", "text/html");
        }

        public void Render(byte[] data)
        {
            Render(Encoding.UTF8.GetString(data));
        }

        public void Reload()
        {
            if (m_location != null)
            {
                Go(m_location);
            }
            else
            {
                finish();
            }
        }

        /// <summary>
        /// Mono's HtmlDocument sends eval ('name(args)'); with string arguments in double quotes
        /// and the others as ToString gives them. The call is printed as one line: line breaks in
        /// the arguments are written as \r and \n.
        /// </summary>
        public string InvokeScript(string script)
        {
            string call = script;
            if (call.StartsWith("eval ('") && call.EndsWith("');"))
            {
                call = call.Substring(7, call.Length - 10);
            }
            print(call);
            return null;
        }

        private void finish()
        {
            Control.FromHandle(m_handle).BeginInvoke(new MethodInvoker(raiseLoadFinished));
        }

        private void raiseLoadFinished()
        {
            if (LoadFinished != null)
            {
                LoadFinished(this, new LoadFinishedEventArgs(m_url));
            }
        }

        private static void print(string line)
        {
            Console.Out.WriteLine(line.Replace("\r", "\\r").Replace("\n", "\\n"));
            Console.Out.Flush();
        }

        private static void readClicks()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                try
                {
                    m_clicked.click(line);
                }
                catch (System.Exception ex)
                {
                    // e.g. the control is gone; an exception here would end the process.
                    print("click failed: " + ex.GetType().FullName + ": " + ex.Message);
                }
            }
        }

        private void click(string line)
        {
            foreach (Match part in m_statement.Matches(line))
            {
                string statement = part.Value.Trim();
                if (statement.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
                {
                    statement = statement.Substring(11).Trim();
                }
                if (statement.Length == 0)
                {
                    continue;
                }
                Match call = m_call.Match(statement);
                object[] args = call.Success ? parseArgs(call.Groups[2].Value) : null;
                if (args == null)
                {
                    print("not run: " + statement);
                    continue;
                }
                string name = call.Groups[1].Value;
                Control.FromHandle(m_handle).BeginInvoke(new MethodInvoker(() => callExternal(name, args)));
            }
        }

        /// <summary>
        /// Numbers (int when whole, else double) and single- or double-quoted strings; null when
        /// the text holds anything else.
        /// </summary>
        private static object[] parseArgs(string text)
        {
            List<object> args = new List<object>();
            int pos = 0;
            while (text.Substring(pos).Trim().Length > 0)
            {
                Match arg = m_arg.Match(text, pos);
                if (!arg.Success)
                {
                    return null;
                }
                pos += arg.Length;
                if (arg.Groups[3].Success)
                {
                    int number;
                    if (int.TryParse(arg.Groups[3].Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
                    {
                        args.Add(number);
                    }
                    else
                    {
                        args.Add(double.Parse(arg.Groups[3].Value, CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    args.Add(arg.Groups[1].Success ? arg.Groups[1].Value : arg.Groups[2].Value);
                }
            }
            return args.ToArray();
        }

        /// <summary>
        /// Runs on the UI thread. Finds the method by name without regard to case, as IE does, and
        /// converts the arguments to its parameter types.
        /// </summary>
        private void callExternal(string name, object[] args)
        {
            Control control = Control.FromHandle(m_handle);
            while (control != null && !(control is System.Windows.Forms.WebBrowser))
            {
                control = control.Parent;
            }
            object target = control == null ? null : ((System.Windows.Forms.WebBrowser)control).ObjectForScripting;
            MethodInfo method = null;
            if (target != null)
            {
                foreach (MethodInfo candidate in target.GetType().GetMethods())
                {
                    if (string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase)
                        && candidate.GetParameters().Length == args.Length)
                    {
                        method = candidate;
                        break;
                    }
                }
            }
            if (method == null)
            {
                print("no handler: " + name);
                return;
            }
            try
            {
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = Convert.ChangeType(args[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
                }
                method.Invoke(target, args);
            }
            catch (System.Exception ex)
            {
                System.Exception error = ex is TargetInvocationException ? ex.InnerException : ex;
                print("error in " + name + ": " + error.GetType().FullName + ": " + error.Message);
            }
        }

        // IWebBrowser
        public bool Initialized { get { return true; } }
        public IWindow Window { get { return null; } }
        public IDocument Document { get { return this; } }
        public bool Offline { get; set; }
        public INavigation Navigation { get { return this; } }
        public void Shutdown() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void ExecuteScript(string script) { }

        // INavigation
        public bool CanGoBack { get { return false; } }
        public bool CanGoForward { get { return false; } }
        public int HistoryCount { get { return 0; } }
        public bool Back() { return false; }
        public bool Forward() { return false; }
        public void Home() { }
        /// <summary>
        /// Mono's WebBrowser.Refresh, which Mono's Control.OnEnabledChanged calls when a modal
        /// dialog disables and enables the form again, drops the document and asks for this; IE
        /// keeps its page then, so the page stays and the document is given back at once.
        /// </summary>
        public void Reload(ReloadOption option)
        {
            Control control = Control.FromHandle(m_handle);
            while (control != null && !(control is WebBrowserBase))
            {
                control = control.Parent;
            }
            if (control != null)
            {
                typeof(WebBrowserBase).GetField("documentReady", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(control, true);
            }
        }
        public void Stop() { }
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Go(string url, LoadFlags flags) { Go(url); }

        // IDocument
        public string Url { get { return m_url; } }
        public IElement Active { get { return null; } }
        public IElementCollection Anchors { get { return null; } }
        public IElementCollection Applets { get { return null; } }
        public IElement Body { get { return null; } }
        public IElement DocumentElement { get { return null; } }
        public IDocumentType DocType { get { return null; } }
        public string Domain { get { return ""; } }
        public IElementCollection Forms { get { return null; } }
        public IElementCollection Images { get { return null; } }
        public IDOMImplementation Implementation { get { return null; } }
        public IElementCollection Links { get { return null; } }
        public IStylesheetList Stylesheets { get { return null; } }
        public string ActiveLinkColor { get; set; }
        public string Background { get; set; }
        public string BackColor { get; set; }
        public string Charset { get; set; }
        public string Cookie { get; set; }
        public string ForeColor { get; set; }
        public string LinkColor { get; set; }
        public string Title { get; set; }
        public string VisitedLinkColor { get; set; }
        public IAttribute CreateAttribute(string name) { return null; }
        public IElement CreateElement(string tagName) { return null; }
        public IElement GetElementById(string id) { return null; }
        public IElement GetElement(int x, int y) { return null; }
        public IElementCollection GetElementsByTagName(string name) { return null; }
        public void Write(string text) { }

        // INode
        public IAttributeCollection Attributes { get { return null; } }
        public INodeList ChildNodes { get { return null; } }
        public INode FirstChild { get { return null; } }
        public INode LastChild { get { return null; } }
        public string LocalName { get { return "#document"; } }
        public INode Next { get { return null; } }
        public IDocument Owner { get { return null; } }
        public INode Parent { get { return null; } }
        public INode Previous { get { return null; } }
        public NodeType Type { get { return NodeType.Document; } }
        public string Value { get; set; }
        public IntPtr AccessibleObject { get { return IntPtr.Zero; } }
        public INode InsertBefore(INode child, INode refChild) { return null; }
        public INode ReplaceChild(INode child, INode oldChild) { return null; }
        public INode RemoveChild(INode child) { return null; }
        public INode AppendChild(INode child) { return null; }
        public void FireEvent(string eventName) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
    }
}
