using System;
using System.Collections.ObjectModel;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// A message shown to the user and, depending on its level, written to the log.
    /// </summary>
    public interface IMessage
    {
        ErrorLevel Level { get; }

        /// <summary>The one-line text.</summary>
        string Text { get; }

        /// <summary>Detail text shown on request; empty when there is none.</summary>
        string Information { get; }

        bool HasInformation { get; }
    }

    /// <summary>
    /// Collects the messages shown to the user.
    /// </summary>
    public interface IMessageReporterService
    {
        ErrorLevel LogLevel { get; }

        ObservableCollection<IMessage> Messages { get; }

        void ReportMessage(IMessage message);

        void RemoveMessage(IMessage message);

        void ClearMessages();
    }

    /// <summary>
    /// A message made of a level, a text and optional detail.
    /// </summary>
    public class SimpleMessage : IMessage
    {
        public SimpleMessage(ErrorLevel level, string text, string information = "")
        {
            Level = level;
            Text = text;
            Information = information ?? "";
        }

        public ErrorLevel Level { get; private set; }

        public string Text { get; private set; }

        public string Information { get; private set; }

        public bool HasInformation
        {
            get { return Information.Length > 0; }
        }
    }

    /// <summary>
    /// The failure of an ISOGEN run: the main text names the result code, the detail holds the
    /// engine's error text and the folder the run left its files in.
    /// </summary>
    public class IsogenFailMessage : SimpleMessage
    {
        public IsogenFailMessage(string mainMessage, string errorText, string runPath)
            : base(ErrorLevel.UserError, mainMessage, JoinDetail(errorText, runPath))
        {
        }

        private static string JoinDetail(string errorText, string runPath)
        {
            if (string.IsNullOrEmpty(runPath))
                return errorText ?? "";
            if (string.IsNullOrEmpty(errorText))
                return runPath;
            return errorText + Environment.NewLine + runPath;
        }
    }
}
