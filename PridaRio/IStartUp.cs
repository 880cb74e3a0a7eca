/*
 * Contract for a single asynchronous startup routine that callers await as a Task.
 */
using System.Threading.Tasks;
namespace PridaRio
{
    public interface IStartUp
    {
        Task Startup();
    }
}
