// Stands in for the Windows Task Scheduler COM interop (the TaskScheduler interop assembly of
// taskschd.dll), with only the interfaces, members and enum values that src/CTrim.cs uses. The
// enum values are the ones Windows gives them.
// Registering a task writes it as a text file tasks/<name>.txt in the current directory (the run
// folder), one "key: value" line each: name, enabled, trigger (daily/weekly/monthly), its value
// (days interval / days of week / days of month), start boundary, command line (path and
// arguments), description (line breaks written as \n), author. DeleteTask removes that file and
// throws FileNotFoundException when there is none, as the real one fails with 0x80070002.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TaskScheduler
{
    /// <summary>
    /// A TaskScheduler has to be connected before GetFolder or NewTask work. The definition that
    /// NewTask returns keeps its triggers and actions in its own lists, and the root folder's
    /// RegisterTaskDefinition reads those lists back to write the task file. It returns a task
    /// whose Enabled is the setting at that moment.
    /// </summary>
    public enum _TASK_COMPATIBILITY { TASK_COMPATIBILITY_V2 = 2 }
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_DAILY = 2, TASK_TRIGGER_WEEKLY = 3, TASK_TRIGGER_MONTHLY = 4 }
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }
    public enum _TASK_CREATION { TASK_CREATE_OR_UPDATE = 6 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_NONE = 0 }

    public interface ITaskService
    {
        void Connect(object serverName, object user, object domain, object password);
        ITaskFolder GetFolder(string path);
        ITaskDefinition NewTask(uint flags);
    }

    public interface ITaskFolder
    {
        IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition pDefinition, int flags, object userId,
                                               object password, _TASK_LOGON_TYPE logonType, object sddl);
        void DeleteTask(string name, int flags);
    }

    public interface ITaskDefinition
    {
        IRegistrationInfo RegistrationInfo { get; }
        ITriggerCollection Triggers { get; }
        ITaskSettings Settings { get; }
        IActionCollection Actions { get; }
    }

    public interface IRegistrationInfo
    {
        string Description { get; set; }
        string Author { get; set; }
    }

    public interface ITaskSettings
    {
        bool Enabled { get; set; }
        _TASK_COMPATIBILITY Compatibility { get; set; }
    }

    public interface ITriggerCollection
    {
        ITrigger Create(_TASK_TRIGGER_TYPE2 type);
    }

    public interface ITrigger
    {
        string StartBoundary { get; set; }
        bool Enabled { get; set; }
    }

    public interface IDailyTrigger : ITrigger { short DaysInterval { get; set; } }
    public interface IWeeklyTrigger : ITrigger { short DaysOfWeek { get; set; } }
    public interface IMonthlyTrigger : ITrigger { int DaysOfMonth { get; set; } }

    public interface IActionCollection
    {
        IAction Create(_TASK_ACTION_TYPE type);
    }

    public interface IAction { }

    public interface IExecAction : IAction
    {
        string Path { get; set; }
        string Arguments { get; set; }
    }

    public interface IRegisteredTask
    {
        bool Enabled { get; }
    }

    /// <summary>The Task Scheduler service of the local machine.</summary>
    public class TaskScheduler : ITaskService
    {
        bool m_connected;

        public void Connect(object serverName, object user, object domain, object password)
        {
            // All four arguments are ignored and nothing is checked, so this always succeeds; the
            // real service uses serverName and the credentials to reach another computer and fails
            // when it cannot.
            m_connected = true;
        }

        public ITaskFolder GetFolder(string path)
        {
            CheckConnected();
            // Only the root folder exists here.
            if (path != "\\")
                throw new FileNotFoundException("The task folder does not exist.", path);
            return new TaskFolder();
        }

        public ITaskDefinition NewTask(uint flags)
        {
            CheckConnected();
            return new TaskDefinition();
        }

        void CheckConnected()
        {
            if (!m_connected)
                throw new InvalidOperationException("The Task Scheduler service is not connected.");
        }
    }

    sealed class TaskFolder : ITaskFolder
    {
        static string FileOf(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A task name is required.");
            return System.IO.Path.Combine("tasks", name + ".txt");
        }

        /// <summary>
        /// Flags, userId, password, logonType and sddl are not used, so an existing file is always
        /// overwritten; the real folder with TASK_CREATE fails on an existing task and applies the
        /// given logon and security settings. A null path throws ArgumentException here, while the
        /// real service names such a task with a GUID.
        /// </summary>
        public IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition pDefinition, int flags, object userId,
                                                      object password, _TASK_LOGON_TYPE logonType, object sddl)
        {
            TaskDefinition task = (TaskDefinition)pDefinition;
            StringBuilder sb = new StringBuilder();
            sb.Append("name: ").Append(path).Append('\n');
            sb.Append("enabled: ").Append(task.Settings.Enabled ? "true" : "false").Append('\n');
            foreach (Trigger trigger in task.TriggerList)
            {
                sb.Append("trigger: ").Append(trigger.Kind).Append(trigger.Enabled ? "" : " (disabled)").Append('\n');
                sb.Append(trigger.ValueName).Append(": ").Append(trigger.Value).Append('\n');
                sb.Append("start boundary: ").Append(trigger.StartBoundary).Append('\n');
            }
            foreach (ExecAction action in task.ActionList)
            {
                string program = action.Path ?? "";
                if (program.IndexOf(' ') >= 0)
                    program = "\"" + program + "\"";
                sb.Append("command line: ").Append(program);
                if (!string.IsNullOrEmpty(action.Arguments))
                    sb.Append(' ').Append(action.Arguments);
                sb.Append('\n');
            }
            sb.Append("description: ").Append(OneLine(task.RegistrationInfo.Description)).Append('\n');
            sb.Append("author: ").Append(OneLine(task.RegistrationInfo.Author)).Append('\n');

            string file = FileOf(path);
            Directory.CreateDirectory("tasks");
            File.WriteAllText(file, sb.ToString(), new UTF8Encoding(false));
            return new RegisteredTask(task.Settings.Enabled);
        }

        public void DeleteTask(string name, int flags)
        {
            string file = FileOf(name);
            if (!File.Exists(file))
                throw new FileNotFoundException("The system cannot find the file specified.", name);
            File.Delete(file);
        }

        static string OneLine(string text)
        {
            return (text ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }
    }

    sealed class TaskDefinition : ITaskDefinition, ITriggerCollection, IActionCollection
    {
        readonly RegistrationInfo m_info = new RegistrationInfo();
        readonly TaskSettings m_settings = new TaskSettings();
        public readonly List<Trigger> TriggerList = new List<Trigger>();
        public readonly List<ExecAction> ActionList = new List<ExecAction>();

        public IRegistrationInfo RegistrationInfo { get { return m_info; } }
        public ITriggerCollection Triggers { get { return this; } }
        public ITaskSettings Settings { get { return m_settings; } }
        public IActionCollection Actions { get { return this; } }

        public ITrigger Create(_TASK_TRIGGER_TYPE2 type)
        {
            Trigger trigger;
            switch (type)
            {
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY: trigger = new DailyTrigger(); break;
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY: trigger = new WeeklyTrigger(); break;
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY: trigger = new MonthlyTrigger(); break;
                default: throw new ArgumentException("Unknown trigger type.", "type");
            }
            TriggerList.Add(trigger);
            return trigger;
        }

        public IAction Create(_TASK_ACTION_TYPE type)
        {
            if (type != _TASK_ACTION_TYPE.TASK_ACTION_EXEC)
                throw new ArgumentException("Unknown action type.", "type");
            ExecAction action = new ExecAction();
            ActionList.Add(action);
            return action;
        }
    }

    sealed class RegistrationInfo : IRegistrationInfo
    {
        public string Description { get; set; }
        public string Author { get; set; }
    }

    sealed class TaskSettings : ITaskSettings
    {
        public bool Enabled { get; set; } = true;
        public _TASK_COMPATIBILITY Compatibility { get; set; } = _TASK_COMPATIBILITY.TASK_COMPATIBILITY_V2;
    }

    abstract class Trigger : ITrigger
    {
        public string StartBoundary { get; set; }
        public bool Enabled { get; set; } = true;
        public abstract string Kind { get; }
        public abstract string ValueName { get; }
        public abstract int Value { get; }
    }

    sealed class DailyTrigger : Trigger, IDailyTrigger
    {
        public short DaysInterval { get; set; } = 1;
        public override string Kind { get { return "daily"; } }
        public override string ValueName { get { return "days interval"; } }
        public override int Value { get { return DaysInterval; } }
    }

    sealed class WeeklyTrigger : Trigger, IWeeklyTrigger
    {
        public short DaysOfWeek { get; set; }
        public override string Kind { get { return "weekly"; } }
        public override string ValueName { get { return "days of week"; } }
        public override int Value { get { return DaysOfWeek; } }
    }

    sealed class MonthlyTrigger : Trigger, IMonthlyTrigger
    {
        public int DaysOfMonth { get; set; }
        public override string Kind { get { return "monthly"; } }
        public override string ValueName { get { return "days of month"; } }
        public override int Value { get { return DaysOfMonth; } }
    }

    sealed class ExecAction : IExecAction
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
    }

    sealed class RegisteredTask : IRegisteredTask
    {
        public RegisteredTask(bool enabled) { Enabled = enabled; }
        public bool Enabled { get; private set; }
    }
}
