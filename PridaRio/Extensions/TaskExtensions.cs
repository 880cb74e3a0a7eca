/*
 * Extension that attaches an empty continuation, run only if the task faults, and returns without
 * awaiting.
 */
using System.Threading.Tasks;

namespace PridaRio.Extensions
{
    public static class TaskExtensions
    {
        public static void RunForget(this Task t)
        {
            t.ContinueWith(tResult => { },
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
