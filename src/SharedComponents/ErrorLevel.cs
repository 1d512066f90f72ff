using System;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// Severity of a message. One bit per level, so levels can be combined as a filter; the
    /// values increase with severity, so sorting by level puts the most severe first.
    /// </summary>
    [Flags]
    public enum ErrorLevel
    {
        Information = 1,
        Warning = 2,
        UserError = 4,
        SystemError = 8,

        /// <summary>The same level as <see cref="Warning"/>.</summary>
        WARNING = Warning,

        /// <summary>The same level as <see cref="SystemError"/>: a failure the user did not cause.</summary>
        ERROR = SystemError
    }
}
