using System.Threading.Tasks;

namespace ZalneNex.Shared.Common
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Observes a fault of the task so it is never rethrown as an unobserved exception.
        /// </summary>
        public static void IgnoreExceptions(this Task task)
        {
            task.ContinueWith(t => { _ = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
