/*
 * Declares the analytics hooks for recording page views and reported exceptions.
 */
namespace PridaRio
{
    public interface IAnalytics
    {
        void SetPageView(string name);
        void SetException(string message, bool isFatal);
    }
}
