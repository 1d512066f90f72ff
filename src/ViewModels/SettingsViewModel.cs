/*
 * Holds two small view models. SettingsViewModel loads the drawing units from application settings
 * and offers millimetres and inches. Its update command saves the choice and pushes it to the
 * units service as the display units. FooterViewModel reflects the current style's save state,
 * raising CanSave and ShouldWriteStyle whenever the style reports a state change. It also launches
 * the drawing setup tool on the current style through a COM project manager.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    [Export]
    class SettingsViewModel : BindableBase
    {
        public string DrawingUnits { get; set; }
        /// <summary>
        /// A new array is returned on each get.
        /// </summary>
        public string[] DrawingUnitsValues { get { return new[] { "mm", "in" }; } }

        public ICommand UpdateSettingsCommand { get; private set; }

        private void OnUpdateSettings()
        {
            // Settings are saved before the units service is updated, so the stored value and the
            // displayed units agree after the command.
            Properties.Settings.Default.DrawingUnits = this.DrawingUnits;
            Properties.Settings.Default.Save();
            Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<SharedComponents.IUnitsService>().DisplayUnits = this.DrawingUnits;
        }

        public SettingsViewModel()
        {
            UpdateSettingsCommand = new DelegateCommand(OnUpdateSettings);

            this.DrawingUnits = Properties.Settings.Default.DrawingUnits;
        }
    }

    [Export]
    class FooterViewModel : BindableBase
    {
        private readonly Models.IStyleModel _styleModel;

        public ICommand DrawingSetupToolClickedCommand { get; private set; }

        [Import]
        public GlobalCommands GlobalCommands { get; private set; }

        [ImportingConstructor]
        public FooterViewModel()
        {
            this.SetupDrawingSetupToolClickedCommand();

            // The style model is fetched once here, so the footer keeps following the style that
            // was current at construction.
            _styleModel = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<SharedComponents.ICurrentStyleService>().Current;
            _styleModel.StyleStateChanged += 
                delegate(object o, System.EventArgs e)
                {
                    // Both properties are derived from the style model, so any state change
                    // re-raises both.
                    this.OnPropertyChanged( () => this.CanSave );
                    this.OnPropertyChanged( () => this.ShouldWriteStyle );
                };
        }

        private void SetupDrawingSetupToolClickedCommand()
        {
            this.DrawingSetupToolClickedCommand = new DelegateCommand<object>(this.OnDrawingSetupToolClicked);
        }

        private void OnDrawingSetupToolClicked(object obj)
        {
            var drawingSetup = new DrawingSetupTool.DrawingSetup();

            var unitsService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<SharedComponents.IUnitsService>();
            // Any units other than the inches value map to millimetres.
            drawingSetup.LengthUnits = unitsService.GetUnits(SharedComponents.UnitsService.DrawingUnitsType) == SharedComponents.UnitsService.Inches ?
                DrawingSetupTool.DrawingUnits.Inches :
                DrawingSetupTool.DrawingUnits.Millimeters;

            // The tool runs with no project manager or project, only the help file and the live
            // style set below.
            drawingSetup.ProjectManager = null;
            drawingSetup.Project = null;
            drawingSetup.HelpFile = XamlUtilities.HelpProvider.GetHelpFileFullPath(null);

            AliasProjectManager.Style liveStyle;
            WrapPMStyle(out liveStyle, _styleModel.ProjectManagerStyle);
            drawingSetup.Style = liveStyle;

            // The wait cursor covers the blocking Execute call, and the previous override cursor
            // is put back afterwards.
            Cursor previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            drawingSetup.Execute();
            Mouse.OverrideCursor = previousCursor;
        }

        private static void WrapPMStyle(out AliasProjectManager.Style comStyle, Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling.Style netStyle)
        {
            var projectManager = new AliasProjectManager.ProjectManagerClass() as AliasProjectManager.ProjectManager;

            // The managed style is wrapped in a GCHandle whose pointer value is passed as an int.
            // This lets the COM project manager return a COM style object for it.
            var netStyleHandle = System.Runtime.InteropServices.GCHandle.Alloc(netStyle);
            comStyle = projectManager.GetStyleFromManagedObject(System.Runtime.InteropServices.GCHandle.ToIntPtr(netStyleHandle).ToInt32());
        }

        public bool CanSave
        {
            // Saving requires both that the style can be written and that it has changes worth
            // writing.
            get { return _styleModel.CanWriteStyle && _styleModel.ShouldWriteStyle;}
        }

        public bool ShouldWriteStyle
        {
            get { return _styleModel.ShouldWriteStyle; }
        }
    }
}
