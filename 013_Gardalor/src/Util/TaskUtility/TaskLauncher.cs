using System.Threading.Tasks;

namespace Gardalor.Util.TaskUtility
{
    /// <summary>Runs a task to its end and logs its failure.</summary>
    public static class TaskLauncher
    {
        public static void LaunchTask(Task task, string name)
        {
            task.ContinueWith(t => Logger.LogException(t.Exception, name), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
