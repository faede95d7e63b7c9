// Stand-in for the Task Scheduler COM library (taskschd.dll) and its service, which this machine lacks.
// The root folder \ is the folder Tasks under the temp folder; each task is one text file there, named by the task,
// with a Name=value line for each value set on it. Nothing is started at logon.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TaskScheduler
{
    public enum _TASK_ENUM_FLAGS { TASK_ENUM_HIDDEN = 1 }
    public enum _TASK_RUNLEVEL { TASK_RUNLEVEL_LUA, TASK_RUNLEVEL_HIGHEST }
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_LOGON = 9 }
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC }
    public enum _TASK_CREATION { TASK_CREATE_OR_UPDATE = 6 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_INTERACTIVE_TOKEN = 3 }

    public class TaskSchedulerClass
    {
        // no server: the tasks are on this machine
        public void Connect(object serverName, object user, object domain, object password)
        {
        }

        public ITaskFolder GetFolder(string path)
        {
            return new ITaskFolder();
        }

        public ITaskDefinition NewTask(int flags)
        {
            return new ITaskDefinition();
        }
    }

    public class ITaskFolder
    {
        static string Dir
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Tasks")).FullName; }
        }

        // hidden tasks are listed like the others
        public IRegisteredTaskCollection GetTasks(int flags)
        {
            return new IRegisteredTaskCollection { Files = Directory.GetFiles(Dir) };
        }

        public void DeleteTask(string name, int flags)
        {
            File.Delete(Path.Combine(Dir, name));
        }

        public void RegisterTaskDefinition(string path, ITaskDefinition definition, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl)
        {
            File.WriteAllText(Path.Combine(Dir, path), definition + "LogonType=" + logonType + "\n");
        }
    }

    public class IRegisteredTaskCollection
    {
        public string[] Files;

        public int Count
        {
            get { return Files.Length; }
        }

        // starts at 1, as the COM collection does
        public IRegisteredTask this[int index]
        {
            get { return new IRegisteredTask { Name = Path.GetFileName(Files[index - 1]) }; }
        }
    }

    public class IRegisteredTask
    {
        public string Name { get; set; }
    }

    public class ITaskDefinition
    {
        public IRegistrationInfo RegistrationInfo { get; } = new IRegistrationInfo();
        public IPrincipal Principal { get; } = new IPrincipal();
        public ITaskSettings Settings { get; } = new ITaskSettings();
        public ITriggerCollection Triggers { get; } = new ITriggerCollection();
        public IActionCollection Actions { get; } = new IActionCollection();

        // one Name=value line for each value set on the task
        public override string ToString()
        {
            return string.Concat(new object[] { RegistrationInfo, Principal, Settings }.Concat(Triggers).Concat(Actions)
                .SelectMany(part => part.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(part) + "\n")));
        }
    }

    public class IRegistrationInfo
    {
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public class IPrincipal
    {
        public _TASK_RUNLEVEL RunLevel { get; set; }
        public string GroupId { get; set; }
    }

    public class ITaskSettings
    {
        public string ExecutionTimeLimit { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; }
        public bool StopIfGoingOnBatteries { get; set; }
    }

    public class ITriggerCollection : List<ILogonTrigger>
    {
        public ILogonTrigger Create(_TASK_TRIGGER_TYPE2 type)
        {
            Add(new ILogonTrigger { Type = type });
            return this[Count - 1];
        }
    }

    public class ILogonTrigger
    {
        public _TASK_TRIGGER_TYPE2 Type { get; set; }
        public string Delay { get; set; }
    }

    public class IActionCollection : List<IExecAction>
    {
        public IExecAction Create(_TASK_ACTION_TYPE type)
        {
            Add(new IExecAction { Type = type });
            return this[Count - 1];
        }
    }

    public class IExecAction
    {
        public _TASK_ACTION_TYPE Type { get; set; }
        public string Path { get; set; }
    }
}
