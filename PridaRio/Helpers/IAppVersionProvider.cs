namespace PridaRio.Helpers
{
    /// <summary>
    /// This is declared in PridaRio.Helpers, not a Services namespace.
    /// </summary>
    public interface IAppVersionProvider
    {
        string AppVersion { get; }
    }
}
