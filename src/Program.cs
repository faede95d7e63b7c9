using System;
using System.IO;
using System.Diagnostics;
using TaskScheduler;

namespace HKScheduler
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any argument at all means install; its value is never read.
            if (args.Length == 0)
            {
                Console.WriteLine("delete task scheduler");
                DeleteTask("HkeyTrayLaunch");
            }
            else
            {
                string delay = "0";
                // Hkeytray.exe is expected beside this executable, whatever the current directory
                // is.
                string path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                path += "\\Hkeytray.exe";
                Console.WriteLine("Create task scheduler");
                Console.WriteLine("delay=" + delay);
                Console.WriteLine(path);
                // CreateTaskScheduler swallows exceptions, so exit code 1 is the only sign of
                // failure.
                Environment.ExitCode = CreateTaskScheduler("HkeyTrayLaunch", path, delay) ? 0 : 1;
            }
        }

        /// <summary>
        /// 判断计划任务是否存在
        /// </summary>
        public static bool IsExists(string taskName)
        {
            bool isExist = false;
            IRegisteredTaskCollection ts = GetAllTasks();
            // The collection returned by the Task Scheduler COM API is 1-based, so the loop runs
            // from 1 through Count inclusive.
            for (int i = 1; i <= ts.Count; i++)
            {
                IRegisteredTask t = ts[i];
                // Equals here is case-sensitive, so a task whose name differs only in case is not
                // found.
                if (t.Name.Equals(taskName))
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        /// <summary>
        /// 得到所有的计划任务
        /// </summary>
        public static IRegisteredTaskCollection GetAllTasks()
        {
            TaskSchedulerClass ts = new TaskSchedulerClass();
            ts.Connect(null, null, null, null);
            ITaskFolder folder = ts.GetFolder(@"\");
            // TASK_ENUM_HIDDEN makes hidden tasks visible too, but only the root folder is
            // searched.
            return folder.GetTasks((int)_TASK_ENUM_FLAGS.TASK_ENUM_HIDDEN);
        }

        private static void DeleteTask(string taskName)
        {
            // If the task is absent this does nothing.
            if (IsExists(taskName))
            {
                TaskSchedulerClass ts = new TaskSchedulerClass();
                ts.Connect(null, null, null, null);
                ITaskFolder folder = ts.GetFolder(@"\");

                // remove existing task
                folder.DeleteTask(taskName, 0);
            }
        }

        /// <summary>
        /// 创建计划任务
        /// </summary>
        /// <param name="taskName">计划任务名称</param>
        /// <param name="path">计划任务路径</param>
        /// <param name="delay">计划任务运行前延迟(单位:s)</param>
        /// <returns>是否创建成功</returns>
        public static bool CreateTaskScheduler(string taskName, string path, string delay)
        {

            try
            {
                DeleteTask(taskName);

                //initialize variables
                TaskSchedulerClass ts = new TaskSchedulerClass();
                ts.Connect(null, null, null, null);
                ITaskFolder folder = ts.GetFolder(@"\");
                //Start a new Task
                ITaskDefinition td = ts.NewTask(0);

                //Fill in the Registration Info
                td.RegistrationInfo.Author = "Hotkey Launch";
                td.RegistrationInfo.Description = "...";

                // Run with highest privileges
                td.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;

                // Built-in Users group
                td.Principal.GroupId = "S-1-5-32-545";

                //Turn off the task execution time limit
                td.Settings.ExecutionTimeLimit = "PT0S";

                // Allow Task to run on battery power
                td.Settings.DisallowStartIfOnBatteries = false;
                td.Settings.StopIfGoingOnBatteries = false;

                // Create logon trigger
                ILogonTrigger lt = (ILogonTrigger)td.Triggers.Create(_TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON);
                // Builds an ISO 8601 duration from a count of seconds, e.g. delay "0" gives "PT0S"
                // and "30" gives "PT30S", so delay must be digits only.
                lt.Delay = "PT" + delay + "S"; // Add delay to logon

                // Create action, set to the program path
                IExecAction ia = (IExecAction)td.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                ia.Path = path;

                folder.RegisterTaskDefinition
                    (
                        taskName,
                        td,
                        (int)_TASK_CREATION.TASK_CREATE_OR_UPDATE,
                        null,
                        null,
                        _TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN,
                        null);

                return true;
            }
            catch (Exception)
            {
                // The exception's details are discarded; callers see only false.
                return false;
            }
        }
    }
}
