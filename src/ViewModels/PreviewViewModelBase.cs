/*
 * Abstract base view model that renders a preview by running a sample file through the sample data
 * service, choosing the file from the current style's bore units. A one-shot one-second dispatcher
 * timer drives automatic runs: the constructor starts it, and style change events restart it so
 * that a burst of edits leads to a single run. The service's start and complete events toggle
 * IsBusy, which gates the refresh command, and completion either publishes the POD path and calls
 * the derived IsogenUpdateComplete or stores the message-file text and reports the failure.
 * Navigate maps a clicked POD component onto a category and group in the navigation state.
 */
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Mvvm;
using AliasPOD;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    public abstract class PreviewViewModelBase : BindableBase
    {
        #region Fields

        protected readonly ICurrentStyleService _currentStyleService;
        protected readonly INavigationHierarchy _navigationHierarchyService;
        protected readonly INavigationStateService _navigationStateService;
        protected readonly IMessageReporterService _messageReporterService;
        /// <summary>
        /// Used as a restartable one-shot: each tick disables it, and only a busy retry or a style
        /// change starts it again.
        /// </summary>
        protected readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();

        private string _podFile;
        private bool _isBusy;
        /// <summary>
        /// Defaults to on, so style edits trigger automatic refreshes until the view turns this
        /// off.
        /// </summary>
        private bool _autoRefresh = true;
        private string _msgFileText = "";
        private object _navigateTarget;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Subscribes to the service's run events before the timer starts, so IsBusy tracks runs
        /// from the first automatic tick, about one second after construction.
        /// </summary>
        protected PreviewViewModelBase(ICurrentStyleService currentStyleService, ISampleDataService sampleDataService,
            INavigationHierarchy navigationHierarchyService, INavigationStateService navigationStateService, IMessageReporterService messageReporterService)
        {
            _currentStyleService = currentStyleService;
            SampleDataService = sampleDataService;
            SampleDataService.AsyncSampleRunStart += SampleDataService_AsyncSampleRunStart;
            SampleDataService.AsyncSampleRunComplete += SampleDataService_AsyncSampleRunComplete;
            _navigationStateService = navigationStateService;
            _navigationHierarchyService = navigationHierarchyService;
            _messageReporterService = messageReporterService;

            // The guard reads IsNotBusy, and the IsBusy setter raises CanExecuteChanged, so the
            // command greys out while a run is in progress.
            RefreshPreviewCommand = new DelegateCommand(RefreshPreview, () => IsNotBusy);
            EnableEvents = new DelegateCommand<bool?>(OnEnableEvents);
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            _dispatcherTimer.Tick += new EventHandler(_dispatcherTimer_Tick);
            _dispatcherTimer.Start();
        }

        #endregion Constructor

        #region Events

        public ICommand EnableEvents { get; private set; }

        /// <summary>
        /// The parameter must be non-null, because the cast to bool throws on a null bool?. Current
        /// is read on each call, so unsubscribing detaches from the same style only if Current has
        /// not been replaced since subscribing.
        /// </summary>
        public void OnEnableEvents(bool? enable)
        {
            if ((bool)enable)
            {
                _currentStyleService.Current.StylePropertyChanged += OnStyleChanged;
                _currentStyleService.Current.StyleCollectionChanged += OnStyleChanged;
            }
            else
            {
                _currentStyleService.Current.StylePropertyChanged -= OnStyleChanged;
                _currentStyleService.Current.StyleCollectionChanged -= OnStyleChanged;
            }
        }

        /// <summary>
        /// Disabling first makes the tick fire once. If a run is still going, the timer is
        /// restarted, so another attempt comes a second later instead of the request being dropped.
        /// </summary>
        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            _dispatcherTimer.IsEnabled = false;
            if (!IsBusy)
            {
                RefreshPreviewAsync();
            }
            else
            {
                _dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Stopping and then starting resets the countdown. For example, edits at 0.0 s, 0.5 s and
        /// 0.8 s give a single tick at about 1.8 s.
        /// </summary>
        private void OnStyleChanged(object source, EventArgs e)
        {
            if (!AutoRefresh)
            {
                return;
            }

            _dispatcherTimer.IsEnabled = false;
            _dispatcherTimer.Start();
        }

        #endregion Events

        #region Methods

        public ICommand RefreshPreviewCommand { get; private set; }

        /// <summary>
        /// With auto refresh on, the command uses the same non-blocking path as the timer. With it
        /// off, the run blocks until results are back.
        /// </summary>
        private void RefreshPreview()
        {
            if (AutoRefresh)
            {
                RefreshPreviewAsync();
            }
            else
            {
                RefreshPreviewSync();
            }
        }

        private void RefreshPreviewAsync()
        {
            SampleDataService.RunSampleFileAsync(GetSampleFileForBoreUnits());
        }

        private void SampleDataService_AsyncSampleRunStart(object sender, EventArgs e)
        {
            IsBusy = true;
        }

        /// <summary>
        /// Success needs both the Succeeded flag and a POD file. Otherwise the stale POD path is
        /// cleared, so the preview stops showing the old output.
        /// </summary>
        private void SampleDataService_AsyncSampleRunComplete(object sender, AsyncSampleRunCompleteEventArgs e)
        {
            IsBusy = false;
            if (e.Results.Succeeded && e.Results.PodFile != null)
            {
                PodFile = e.Results.PodFile.Path;
                MsgFileText = null;
                IsogenUpdateComplete(e.Results);
            }
            else
            {
                PodFile = null;
                ReportRunFailure(e.Results);
                MsgFileText = e.Results.MessageFile.GetContent();
            }
        }

        /// <summary>
        /// The checks are ordered: a nonzero result code or error text comes first, then an
        /// exception, then a missing POD. For example, code 0, empty error text, no exception and
        /// no POD give the warning.
        /// </summary>
        private void ReportRunFailure(SampleRunResults results)
        {
            IMessage message;
            if (results.ResultCode != 0 || !String.IsNullOrEmpty(results.ErrorText))
            {
                string mainMessage = String.Format(Resources.PersonalISOGENError, results.ResultCode);
                message = new IsogenFailMessage(mainMessage, results.ErrorText, results.RunPath);
            }
            else if (results.Exception != null)
            {
                message = new SimpleMessage(ErrorLevel.ERROR, Resources.Preview_UnableToCreate, results.Exception.ToString());
            }
            else if (results.PodFile == null)
            {
                message = new SimpleMessage(ErrorLevel.WARNING, Resources.Preview_NoPODFileGenerated, "");
            }
            else
            {
                // not expected to arrive here, catchall just so there's something to display
                message = new SimpleMessage(ErrorLevel.ERROR, Resources.Preview_UnknownError, "");
            }
            _messageReporterService.ReportMessage(message);
        }

        /// <summary>
        /// IsBusy and the wait cursor are set around the blocking call and cleared once it returns.
        /// </summary>
        private void RefreshPreviewSync()
        {
            IsBusy = true;
            Mouse.OverrideCursor = Cursors.Wait;
            SampleRunResults results = SampleDataService.RunSampleFile(GetSampleFileForBoreUnits());

            IsBusy = false;
            Mouse.OverrideCursor = null;

            if (results.Succeeded && results.PodFile != null)
            {
                PodFile = results.PodFile.Path;
                MsgFileText = null;
                IsogenUpdateComplete(results);
            }
            else
            {
                PodFile = null;
                MsgFileText = results.MessageFile.GetContent();
                ReportRunFailure(results);
            }
        }

        /// <summary>
        /// Called only on the success path, after PodFile is set and MsgFileText is cleared.
        /// </summary>
        protected abstract void IsogenUpdateComplete(SampleRunResults results);

        protected ISampleDataService SampleDataService { get; private set; }

        /// <summary>
        /// A units string ending in "Inch Bores" selects the first imperial sample file, and any
        /// other value selects the first metric one. Both lists must be non-empty.
        /// </summary>
        private string GetSampleFileForBoreUnits()
        {
            // The style is read through dynamic, so the Drawing.Controls.Units path is resolved
            // only at run time.
            string boreUnits = ((dynamic)_currentStyleService.Current).Drawing.Controls.Units;
            return boreUnits.EndsWith("Inch Bores") ? SampleDataService.ImperialBoreSampleFiles[0] : SampleDataService.MetricBoreSampleFiles[0];
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Both notifications are always raised, because ShowMsgText depends on the POD path.
        /// </summary>
        public string PodFile
        {
            get { return _podFile; }
            protected set
            {
                _podFile = value;
                OnPropertyChanged(() => PodFile);
                OnPropertyChanged(() => ShowMsgText);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Notifications, including IsNotBusy and the refresh command's guard that reads
                // it, fire only on an actual change.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(() => IsBusy);
                    OnPropertyChanged(() => IsNotBusy);
                    ((DelegateCommandBase)RefreshPreviewCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsNotBusy
        {
            get { return !IsBusy; }
        }

        public bool AutoRefresh
        {
            get { return _autoRefresh; }
            set
            {
                if (_autoRefresh != value)
                {
                    _autoRefresh = value;
                    OnPropertyChanged(() => AutoRefresh);
                }
            }
        }

        /// <summary>
        /// No change notification is raised; the value is only read when Navigate runs.
        /// </summary>
        public object NavigateTarget
        {
            get { return _navigateTarget; }
            set { _navigateTarget = value; }
        }

        /// <summary>
        /// Only Component instances can be navigated; Navigate ignores every other object.
        /// </summary>
        public static bool IsNavigable(object podObject)
        {
            return podObject is Component;
        }

        /// <summary>
        /// Components in the "Welds" material group go to category "6" and group "59", and all
        /// others go to "2" and "8". If the category is missing, nothing changes; if only the group
        /// is missing, the category is still selected.
        /// </summary>
        public void Navigate()
        {
            if (!IsNavigable(_navigateTarget))
            {
                return;
            }
            Component comp = (Component)_navigateTarget;
            if (comp.Material.Group == "Welds")
            {
                Category welds = _navigationHierarchyService.Root.FirstOrDefault(x => x.Identifier == "6");
                if (welds != null)
                {
                    _navigationStateService.SelectedCategory = welds;
                    GroupBase groundWelds = welds.Children.FirstOrDefault(x => x.Identifier == "59");
                    if (groundWelds != null)
                    {
                        _navigationStateService.SelectedGroup = groundWelds;
                    }
                }
            }
            else
            {
                Category company = _navigationHierarchyService.Root.FirstOrDefault(x => x.Identifier == "2");
                if (company != null)
                {
                    _navigationStateService.SelectedCategory = company;
                    GroupBase companySpecs = company.Children.FirstOrDefault(x => x.Identifier == "8");
                    if (companySpecs != null)
                    {
                        _navigationStateService.SelectedGroup = companySpecs;
                    }
                }
            }
        }

        /// <summary>
        /// ShowMsgText is captured before the assignment so that its notification fires only when
        /// its value flips. For example, with no POD, changing "" to "err" raises both
        /// notifications.
        /// </summary>
        public string MsgFileText
        {
            get { return _msgFileText; }
            protected set
            {
                bool showMsgText = ShowMsgText;
                string oldMsgFileText = _msgFileText; 
                _msgFileText = value;
                if (_msgFileText != oldMsgFileText)
                {
                    OnPropertyChanged(() => MsgFileText);
                }
                if (ShowMsgText != showMsgText)
                {
                    OnPropertyChanged(() => ShowMsgText);
                }
            }
        }

        public bool ShowMsgText
        {
            // True only when there is no POD file and some message text exists.
            get { return _podFile == null && !String.IsNullOrEmpty(MsgFileText); }
        }

        #endregion Properties
    }
}
