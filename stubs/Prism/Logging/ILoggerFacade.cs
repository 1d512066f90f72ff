// Stand-in for Prism 5 (Microsoft.Practices.Prism.Logging): written from this project's callers.
namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>Kind of a logged message.</summary>
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    /// <summary>Importance of a logged message.</summary>
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    /// <summary>Where the application writes its log messages.</summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}
