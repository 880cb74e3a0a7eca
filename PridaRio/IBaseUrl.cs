/*
 * Contract for a service whose single method returns a base URL string.
 */
namespace PridaRio
{
    public interface IBaseUrl
    {
        string Get();
    }
}
