/*
 * Drives the TRIM panel of the dashboard. It renders the panel HTML, reads and toggles the Windows
 * TRIM setting through fsutil, runs a manual retrim through Defrag.exe, and creates or deletes a
 * per-drive scheduled task for automatic TRIM. Work that waits on external processes runs on
 * background threads; those threads update the page through the dashboard's JavaScript bridge and
 * report through one shared light box descriptor. Per-drive state lives in registry values named
 * by a prefix plus the selected drive's serial number. init must be called before any other
 * method.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using TaskScheduler;

namespace ObtaRa
{
    public class CTrim
    {
        private Dashboard m_dashboard;
        private const string m_resource_html = "trim.html";
        /// <summary>
        /// Template for one frequency option; &lt;NUMBER/&gt; receives the value posted back, which
        /// is either a frequency member name or none.
        /// </summary>
        private const string m_frequency_item = "<option value='<NUMBER/>' <SELECTED/>><NAME/></option>";
        private const string m_trim_button = "<a href='javascript:external.NavRunTrimNow();' class='linkButton'><BUTTON_NAME/></a>";
        private const string m_task_link_button = "<a href='javascript:external.NavTaskScheduler();' class='linkButton'><BUTTON_NAME/></a>";
        private const string m_disabled_trim_button = "<a class='disabledButton'><BUTTON_NAME/></a>";
        /// <summary>
        /// Fallback panel used when the trim.html resource is not loaded; it carries only the
        /// title, the Windows TRIM checkbox container and a volumes line.
        /// </summary>
        private const string m_trim_win7_html = "<div class='trimTitle'><TITLE/></div><div class='trimWindowsCheckbox' id='TrimWindowsCheckbox'></div>"
                                        + "<div class='trimWindowsTitle'><TRIM_NAME/></div><div class='trimWindowsVolumes'><TRIM_VOLUMES/></div>";
        /// <summary>
        /// The checked box posts 0 when clicked and the unchecked one posts 1, so a click always
        /// asks enableTrim for the opposite of the state shown.
        /// </summary>
        private const string m_trim_win7_enable = "<input type='checkbox' onClick='javascript:external.NavEnableTrim(0);' checked >";
        private const string m_trim_win7_disable = "<input type='checkbox' onClick='javascript:external.NavEnableTrim(1);' >";
        public const string CMD_TASK_AUTOMATIC_TRIM = "-TRIM";
        public const string TRIM_TASK_APP_NAME_PREFIX = "SelleTor_SSD_TRIM_";
        public const string dailyFormat = "MM/dd/yyyy 24:00";
        public const string YMD_FORMAT = "yyyy-MM-dd";
        /// <summary>
        /// Registry value name prefixes; the selected drive's serial number is appended to each
        /// one.
        /// </summary>
        public const string REG_KEY_SCHEDULE_TRIM_STATUS = "REG_KEY_SCHEDULE_TRIM_STATUS_";
        public const string REG_KEY_SCHEDULE_TRIM_FREQUENCY = "REG_KEY_SCHEDULE_TRIM_FREQUENCY_";
        public const string REG_KEY_SCHEDULE_TRIM_RESULT = "REG_KEY_SCHEDULE_TRIM_RESULT_";
        public const string SCHEDULE_TRIM_ENABLED = "enabled";
        public const string SCHEDULE_TRIM_DISABLED = "disabled";
        public const string TASK_FOLDER_PATH = @"\";

        #region trim status

        /// <summary>
        /// Last-run timestamp prefixes for manual and automatic TRIM, also completed with the drive
        /// serial; this class writes only the manual one and reads both.
        /// </summary>
        private const string m_manual_trim_last_run = "MTLR_";
        public const string m_auto_trim_last_run = "ATLR_";


        #endregion

        /// <summary>
        /// Only the member names matter here: they are stored in the registry, used as option
        /// values and parsed back with Enum.Parse.
        /// </summary>
        private enum frequency
        {
            daily = 2,
            weekly = 3,
            monthly = 4,
        };

        /// <summary>
        /// Holds the chosen frequency as text: a member name, none, or whatever was read from the
        /// registry when the panel was drawn.
        /// </summary>
        string m_frequency;

        /// <summary>
        /// One light box descriptor is shared by the progress, done and error popups, so each popup
        /// sets the fields it needs before showing.
        /// </summary>
        CLightBox.light_box_info m_info;
        bool m_error;
        /// <summary>
        /// The TRIM state last seen or requested; it starts as false until the first fsutil query
        /// answers.
        /// </summary>
        bool m_is_trim_enabled;
        /// <summary>
        /// Set when the verification query or stderr shows that a requested change did not take
        /// effect; it is consumed by showTrimEnableError.
        /// </summary>
        bool m_trim_enable_failed;

        /// <summary>
        /// True while the manual TRIM worker runs; progressTrimNow keeps cycling the bar while it
        /// stays set.
        /// </summary>
        bool m_manual_trim;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
            m_info = new CLightBox.light_box_info();
        }

        private void isTrimEnable(bool isFromUser)
        {
            // The query runs on its own thread, so the calling UI method returns before fsutil
            // finishes.
            System.Threading.Thread getTrimStatusThread = new System.Threading.Thread(() => isTrimEnableThread(isFromUser));

            getTrimStatusThread.Start();
        }

        public void showMain()
        {
            try
            {
                // check the selected device is valid
                if (m_dashboard.m_selected_device < 0 || m_dashboard.m_selected_device >= m_dashboard.m_device_list.Count)
                {
                    m_dashboard.getErrorsInstance().show(-1);
                    return;
                }

                // Starts the asynchronous TRIM state query before drawing; the checkbox is first
                // drawn from the current field and is redrawn if the query reports a different
                // state.
                isTrimEnable(false);
                showTrimPanel();
            }
            catch (Exception)
            {
                m_dashboard.getErrorsInstance().show(-1);
            }
        }

        private void isTrimEnableThread(bool isFromUser)
        {
            // When verifying a user change, waits first so the fsutil set command launched by
            // enableTrim has time to apply.
            if (isFromUser)
                System.Threading.Thread.Sleep(2000);
            Process p = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.FileName = "cmd.exe";
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardError = true;

            p.StartInfo = psi;
            // A user-triggered check uses handlers that compare the answer against the requested
            // state and flag failures; the plain check only keeps the checkbox in step.
            if (isFromUser)
            {
                p.ErrorDataReceived += new DataReceivedEventHandler(cmd_Error);
                p.OutputDataReceived += new DataReceivedEventHandler(cmd_DataReceivedCheck);

            }
            else
            {
                p.OutputDataReceived += new DataReceivedEventHandler(cmd_DataReceived);
            }
            p.Start();

            // Both streams are read asynchronously; stderr is drained even when no error handler
            // is attached.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();

            // Runs the query inside cmd.exe and then exits the shell, which lets WaitForExit
            // return.
            p.StandardInput.WriteLine("fsutil behavior query DisableDeleteNotify");
            p.StandardInput.WriteLine("exit");
            if (isFromUser)
            {
                // Gives the query time to answer before reporting; if stderr output arrives later,
                // cmd_Error can still show the box.
                System.Threading.Thread.Sleep(2000);
                showTrimEnableError();
            }
            p.WaitForExit();
            p.Close();
        }

        // if output equals to DisableDeleteNotify = 1 it is disabled TRIM
        // if output equals to DisableDeleteNotify = 0 it is enabled TRIM
        private void cmd_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // Matches whole lines only, so any other output, including the null line at end of
            // stream, changes nothing. The checkbox is redrawn only when the state actually flips.
            if (string.Compare(e.Data, "DisableDeleteNotify = 1") == 0)
            {
                if (m_is_trim_enabled)
                {
                    m_is_trim_enabled = false;
                    this.updateEnableTrim();
                }
            }
            else if (string.Compare(e.Data, "DisableDeleteNotify = 0") == 0)
            {
                if (m_is_trim_enabled == false)
                {
                    m_is_trim_enabled = true;
                    this.updateEnableTrim();
                }
            }

        }
        private void cmd_DataReceivedCheck(object sender, DataReceivedEventArgs e)
        {
            // enableTrim has already set m_is_trim_enabled to the requested state, so an answer
            // that disagrees means the change failed. The field is corrected and the failure flag
            // is set for showTrimEnableError.
            if (string.Compare(e.Data, "DisableDeleteNotify = 1") == 0)
            {
                if (m_is_trim_enabled == true)
                {
                    m_is_trim_enabled = false;
                    m_trim_enable_failed = true;
                }
            }
            else if (string.Compare(e.Data, "DisableDeleteNotify = 0") == 0)
            {
                if (m_is_trim_enabled == false)
                {
                    m_is_trim_enabled = true;
                    m_trim_enable_failed = true;
                }
            }
        }
        private void cmd_Error(object sender, DataReceivedEventArgs e)
        {
            // Any stderr line counts as a failure and is reported at once; the null end-of-stream
            // line is ignored.
            if (e.Data != null)
            {
                m_trim_enable_failed = true;
                showTrimEnableError();
            }

        }

        /// <summary>
        /// This function doesn't return error there is a possibility of error because fsutil hasn't executed yet
        /// then m_is_trim_enabled has a wrong value
        /// I change UI earlier and after few sec check if it worked or not and inform user
        /// </summary>
        /// <param name="enable"></param>
        public void enableTrim(int enable)
        {
            // Example: enable 1 yields "behavior set DisableDeleteNotify 0", which turns TRIM on;
            // any other value yields "... 1" and turns it off.
            string command = "behavior set DisableDeleteNotify ";
            if (enable == 1)
            {
                command += "0";
                m_is_trim_enabled = true;
            }
            else
            {
                command += "1";
                m_is_trim_enabled = false;
            }
            this.updateEnableTrim();

            m_dashboard.getCodeHelperInstance().LaunchExternalProcess("fsutil", command, true, false);
            // Re-queries after a delay to confirm that the set command took effect.
            isTrimEnable(true);
        }

        private void showTrimEnableError()
        {
            // The flag is cleared before the box is shown, so a later call in the same check shows
            // nothing unless a new failure sets the flag again.
            if (m_trim_enable_failed)
            {
                m_trim_enable_failed = false;
                m_info.title = m_dashboard.getText("text_failed");
                m_info.message = m_dashboard.getText("trim_enable_in_windows") + " " + m_info.title;
                m_info.button1.name = m_dashboard.getText("but_ok");
                m_info.button1.link = "javascript:hideLightBox();";
                m_info.show_button1 = true;
                m_info.show_button2 = false;
                m_info.show_progessbar = false;

                m_dashboard.getLightBoxInstance().show(m_info);
            }
        }

        public void runTrimNow()
        {
            try
            {
                // The worker and the progress animation start together; the animation ends once
                // the worker clears m_manual_trim.
                System.Threading.Thread worker = new System.Threading.Thread(() => manualTrimWorker_DoWork());

                worker.Start();
                System.Threading.Thread progress = new System.Threading.Thread(() => progressTrimNow());

                progress.Start();
            }
            catch (Exception)
            {
                m_dashboard.getErrorsInstance().show(-1);
                return;
            }
        }

        void manualTrimWorker_DoWork()
        {
            string driveParam = "";
            string cmd = "Defrag.exe";
            // Set before any work and cleared on every exit path below, including the catch, so
            // the progress loop can stop.
            m_manual_trim = true;

            try
            {
                NativeMethods.DiskInfo dInfo = new NativeMethods.DiskInfo();

                if (m_dashboard.getCurrentDiskInfo(ref dInfo))
                {
                    for (int i = 0; i < dInfo.VolumeCount; i++)
                    {
                        // Volume names are joined with single spaces and the flags are appended
                        // after one more space; two volumes named A and B give "A B  -O -H".
                        driveParam += dInfo.VolumeInfos[i].driveName + " ";
                    }
                    // -O asks Defrag for the optimization that suits the media type, which is a
                    // retrim on SSDs, and -H runs it at normal priority.
                    driveParam += " -O -H";

                    //64bit os are execute 64bit defrag.exe
                    if (m_dashboard.getSystemInformation().m_bIs64Bit == 1)
                    {
                        // Sysnative lets a 32-bit process on 64-bit Windows reach the real
                        // System32 instead of the redirected 32-bit folder.
                        cmd = System.Environment.ExpandEnvironmentVariables(@"%WINDIR%\Sysnative") + @"\Defrag.exe";
                    }
                    if (m_dashboard.getCodeHelperInstance().LaunchExternalProcess(cmd, driveParam, true, true))
                    {
                        // Cleared before the done box is shown so the progress thread stops
                        // cycling.
                        m_manual_trim = false;
                        m_info.message = m_dashboard.getText("trim_done");
                        m_info.title = m_dashboard.getText("text_done_note");
                        m_info.button1.name = m_dashboard.getText("but_ok");
                        m_info.button1.link = "javascript:hideLightBox();";
                        m_info.show_button1 = true;
                        m_info.show_button2 = false;
                        m_info.show_progessbar = false;

                        m_dashboard.getLightBoxInstance().show(m_info);
                        // Stores the local time in the current culture's default format under the
                        // manual last-run key for this serial; updateManualLastRun then reads it
                        // back and shows it.
                        m_dashboard.getRegHelperInstance().SetValueKey(m_manual_trim_last_run +
                                                                       m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.Serial_Num,
                                                                       DateTime.Now.ToString()); 
                        updateManualLastRun();
                    }
                    else
                    {
                        m_manual_trim = false;
                        // Error codes used here: -3 when Defrag fails, -2 when disk info cannot be
                        // read, and -1 for exceptions.
                        m_dashboard.getErrorsInstance().show(-3);
                    }
                }
                else
                {
                    m_manual_trim = false;
                    m_dashboard.getErrorsInstance().show(-2);
                }

            }
            catch (Exception)
            {
                m_manual_trim = false;
                m_dashboard.getErrorsInstance().show(-1);
            }
        }

        public void progressTrimNow()
        {
            m_info.title = m_dashboard.getText("text_in_progress");
            m_info.message = m_dashboard.getText("trim_running");
            m_info.show_button1 = false;
            m_info.show_button2 = false;
            m_info.show_progessbar = true;

            m_dashboard.getLightBoxInstance().show(m_info);

            // Sweeps from 0 to 100 in 100 ms steps, about ten seconds per sweep. At 100, if the
            // trim is still running, i becomes 1 and the bar restarts there; otherwise 100 is
            // reported and the loop ends.
            for (int i = 0; i <= 100; i++)
            {
                System.Threading.Thread.Sleep(100);

                if (i == 100)
                {
                    if (m_manual_trim)
                        i = 1;
                }

                m_dashboard.getJavascriptInstance().updateProgressBarJS("ProgressSoFar", i, 0);
            }
        }


        /// <summary>
        /// Creates or updates the automatic trim task, or deletes it when runAuto is false
        /// </summary>
        /// <param name="runAuto"></param>
        public void setAutoTrim(bool runAuto)
        {
          
            try
            {
                string model, serialNum;
                if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
                {
                    NativeMethods.IdentifyDataInfoStruct sd = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;

                    model = sd.Model_Name;
                    serialNum = sd.Serial_Num;
                }
                else
                {
                    m_dashboard.getErrorsInstance().show(-1);
                    return;
                }

                // The task name is unique per drive serial, so each drive has at most one schedule
                // in the root folder.
                string taskName = getAutomaticTrimTaskName(serialNum);
                TaskScheduler.ITaskService scheduleManager = new TaskScheduler.TaskScheduler();
                // Missing arguments connect to the local Task Scheduler as the current user.
                scheduleManager.Connect(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);

                if (!runAuto)
                {
                    TaskScheduler.ITaskFolder rootFolder = scheduleManager.GetFolder(TASK_FOLDER_PATH);
                    // After deleting, none is recorded as the frequency and the panel is redrawn
                    // through showMain.
                    rootFolder.DeleteTask(taskName, 0);
                    //task status is written in two functions 
                    m_dashboard.getRegHelperInstance().SetValueKey(REG_KEY_SCHEDULE_TRIM_FREQUENCY + serialNum, "none");
                    showMain();
                    return;
                }

                TaskScheduler.ITaskDefinition task = scheduleManager.NewTask(0);
                task.Settings.Enabled = true;
                task.Settings.Compatibility = _TASK_COMPATIBILITY.TASK_COMPATIBILITY_V2;

                // Defaults to weekly when no frequency is set. Enum.Parse accepts a member name
                // such as daily or its number such as 2; any other text throws, and the catch
                // below shows error -1.
                frequency tempFrequency = frequency.weekly;
                if (!string.IsNullOrEmpty(m_frequency))
                {
                    tempFrequency = (frequency)Enum.Parse(typeof(frequency), m_frequency);
                }

                DateTime currTime = DateTime.Now;

                // Refer to : http://msdn.microsoft.com/en-us/library/windows/desktop/aa446858(v=vs.85).aspx
                switch (tempFrequency)
                {
                    case frequency.daily:
                        {
                            // Create a Daily trigger.
                            IDailyTrigger daily = (IDailyTrigger)task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY);
                            // Runs every day, starting at midnight of the current day.
                            daily.DaysInterval = 1;
                            string ymdDate = currTime.ToString(YMD_FORMAT);
                            // StartBoundary takes date-time text; today's date in yyyy-MM-dd plus
                            // T00:00:00 gives local midnight at the start of today.
                            daily.StartBoundary = ymdDate+"T00:00:00";
                            daily.Enabled = true;
                        }
                        break;
                    case frequency.weekly:
                        {
                            // Create a Weekly trigger.
                            IWeeklyTrigger weekly = (IWeeklyTrigger)task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY);

                            // DaysOfWeek is a bit mask, so 1 selects a single day and the task
                            // fires once a week at midnight.
                            weekly.DaysOfWeek = 1; // Sunday
                            string ymdDate = currTime.ToString(YMD_FORMAT);
                            weekly.StartBoundary = ymdDate + "T00:00:00";
                            weekly.Enabled = true;
                        } break;
                    case frequency.monthly:
                        {
                            // Create a Monthly trigger.
                            IMonthlyTrigger monthly = (IMonthlyTrigger)task.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY);
                            // DaysOfMonth is also a bit mask; 1 selects the first day of each
                            // month.
                            monthly.DaysOfMonth = 1;
                            string ymdDate = currTime.ToString(YMD_FORMAT);
                            monthly.StartBoundary = ymdDate + "T00:00:00";
                            monthly.Enabled = true;
                        } break;
                }

                // Normalizes the text to the member name before it is saved; for example, 2
                // becomes daily.
                m_frequency = tempFrequency.ToString();

                // Create an action that launches the dashboard whenever the trigger fires
                IActionCollection actionCollection = task.Actions;

                // Create the action, specifying that it is an executable action.
                IAction action = actionCollection.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);

                IExecAction execAction = action as IExecAction;

                // The install directory is joined directly to the file name, so it must end with a
                // path separator.
                execAction.Path = m_dashboard.getRegHelperInstance().GetInstallDirectory() + "ObtaRa.exe";

                ITaskFolder taskFolder = scheduleManager.GetFolder(TASK_FOLDER_PATH);

                //task description
                StringBuilder sb = new StringBuilder();
                sb.Append("Automatic TRIM schedule in SelleTor SSD Dashboard.");
                // AppendLine puts a line break after the model, so the description spans two
                // lines.
                sb.Append(" (Model : ").AppendLine(model);
                sb.Append(" , Serial Number : ").Append(serialNum).Append(")");
                
                task.RegistrationInfo.Description = sb.ToString();

                StringBuilder sb2 = new StringBuilder();
                // The arguments become "-TRIM -MODEL <model> -SERIAL <serial>" and are passed to
                // the executable each time the trigger fires.
                sb2.Append(CMD_TASK_AUTOMATIC_TRIM);
                sb2.Append(" -MODEL ").Append(model);
                sb2.Append(" -SERIAL ").Append(serialNum);
                execAction.Arguments = sb2.ToString();

                task.RegistrationInfo.Author = Environment.UserName;

                // Register the task in the folder
                IRegisteredTask registeredTask = taskFolder.RegisterTaskDefinition(taskName, task, (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE, "SYSTEM",
                        null, _TASK_LOGON_TYPE.TASK_LOGON_NONE, null);

                // The frequency and status keys are written only when the registered task reports
                // itself enabled.
                if (registeredTask.Enabled!=true)
                {
                    m_dashboard.getErrorsInstance().show(-1);
                }
                else
                {
                    m_dashboard.getRegHelperInstance().SetValueKey(REG_KEY_SCHEDULE_TRIM_FREQUENCY + serialNum, m_frequency);
                    m_dashboard.getRegHelperInstance().SetValueKey(REG_KEY_SCHEDULE_TRIM_STATUS + serialNum, SCHEDULE_TRIM_ENABLED);
                }
            }
            catch (Exception)
            {
                m_dashboard.getErrorsInstance().show(-1);
            }
        }

        public void frequencyChanged(string frequency)
        {
            // Stores the selected option value first, because setAutoTrim reads m_frequency rather
            // than a parameter; none deletes the task, and anything else creates or replaces it.
            m_frequency = frequency;
            if (frequency == "none")
            {
                setAutoTrim(false);
            }
            else
            {
                setAutoTrim(true);
            }
        }

        public static string getAutomaticTrimTaskName(string serial)
        {
            // A null serial gives an empty name; otherwise the name is the prefix followed by the
            // serial, so serial X1 gives TRIM_TASK_APP_NAME_PREFIX plus X1.
            string name = "";
            if (serial != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(TRIM_TASK_APP_NAME_PREFIX).Append(serial);
                name = sb.ToString();
            }

            return name;
        }

        private void showTrimPanel()
        {
            string result = "";
            string html = m_trim_win7_html;
            string serialNum = "";
            bool isTrimSupport = false;

            // The full panel needs at least one volume, Windows 8 or later and a drive not behind
            // hardware RAID. It indexes the device list directly and relies on the bounds check in
            // showMain.
            if (m_dashboard.getStaticDiskInfo().VolumeCount > 0)
            {
                if (m_dashboard.getSystemInformation().win_version >= EWinVersion.eWIN_8 && !m_dashboard.m_device_list[m_dashboard.m_selected_device].isHWRaid)
                {
                    NativeMethods.IdentifyDataInfoStruct sd = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo;
                    serialNum = sd.Serial_Num;
                    html = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
                    isTrimSupport = true;
                }
            }
            else
            {
                // With no volumes, the fallback template shows the no-volume text.
                html = html.Replace("<TRIM_VOLUMES/>", m_dashboard.getText("text_trim_no_volume"));
            }
            html = html.Replace("<TITLE/>", m_dashboard.getText("trim_title"));
            html = html.Replace("<TRIM_NAME/>", m_dashboard.getText("trim_enable_in_windows"));
            if (isTrimSupport)
            {
                string button = m_trim_button;
                html = html.Replace("<SCHEDULE_TITLE/>", m_dashboard.getText("trim_schedule_title"));
                button = button.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_trim_now"));
                html = html.Replace("<BUTTON/>", button);
                html = html.Replace("<FREQUENCY_TITLE/>", m_dashboard.getText("trim_frequency"));

                // The stored frequency both selects an option below and becomes the value
                // setAutoTrim uses next.
                m_frequency = m_dashboard.getRegHelperInstance().GetValueKey(REG_KEY_SCHEDULE_TRIM_FREQUENCY + serialNum);
                // show frequency
                html = html.Replace("<SELECT_ENABLE_VALUE/>", "");
                string select = m_frequency_item;
                select = select.Replace("<NUMBER/>", "none");
                select = select.Replace("<NAME/>", m_dashboard.getText("notification_no_notifications"));
                // Only an empty stored value marks none as selected; a stored member name marks
                // the matching option among the three below.
                if (string.IsNullOrEmpty(m_frequency))
                {

                    select = select.Replace("<SELECTED/>", "selected");
                }
                else
                {
                    select = select.Replace("<SELECTED/>", "");
                }
                result += select;

                select = m_frequency_item;
                select = select.Replace("<NUMBER/>", frequency.daily.ToString());
                select = select.Replace("<NAME/>", m_dashboard.getText("trim_daily"));
                if (m_frequency == frequency.daily.ToString())
                {
                    select = select.Replace("<SELECTED/>", "selected");
                }
                else
                {
                    select = select.Replace("<SELECTED/>", "");
                }
                result += select;

                select = m_frequency_item;
                select = select.Replace("<NUMBER/>", frequency.weekly.ToString());
                select = select.Replace("<NAME/>", m_dashboard.getText("trim_weekly"));
                if (m_frequency == frequency.weekly.ToString())
                {
                    select = select.Replace("<SELECTED/>", "selected");
                }
                else
                {
                    select = select.Replace("<SELECTED/>", "");
                }
                result += select;

                select = m_frequency_item;
                select = select.Replace("<NUMBER/>", frequency.monthly.ToString());
                select = select.Replace("<NAME/>", m_dashboard.getText("trim_monthly"));
                if (m_frequency == frequency.monthly.ToString())
                {
                    select = select.Replace("<SELECTED/>", "selected");
                }
                else
                {
                    select = select.Replace("<SELECTED/>", "");
                }
                result += select;
                
                html = html.Replace("<SELECT_FREQUENCY/>", result);
                
                html = html.Replace("<TRIM_SCHEDULE_GUIDE/>", m_dashboard.getText("trim_schedule_result_guide"));

                // show schedule result link to the windows task scheduler
                string resultlink = m_task_link_button;
                resultlink = resultlink.Replace("<BUTTON_NAME/>", m_dashboard.getText("but_window_task_scheduler"));
                html = html.Replace("<RESULT_LINK_BUTTON/>", resultlink);
                // The HTML must be in the page before the update methods below fill elements
                // inside it.
                m_dashboard.getJavascriptInstance().PutInnerJS("PerformanceSubPanel", html);
                updateEnableTrim();
                updateManualLastRun();
                updateAutoLastRun();

                // create trim schedule tooltip
                m_dashboard.getTooltipsInstance().createTooltip("scheduleTimeTip", m_dashboard.getText("trim_schedule_trim_title"), m_dashboard.getText("tooltip_automatic_trim_scheudle_time"), 20, -24);
            }
            else
            {
                // The fallback panel gets only the checkbox.
                m_dashboard.getJavascriptInstance().PutInnerJS("PerformanceSubPanel", html);
                updateEnableTrim();
            }
        }
        private void updateEnableTrim()
        {
            string content = "";
            if (m_is_trim_enabled)
            {
                content = m_trim_win7_enable;
            }
            else
            {
                content = m_trim_win7_disable;
            }
            m_dashboard.getJavascriptInstance().PutInnerJS("TrimWindowsCheckbox", content);
        }

        private void updateManualLastRun()
        {
            string content;

            // Shows the manual last-run time stored for the selected drive's serial, or the none
            // text when the index is out of range or nothing is stored.
            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
            {
                string serial = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.Serial_Num;

                string key = m_manual_trim_last_run + serial;

                string saveTime;
                saveTime = m_dashboard.getRegHelperInstance().GetValueKey(key);

                if (saveTime == string.Empty) //never run
                {
                    content = m_dashboard.getText("smart_last_run") + " " + m_dashboard.getText("text_none");
                }
                else // show time
                {
                    content = m_dashboard.getText("smart_last_run") + " " + saveTime;
                }
            }
            else
            {
                content = m_dashboard.getText("smart_last_run") + " " + m_dashboard.getText("text_none");
            }

            m_dashboard.getJavascriptInstance().PutInnerJS("TrimNowLastRun", content);
        }

        private void updateAutoLastRun()
        {
            string content;

            // Works like updateManualLastRun, but reads the automatic last-run key and fills
            // TrimAutoLastRun.
            if (m_dashboard.m_selected_device >= 0 && m_dashboard.m_selected_device < m_dashboard.m_device_list.Count)
            {
                string serial = m_dashboard.m_device_list[m_dashboard.m_selected_device].dl.idInfo.Serial_Num;

                string key = m_auto_trim_last_run + serial;

                string saveTime;
                saveTime = m_dashboard.getRegHelperInstance().GetValueKey(key);

                if (saveTime == string.Empty) //never run
                {
                    content = m_dashboard.getText("smart_last_run") + " " + m_dashboard.getText("text_none");
                }
                else // show time
                {
                    content = m_dashboard.getText("smart_last_run") + " " + saveTime;
                }
            }
            else
            {
                content = m_dashboard.getText("smart_last_run") + " " + m_dashboard.getText("text_none");
            }

            m_dashboard.getJavascriptInstance().PutInnerJS("TrimAutoLastRun", content);
        }

    } // end class

} // end CTrim
