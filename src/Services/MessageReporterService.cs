/*
 * Collects messages for the user and writes them to a log file, serving both as the Prism logger
 * (ILoggerFacade) and as the application's message reporter. Two kinds of input share one
 * ErrorLevel scale: IMessage objects arriving through ReportMessage, and Prism category and
 * priority pairs arriving through Log, which GetErrorLevel maps onto ErrorLevel. LogLevel is a bit
 * mask tested against that level to decide what reaches the file, and each write opens its own
 * StreamWriter. The Messages collection drives the message ribbon, which is shown through the
 * Prism region manager in the MessageReporter region when messages arrive and hidden when the
 * collection empties.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
    /// <summary>
    /// A service that provides a singular interface for reporting messages / errors to the user and the log.
    /// </summary>
    internal class MessageReporterService : ILoggerFacade, IMessageReporterService
    {
        /// <summary>
        /// The constructor truncates this file, and each later write reopens it in append mode.
        /// </summary>
        private readonly string _logPath;
        /// <summary>
        /// Observable, so listeners are notified of each add, remove and clear.
        /// </summary>
        private readonly ObservableCollection<IMessage> _messages;

        /// <summary>
        /// Gets the log level.  This controls which messages are written to the log file.
        /// </summary>
        /// <value>
        /// The log level.
        /// </value>
        public ErrorLevel LogLevel { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageReporterService"/> class.
        /// </summary>
        /// <param name="logPath">The log path.</param>
        /// <param name="logLevel">The levels of the messages that are written to the log file.</param>
        public MessageReporterService(string logPath, ErrorLevel logLevel = ErrorLevel.SystemError | ErrorLevel.UserError)
        {
            _logPath = logPath;
            LogLevel = logLevel;
            _messages = new ObservableCollection<IMessage>();

            // append: false truncates any existing log, so each new instance starts a fresh file
            // with one header line, whatever LogLevel is.
            using (var logWriter = new StreamWriter(_logPath, false))
            {
                WriteLineToStream(logWriter, Category.Info, Priority.None, string.Format(Resources.LoggerInitialized, GetType()));
            }
        }

        /// <summary>
        /// Reports a message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ReportMessage(IMessage message)
        {
            // Only the file write depends on LogLevel; the message is added to Messages and the
            // ribbon requested in every case.
            if (ShouldWriteMessageToLog(message.Level))
            {
                using (var logWriter = new StreamWriter(_logPath, true))
                {
                    // The Prism category only labels the log line, so a UserError is written as
                    // Warn. Values that match no case, such as combined flags, keep Info.
                    var category = Category.Info;
                    // Priority stays None here, so lines from ReportMessage never carry a priority
                    // suffix.
                    var priority = Priority.None;
                    switch (message.Level)
                    {
                        case ErrorLevel.SystemError:
                            category = Category.Exception;
                            break;
                        case ErrorLevel.UserError:
                            category = Category.Warn;
                            break;
                        case ErrorLevel.Warning:
                            category = Category.Info;
                            break;
                        case ErrorLevel.Information:
                            category = Category.Debug;
                            break;
                    }
                    WriteLineToStream(logWriter, category, priority, message.Text);
                }
            }

            _messages.Add(message);
            // Display the message ribbon if we can
            DisplayMessageRibbon();
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        public ObservableCollection<IMessage> Messages
        {
            get
            {
                return _messages;
            }
        }

        /// <summary>
        /// Removes the message from the Error Manager.
        /// </summary>
        /// <param name="message">The message.</param>
        public void RemoveMessage(IMessage message)
        {
            // The ribbon is hidden only when this removal leaves no messages; removing a message
            // that is not present changes nothing.
            _messages.Remove(message);
            // Hide the message ribbon if we can
            if (_messages.Count == 0)
            {
                HideMessageRibbon();
            }
        }

        /// <summary>
        /// Clears the messages.
        /// </summary>
        public void ClearMessages()
        {
            // Clearing always requests the ribbon to hide, even if the collection was already
            // empty.
            _messages.Clear();
            // Hide the message ribbon if we can
            HideMessageRibbon();
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category.</param>
        /// <param name="priority">The priority.</param>
        public void Log(string message, Category category, Priority priority)
        {
            // With the default LogLevel (SystemError | UserError), Exception/High maps to
            // SystemError and is written, while Warn/Low maps to Warning and is dropped from both
            // the file and Messages.
            if (ShouldWriteMessageToLog(category, priority))
            {
                using (var logWriter = new StreamWriter(_logPath, true))
                {
                    WriteLineToStream(logWriter, category, priority, message);
                }

                // This check sits inside the log check, so a Prism entry reaches Messages only if
                // it was also written to the file and its level is UserError or SystemError.
                if (ShouldReportLogMessage(category, priority))
                {
                    _messages.Add(new SimpleMessage(GetErrorLevel(category, priority), message));
                    // Display the message ribbon if we can
                    DisplayMessageRibbon();
                }
            }
        }

        /// <summary>
        /// Re-shows the ribbon only when messages exist, fetching the reporter from the service
        /// locator because this method is static.
        /// </summary>
        public static void ShowMessages()
        {
            if (ServiceLocator.Current == null)
            {
                Debug.Fail(Resources.Service_Locator_Null);
                return;
            }
            IMessageReporterService reporter = ServiceLocator.Current.GetInstance<IMessageReporterService>();
            if (reporter.Messages.Count > 0)
            {
                DisplayMessageRibbon();
            }
        }

        public static void HideMessages()
        {
            HideMessageRibbon();
        }

        /// <summary>
        /// Debug maps to Information and Info to Warning. Exception maps by priority: Medium to
        /// UserError, Low to Information, and High or None to SystemError. Warn is Warning at Low
        /// priority and UserError otherwise, and any other category stays Information.
        /// </summary>
        private static ErrorLevel GetErrorLevel(Category category, Priority priority)
        {
            ErrorLevel level = ErrorLevel.Information;
            switch (category)
            {
                case Category.Debug:
                    level = ErrorLevel.Information;
                    break;
                case Category.Info:
                    level = ErrorLevel.Warning;
                    break;
                case Category.Exception:
                    switch (priority)
                    {
                        case Priority.High:
                            level = ErrorLevel.SystemError;
                            break;
                        case Priority.Medium:
                            level = ErrorLevel.UserError;
                            break;
                        case Priority.Low:
                            level = ErrorLevel.Information;
                            break;
                        default:
                            level = ErrorLevel.SystemError;
                            break;
                    }
                    break;
                case Category.Warn:
                    if (priority == Priority.Low)
                    {
                        level = ErrorLevel.Warning;
                    }
                    else
                    {
                        level = ErrorLevel.UserError;
                    }
                    break;
            }

            return level;
        }

        private static bool ShouldReportLogMessage(Category category, Priority priority)
        {
            var errorLevel = GetErrorLevel(category, priority);

            // True when the mapped level shares a bit with UserError or SystemError.
            return (errorLevel & (ErrorLevel.UserError | ErrorLevel.SystemError)) != 0;
        }

        private bool ShouldWriteMessageToLog(Category category, Priority priority)
        {
            return ShouldWriteMessageToLog(GetErrorLevel(category, priority));
        }

        private bool ShouldWriteMessageToLog(ErrorLevel messageErrorLevel)
        {
            // Bitwise test: a level is logged when any of its bits is also set in LogLevel.
            return (messageErrorLevel & LogLevel) != 0;
        }

        /// <summary>
        /// Produces lines such as "[time] Exception (High): text", omitting the priority part for
        /// Priority.None; DateTime.Now is formatted with the current culture.
        /// </summary>
        private static void WriteLineToStream(StreamWriter logWriter, Category category, Priority priority, string message)
        {
            // Always add the time and error level
            var output = "[" + DateTime.Now + "] " + category;

            if (priority != Priority.None)
            {
                output += " (" + priority + ")";
            }

            logWriter.WriteLine(output + ": " + message);
        }

        /// <summary>
        /// Displays the message ribbon if the ribbon view has been registered as the active region.
        /// </summary>
        private static void DisplayMessageRibbon()
        {
            // Failures only reach Debug.Fail, so a missing region or view never propagates to
            // callers of ReportMessage or Log.
            try
            {
                if (ServiceLocator.Current == null)
                {
                    Debug.Fail(Resources.Service_Locator_Null);
                    return;
                }
                IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();

                // Navigates the MessageReporter region to the MessageRibbon view by its full type
                // name, so both must be registered with Prism for the ribbon to appear.
                regionManager.RequestNavigate("MessageReporter", typeof(MessageRibbon).FullName);
            }
            catch (Exception e)
            {
                Debug.Fail("Could not display Error Manager Ribbon.", e.ToString());
            }
        }

        private static void HideMessageRibbon()
        {
            try
            {
                if (ServiceLocator.Current == null)
                {
                    Debug.Fail(Resources.Service_Locator_Null);
                    return;
                }
                // Only the first active view is deactivated; deactivation leaves the view in the
                // region, so a later navigation can show it again.
                IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
                // Hide the error manager ribbon
                object view = regionManager.Regions["MessageReporter"].ActiveViews.FirstOrDefault();
                if (view != null)
                {
                    regionManager.Regions["MessageReporter"].Deactivate(view);
                }
            }
            catch (Exception e)
            {
                Debug.Fail("Could not hide new Message Ribbon.", e.ToString());
            }
        }
    }
}
