using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// Runs the drawing engine on a sample file with the current style.
    /// </summary>
    public interface ISampleDataService
    {
        ReadOnlyCollection<string> ImperialBoreSampleFiles { get; }

        ReadOnlyCollection<string> MetricBoreSampleFiles { get; }

        void RunSampleFileAsync(string sampleName);

        event EventHandler AsyncSampleRunStart;

        event EventHandler<AsyncSampleRunCompleteEventArgs> AsyncSampleRunComplete;

        SampleRunResults RunSampleFile(string sampleName);
    }

    public class AsyncSampleRunCompleteEventArgs : EventArgs
    {
        public AsyncSampleRunCompleteEventArgs(SampleRunResults results)
        {
            Results = results;
        }

        public SampleRunResults Results { get; private set; }
    }

    /// <summary>
    /// A file the engine wrote, with the type the engine gave it.
    /// </summary>
    public class IsogenOutputFile
    {
        /// <summary>Type of the drawing (POD) file.</summary>
        public const string PodFileType = "POD";

        /// <summary>Type of the message file.</summary>
        public const string MessageFileType = "MESSAGE";

        public IsogenOutputFile(string path, string type)
        {
            Path = path;
            Type = type;
        }

        /// <summary>Full path of the file.</summary>
        public string Path { get; private set; }

        public string Type { get; private set; }

        /// <summary>
        /// Returns the text of the file, or an empty string when there is no file.
        /// </summary>
        public string GetContent()
        {
            if (string.IsNullOrEmpty(Path) || !File.Exists(Path))
                return "";
            return File.ReadAllText(Path);
        }
    }

    /// <summary>
    /// The outcome of one engine run and the files it produced.
    /// </summary>
    public class SampleRunResults
    {
        private readonly List<IsogenOutputFile> _outputFiles;

        public SampleRunResults(bool succeeded, IEnumerable<IsogenOutputFile> outputFiles, string runPath, Exception exception)
            : this(succeeded, outputFiles, runPath, 0, "")
        {
            Exception = exception;
        }

        public SampleRunResults(bool succeeded, IEnumerable<IsogenOutputFile> outputFiles, string runPath, int resultCode, string errorText)
        {
            Succeeded = succeeded;
            _outputFiles = outputFiles == null ? new List<IsogenOutputFile>() : outputFiles.ToList();
            RunPath = runPath;
            ResultCode = resultCode;
            ErrorText = errorText ?? "";
        }

        public bool Succeeded { get; private set; }

        public string RunPath { get; private set; }

        public int ResultCode { get; private set; }

        public string ErrorText { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>The drawing file, or null when the run wrote none.</summary>
        public IsogenOutputFile PodFile
        {
            get { return GetReportFile(IsogenOutputFile.PodFileType); }
        }

        /// <summary>
        /// The message file. Never null: when the run listed none, a file without a path stands in
        /// for it and its content is empty.
        /// </summary>
        public IsogenOutputFile MessageFile
        {
            get
            {
                return GetReportFile(IsogenOutputFile.MessageFileType)
                       ?? new IsogenOutputFile(null, IsogenOutputFile.MessageFileType);
            }
        }

        /// <summary>
        /// Returns the first output file of the given type (case ignored), or null.
        /// </summary>
        public IsogenOutputFile GetReportFile(string fileType)
        {
            return _outputFiles.FirstOrDefault(
                f => f != null && string.Equals(f.Type, fileType, StringComparison.OrdinalIgnoreCase));
        }
    }
}
