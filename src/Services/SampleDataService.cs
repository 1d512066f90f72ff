/*
 * Runs a bundled sample piping file through the COM drawing engine, using a throwaway copy of the
 * current style so the user's own style files are never touched. A run builds a temp tree, writes
 * the edited style there, extracts the sample beside it, executes the engine and packs the outcome
 * into SampleRunResults. RunSampleFile does this in one blocking call. RunSampleFileAsync splits
 * it into chained tasks and raises start and complete events. Every temp root is recorded in a
 * shared list and deleted when the service is disposed or finalized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using QuareVo;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.AliasSxS;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Microsoft.Practices.ServiceLocation;
using IsogenOutputFile = Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IsogenOutputFile;


namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
    /// <summary>
    /// The MEF attributes make one shared instance serve every importer, so its temp-folder list
    /// and task chain span all callers.
    /// </summary>
    [Export(typeof(ISampleDataService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class SampleDataService : ISampleDataService, IDisposable
    {
        private readonly ICurrentStyleService _currentStyleService;
        /// <summary>
        /// Run roots from every run, both sync and async, kept until disposal so results and
        /// drawings stay readable after a run ends.
        /// </summary>
        private readonly List<string> _tempFolders = new List<string>();
        /// <summary>
        /// Tail of the async chain; each new async call hangs its work off it, so overlapping calls
        /// run one after another.
        /// </summary>
        private Task _runSampleTask;

        /// <summary>
        /// Sample names here must match resources under "Sample Data" in this assembly, because
        /// ExtractSample loads them by name.
        /// </summary>
        readonly string[] _imperialBoreSampleFiles =
        {
            @"Preview-01_I.PCF"
        };

        readonly string[] _metricBoreSampleFiles =
        {
            @"Preview-01_M.PCF"
        };

        [ImportingConstructor]
        internal SampleDataService(ICurrentStyleService currentStyleService)
        {
            _currentStyleService = currentStyleService;
        }

        ~SampleDataService()
        {
            Dispose(false);
        }
        #region IDisposable

        #region Overrides

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Folder deletion sits outside the disposing check, so it also runs from the finalizer.
        /// Delete failures such as locked files are swallowed so cleanup still reaches the
        /// remaining folders.
        /// </summary>
        protected virtual void Dispose([SuppressMessage("Microsoft.Design", "CA1801:UnusedMethodParameter", MessageId = "disposing", Justification = "Boilerplate Dispose method")] bool disposing)
        {
            if (disposing)
            {
                // The task is disposed only once it has completed, because Task.Dispose throws on
                // a task that is still running.
                if (_runSampleTask != null && _runSampleTask.IsCompleted)
                {
                    _runSampleTask.Dispose();
                }
            }

            foreach (string folder in _tempFolders)
            {
                if (Directory.Exists(folder))
                {
                    try
                    {
                        Directory.Delete(folder, true);
                    }
                    catch (Exception)
                    {
                        // do nothing
                    }
                }
            }
        }

        #endregion // Overrides

        #endregion // IDisposable

        #region ISampleDataService Members

        /// <summary>
        ///     Gets the list of supported sample file names for Imperial bores.
        /// </summary>
        /// <value>The list of supported sample file names for Imperial bores.</value>
        public ReadOnlyCollection<string> ImperialBoreSampleFiles
        {
            get
            {
                // A new read-only wrapper on each get stops callers from editing the backing
                // array.
                return new ReadOnlyCollection<string>(_imperialBoreSampleFiles);
            }
        }

        /// <summary>
        ///     Gets the list of supported sample file names for Metric bores.
        /// </summary>
        /// <value>The list of supported sample file names for Metric bores.</value>
        public ReadOnlyCollection<string> MetricBoreSampleFiles
        {
            get { return new ReadOnlyCollection<string>(_metricBoreSampleFiles); }
        }

        /// <summary>
        /// Must be called on a thread with a synchronization context, usually the UI thread,
        /// because FromCurrentSynchronizationContext captures it here and throws without one. Start
        /// and complete handlers then run on that context, while the engine run itself is chained
        /// without it.
        /// </summary>
        public void RunSampleFileAsync(string sampleName)
        {
            Style workingStyle = new Style(_currentStyleService.Current.ProjectManagerStyle);
            StylePaths stylePaths = StylePaths.GetPaths(_currentStyleService.Current.ProjectManagerStyle);
            // Tick-stamped root, e.g. Ticks 100 gives "<temp>\ICP100", so successive runs get
            // separate folders.
            string runRoot = Path.Combine(Path.GetTempPath(), "ICP" + DateTime.Now.Ticks);

            Action<object> setupTempFoldersAction = dummy =>
                {
                    if (AsyncSampleRunStart != null)
                    {
                        AsyncSampleRunStart(this, new EventArgs());
                    }

                    SetupTempFoldersForRun(workingStyle, runRoot, stylePaths);
                };

            // for some reason the .ContinueWith when there was no task running would cause the from main thread task scheduler not to update the 
            // UI.  However, this if/else block fixed that
            if(_runSampleTask == null || _runSampleTask.IsCompleted)
            {
                _runSampleTask = new Task(setupTempFoldersAction, null);
                _runSampleTask.Start(TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                _runSampleTask = _runSampleTask.ContinueWith(setupTempFoldersAction, TaskScheduler.FromCurrentSynchronizationContext());    
            }
            

            // Runs even when setup faulted. If extraction then throws, this task faults and the
            // final step turns that into a failed result.
            _runSampleTask = _runSampleTask.ContinueWith(ant =>
                {
                    string pathToLoad = ExtractSample(sampleName, runRoot);
                    return ant.IsFaulted
                        ? new SampleRunResults(false, null, runRoot, ant.Exception == null ? null : ant.Exception.InnerException)
                        : RunPersonalIsogen(runRoot, "P", workingStyle.Name, pathToLoad);
                });

            _runSampleTask = _runSampleTask.ContinueWith(ant =>
                {
                    SampleRunResults results;
                    try
                    {
                        // Result rethrows any fault as AggregateException, which is unwrapped so
                        // the event carries the first inner exception.
                        results = ((Task<SampleRunResults>)ant).Result;
                    }
                    catch (AggregateException aggException)
                    {
                        results = new SampleRunResults(false, null, runRoot, aggException.InnerException);
                    }

                    if (AsyncSampleRunComplete != null)
                    {
                        AsyncSampleRunComplete(this, new AsyncSampleRunCompleteEventArgs(results));
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public event EventHandler AsyncSampleRunStart;
        public event EventHandler<AsyncSampleRunCompleteEventArgs> AsyncSampleRunComplete;

        /// <summary>
        /// Blocking variant. Exceptions from folder setup or sample extraction propagate to the
        /// caller; only an engine failure is caught and returned as a failed result.
        /// </summary>
        public SampleRunResults RunSampleFile(string sampleName)
        {
            var workingStyle = new Style(_currentStyleService.Current.ProjectManagerStyle);
            StylePaths stylePaths = StylePaths.GetPaths(_currentStyleService.Current.ProjectManagerStyle);
            string runRoot = Path.Combine(Path.GetTempPath(), "ICP" + DateTime.Now.Ticks);

            SetupTempFoldersForRun(workingStyle, runRoot, stylePaths);
            string pathToLoad = ExtractSample(sampleName, runRoot);

            SampleRunResults results;
            try
            {
                results = RunPersonalIsogen(runRoot, "P", workingStyle.Name, pathToLoad);
            }
            catch (Exception ex)
            {
                results = new SampleRunResults(false, null, runRoot, ex);
            }

            return results;
        }

        #endregion ISampleDataService Members

        #region Helpers

        private void SetupTempFoldersForRun(Style style, string runRoot, StylePaths paths)
        {
            // Registered before anything is created, so a partly built tree is still removed at
            // disposal.
            _tempFolders.Add(runRoot);

            // Layout root\P\<style> matches the RootDirectory, Project "P" and Style that
            // RunPersonalIsogen later hands to the engine.
            string physicalRoot = Path.Combine(runRoot, "P", style.Name);

            Directory.CreateDirectory(physicalRoot);

            Directory.CreateDirectory(Path.Combine(physicalRoot, "Drawings"));
            Directory.CreateDirectory(Path.Combine(physicalRoot, "Messages"));
            Directory.CreateDirectory(Path.Combine(physicalRoot, "Reports"));

            string exPath = Path.Combine(physicalRoot, style.Name + ".xml");
            style.SaveXml(exPath);

            // The model is dynamic, so the member paths below are only checked at run time.
            dynamic xmlModel = StyleModelFactory.FromStyle(style, exPath);

            xmlModel.Drawing.Controls.OutputFormat = "POD3";

            // Puts back the data-file and detail-sketch paths captured from the original style,
            // with macros already expanded. Without this the copied style would resolve them
            // relative to the temp folder.
            paths.SetPaths(((IStyleModel)xmlModel).ProjectManagerStyle);

            // Clearing the three auxiliary programs stops the sample run from launching external
            // programs.
            xmlModel.Supplementary.AuxiliaryPrograms.StartProgram = string.Empty;

            xmlModel.Supplementary.AuxiliaryPrograms.PodGraphicsProgram = string.Empty;

            xmlModel.Supplementary.AuxiliaryPrograms.EndProgram = string.Empty;

            // need to remove the reporting config file from the style or ISOGEN will not run
            RemoveIsogenReportingConfig(xmlModel);

            // A failed export throws here, which faults the setup task in the async path.
            if (!xmlModel.Export())
            {
                throw new InvalidDataException(Resources.StyleExportFailed);
            }
        }

        private static void RemoveIsogenReportingConfig(dynamic tempModel)
        {
            StyleCollectionNode isogenFilesCollectionNode = tempModel.Supplementary.DataFiles;
            foreach (StyleNode isogenFileNode in isogenFilesCollectionNode)
            {
                // Only the first matching node is removed, and the loop stops right after the
                // collection changes.
                if (isogenFileNode["FileType"].ToString() == "REPORTING-CONFIG-FILE")
                {
                    isogenFilesCollectionNode.Remove(isogenFileNode);
                    break;
                }
            }
        }

        private static string ExtractSample(string sampleName, string runRoot)
        {
            // Relative pack URI into this assembly's resources; the file name is appended
            // unchanged.
            string resourceSample = string.Format(@"ISOGENControlPanel;component/Sample Data/{0}", sampleName);

            var resourceUri = new Uri(resourceSample, UriKind.Relative);
            System.Windows.Resources.StreamResourceInfo resource = System.Windows.Application.GetResourceStream(resourceUri);

            string runSample = Path.Combine(runRoot, sampleName);

            // Both streams close even if the copy throws. The target file is new because the run
            // root is fresh.
            using (resource.Stream)
            using (FileStream fs = File.OpenWrite(runSample))
            {
                resource.Stream.CopyTo(fs);
            }

            return runSample;
        }

        private static SampleRunResults RunPersonalIsogen(string isoDir, string project, string styleName, string inputFileName)
        {
            // The engine is created late-bound from its CLSID and cast to the interop type.
            Type piType = Type.GetTypeFromCLSID(new Guid("C28FF079-C962-4E41-95F1-7175DFE76350"));
            var pi = (PersonalIsogen)Activator.CreateInstance(piType);

            // The trailing separator is added because the engine is given a directory root.
            pi.RootDirectory = isoDir + Path.DirectorySeparatorChar;
            pi.Project = project;
            pi.Style = styleName;
            pi.InputName = Path.GetFullPath(inputFileName);
            pi.KeepPOD = -1;
            // The handshake is computed from a time the same engine instance reports, so it must
            // be set after creation and before Execute.
            pi.Handshake = GenerateHandshake(pi);

            int returnCode = pi.Execute();
            bool hrSuccess = returnCode == 0;
            // Success needs both a zero return code and error text that is empty or equals "no
            // errors" ignoring case; either check failing gives a failed result with the code and
            // text.
            bool errorTextSuccess = string.IsNullOrEmpty(pi.ErrorText) || pi.ErrorText.ToLowerInvariant() == "no errors";

            // Output files are collected on both branches, so a failed run still reports whatever
            // the engine produced.
            SampleRunResults results = (!hrSuccess || !errorTextSuccess)
                ? new SampleRunResults(false, CollectOutputFiles(pi), isoDir, returnCode, pi.ErrorText)
                : new SampleRunResults(true, CollectOutputFiles(pi), isoDir, null);
            // The engine is released now rather than at some later garbage collection.
            if (Marshal.IsComObject(pi))
                Marshal.ReleaseComObject(pi);
            return results;
        }

        /// <summary>
        /// Copies name and type into managed objects so the list stays usable after the COM object
        /// is released.
        /// </summary>
        private static List<IsogenOutputFile> CollectOutputFiles(PersonalIsogen pi)
        {
            var outputFiles = new List<IsogenOutputFile>();

            foreach (IOutputFile outFile in pi.OutputFiles)
            {
                outputFiles.Add(new IsogenOutputFile(outFile.Name, outFile.Type));
            }

            return outputFiles;
        }

        private static string GenerateHandshake(PersonalIsogen personalIsogen)
        {
            int year = 0, month = 0, day = 0, hour = 0, minute = 0;

            // The five values are filled by the engine through ref; the zero starting values are
            // only placeholders.
            personalIsogen.GetHandshakeTime(ref year, ref month, ref day, ref hour, ref minute);

            const int step = 1;
            char[] handshake = Encrypt.Create(step, year, month, day, hour, minute);
            string returnValue = string.Empty;

            // Takes exactly the first 40 characters, so Encrypt.Create must return at least 40 or
            // indexing throws.
            for (int character = 0; character < 40; character++)
            {
                returnValue = returnValue + handshake[character];
            }

            return returnValue;
        }

        #endregion
        
        #region Inner Classes

        /// <summary>
        /// Snapshot of a style's data-file paths keyed by FileType, plus the detail-sketch path.
        /// GetPaths must read the source style before SetPaths writes the copy.
        /// </summary>
        private class StylePaths
        {
            private readonly Dictionary<string, string> _isogenFilesPaths;
            private readonly string _detailSketchesPath;

            private StylePaths(Style style)
            {
                dynamic dataFiles = style.OpenPropertyCollection("Supplementary.DataFiles.ISOGENFiles");
                _isogenFilesPaths = new Dictionary<string, string>();

                for (int i = 0; i < dataFiles.Count; ++i)
                {
                    // Indexer assignment means a repeated FileType keeps its last path instead of
                    // throwing.
                    _isogenFilesPaths[dataFiles[i].FileType] = style.ReplaceMacrosWithStrings(dataFiles[i].FilePath);
                }

                dynamic detailSketches = style.OpenPropertySection("Supplementary.DetailSketches");
                _detailSketchesPath = style.ReplaceMacrosWithStrings(detailSketches.Path);
            }

            public static StylePaths GetPaths(Style style)
            {
                return new StylePaths(style);
            }

            public void SetPaths(Style style)
            {
                dynamic dataFiles = style.OpenPropertyCollection("Supplementary.DataFiles.ISOGENFiles");

                for (int i = 0; i < dataFiles.Count; ++i)
                {
                    // Throws KeyNotFoundException if the target style has a FileType the snapshot
                    // never saw.
                    dataFiles[i].FilePath = _isogenFilesPaths[dataFiles[i].FileType];
                }

                dynamic detailSketches = style.OpenPropertySection("Supplementary.DetailSketches");
                detailSketches.Path = _detailSketchesPath;
            }
        }

        #endregion Inner Classes
    }
}
