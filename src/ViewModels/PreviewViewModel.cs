/*
 * Drives a drawing preview. It watches the current style's output format, template file and DXF
 * units properties, publishes them as ColourTable, BackingSheet and AutoCadUnits, picks a
 * background colour when no template file exists, and keeps a numbered sheet list with next and
 * previous navigation. The constructor subscribes to the style service and to each of the three
 * properties. When the whole style is replaced, those handlers are moved to the new style's
 * properties. Setting SheetCount rebuilds Sheets and selects the first one, and each ActiveSheet
 * assignment recomputes SheetNumber and the IsNextSheet and IsPreviousSheet flags that bound to
 * the two commands.
 */
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Graphics;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;


namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// MEF exports this type, so an instance is composed with its services through the
    /// ImportingConstructor.
    /// </summary>
    [Export]
    public class PreviewViewModel : PreviewViewModelBase
    {
        /// <summary>
        /// Handles on properties of the current style. They are swapped in
        /// _currentStyleService_PropertyChanged when the whole style is replaced.
        /// </summary>
        StyleProperty _templateFileProp;
        StyleProperty _outputFmtProp;
        StyleProperty _autoCadUnits;
        /// <summary>
        /// Changed only through BackgroundColour, which also raises FallbackColour.
        /// </summary>
        Color _backgroundColour = Colors.White;
        /// <summary>
        /// 0 stands for no active sheet, which matches what the ActiveSheet setter writes when it
        /// is given null.
        /// </summary>
        int _sheetNumber = 0;
        Sheet _activeSheet;
        ObservableCollection<Sheet> _sheets = new ObservableCollection<Sheet>();
        /// <summary>
        /// Starts at 0, so setting SheetCount to 0 before any other value does nothing and Sheets
        /// stays empty.
        /// </summary>
        int _sheetCount = 0;
        bool _isNextSheet = false;
        bool _isPreviousSheet = false;
        /// <summary>
        /// One entry in the sheet list. SheetNumber is 1-based and Header is the text shown for it.
        /// </summary>
        public class Sheet
        {
            public string Header { get; set; }           
            public int SheetNumber { get; set; }
        }
        public ICommand NextSheetCommand { get; private set; }
        public ICommand PreviousSheetCommand { get; private set; }
        /// <summary>
        /// Current must be non-null when this runs, since the three style properties are read from
        /// it straight away. No background colour is computed here; the first computation waits for
        /// one of the property handlers to fire.
        /// </summary>
        [ImportingConstructor]
        public PreviewViewModel(ICurrentStyleService currentStyleService, ISampleDataService sampleDataService, INavigationHierarchy navigationHierarchyService, INavigationStateService navigationStateService, IMessageReporterService messageReporterService)
            : base(currentStyleService, sampleDataService, navigationHierarchyService, navigationStateService, messageReporterService)
        {            
            // Listen to the changed of the current style if the other style selected then change the display color table
            _currentStyleService.PropertyChanged += _currentStyleService_PropertyChanged;

            // GetStyleProperty results are used without a null check, so each of these three
            // property paths must exist in the current style.
            _outputFmtProp = _currentStyleService.Current.GetStyleProperty("Drawing.Controls.OutputFormat");
            _outputFmtProp.PropertyChanged += _outputFmtProp_PropertyChanged;

            _templateFileProp = _currentStyleService.Current.GetStyleProperty("DrawingFrame.TemplateFile");
            _templateFileProp.PropertyChanged += _templateFileProp_PropertyChanged;

            _autoCadUnits = _currentStyleService.Current.GetStyleProperty("DrawingFrame.DXFUnits");
            _autoCadUnits.PropertyChanged += _autoCadUnits_PropertyChanged;

            // The commands have no can-execute check. ElementAt throws ArgumentOutOfRangeException
            // past either end of Sheets, so they are only valid while IsNextSheet or
            // IsPreviousSheet is true.
            NextSheetCommand = new DelegateCommand(OnExecuteNextSheetCommand);
            PreviousSheetCommand = new DelegateCommand(OnExecutePreviousSheetCommand);
        }

        /// <summary>
        /// Makes the next sheet the active sheet
        /// </summary>
        private void OnExecuteNextSheetCommand()
        {
            // Example: with three sheets and the second one active, IndexOf gives 1 and sheet
            // three becomes active. With no active sheet, IndexOf gives -1 and the first sheet is
            // chosen.
            ActiveSheet = Sheets.ElementAt(Sheets.IndexOf(_activeSheet) + 1);
        }

        /// <summary>
        /// Makes the previous sheet the active sheet
        /// </summary>
        private void OnExecutePreviousSheetCommand()
        {
            // From the first sheet, the index becomes 0 - 1 = -1, which ElementAt rejects;
            // IsPreviousSheet is false in that state.
            ActiveSheet = Sheets.ElementAt(Sheets.IndexOf(_activeSheet) - 1);
        }

        /// <summary>
        /// Update the outputfomat, backing sheet and the color table for the new style.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _currentStyleService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a switch of the whole current style re-reads the properties. The handlers move
            // from the previous style's properties to the new style's.
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _currentStyleService.Current))
            {
                // Unsubscribing first means later edits to the previous style no longer raise
                // notifications here, and the old properties no longer hold delegates to this view
                // model.
                this._outputFmtProp.PropertyChanged -= _outputFmtProp_PropertyChanged;
                this._templateFileProp.PropertyChanged -= _templateFileProp_PropertyChanged;
                this._autoCadUnits.PropertyChanged -= _autoCadUnits_PropertyChanged;

                //   the new style's output format decides the color table
                this._outputFmtProp = _currentStyleService.Current.GetStyleProperty("Drawing.Controls.OutputFormat");
                this._outputFmtProp.PropertyChanged += _outputFmtProp_PropertyChanged;
                this.OnPropertyChanged(() => ColourTable);

                this._templateFileProp = _currentStyleService.Current.GetStyleProperty("DrawingFrame.TemplateFile");
                this._templateFileProp.PropertyChanged += _templateFileProp_PropertyChanged;
                this.OnPropertyChanged(() => BackingSheet);

                this._autoCadUnits = _currentStyleService.Current.GetStyleProperty("DrawingFrame.DXFUnits");
                this._autoCadUnits.PropertyChanged += _autoCadUnits_PropertyChanged;
                this.OnPropertyChanged(() => AutoCadUnits);
            }
        }

        private void _outputFmtProp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property names on the output format property are ignored.
            if (e.PropertyName == "ExpandedValue")
            {
                this.OnPropertyChanged(() => ColourTable);
                UpdateBackgroundColourIfNoTemplateFile();
            }
        }

        private void _templateFileProp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExpandedValue")
            {
                this.OnPropertyChanged(() => BackingSheet);
                UpdateBackgroundColourIfNoTemplateFile();
            }
        }

        private void _autoCadUnits_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Units react to Value rather than ExpandedValue, because AutoCadUnits reads Value.
            if(e.PropertyName == "Value")
            {
                this.OnPropertyChanged(() => AutoCadUnits);
                UpdateBackgroundColourIfNoTemplateFile();
            }
        }

        #region Helpers
        /// <summary>
        /// Acts only when the template file is missing; File.Exists is false for a null or empty
        /// path. With a colour table, the style's default layer colour is looked up: a black entry
        /// gives a white background and anything else gives black. Without a table, the background
        /// is white. An existing template file leaves BackgroundColour unchanged.
        /// </summary>
        void UpdateBackgroundColourIfNoTemplateFile()
        {
            if (!File.Exists(_templateFileProp.ExpandedValue))
            {
                if (this.ColourTable != null)
                {
                    // The dynamic access resolves Drawing.Layers.DefaultColour at run time, so a
                    // missing member throws RuntimeBinderException. The result must also convert
                    // to int.
                    int defaultColour = ((dynamic)this._currentStyleService.Current).Drawing.Layers.DefaultColour;
                    Color c; // the tables are partial: an unlisted colour number counts as not black
                    this.ColourTable.TryGetValue(defaultColour, out c);
                    if (Color.AreClose(c,Colors.Black))
                        BackgroundColour = Colors.White;
                    else
                        BackgroundColour = Colors.Black;
                }
                else
                    BackgroundColour = Colors.White;
            }
        }
        #endregion
        /// <summary>
        /// A color table for rendering bitmap in viewGraphics
        /// </summary>
        public IDictionary<int, Color> ColourTable
        {
            get
            {
                // Matches on the raw Value string. A null Value or any unlisted format returns
                // null, and the background helper then falls back to white.
                switch ((string)_outputFmtProp.Value)
                {
                    case "AutoCAD DXF (DXF)": //AcadDXF
                    case "Smart DWG (DWG)": //AutoCad
                        return ColourTables.AutoCad;
                    case "Microstation (DGN)":  // Microstation
                    case "Smart DGN (DGN)":  // SmartDgn
                    case "Smart DGN v8 (DG8)":  // SmartDgnV8
                        return ColourTables.MicrostationStd;
                    case "SmartSketch (IGR)":  //SmartSketch
                    case "Shape2d (SHA)":   //shape 2D
                        return ColourTables.Rad;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the fully expanded path to the backing sheet
        /// </summary>
        public string BackingSheet
        {
            // Returns the expanded path whether or not that file exists.
            get { return _templateFileProp.ExpandedValue; }
        }

        public string AutoCadUnits
        {
            // Value must be non-null because ToString is called on it directly.
            get { return _autoCadUnits.Value.ToString(); }
        }

        /// <summary>
        /// Background colour for the view
        /// </summary>
        public Color BackgroundColour
        {
            get
            {
                return _backgroundColour;
            }
            set
            {
                // The equality check stops repeated assignments of the same colour from raising
                // BackgroundColour and FallbackColour again.
                if (_backgroundColour != value)
                {
                    _backgroundColour = value;
                    OnPropertyChanged(() => BackgroundColour);
                    OnPropertyChanged(() => FallbackColour);
                }
            }
        }
        /// <summary>
        /// Fallback colour. This is the other basic colour: if background is black then fallback is white
        /// if background is white then fallback is black.
        /// </summary>
        public Color FallbackColour
        {
            get
            {
                // Spec says if background is "close to" black, then draw in white        
                if (!Color.AreClose(_backgroundColour, Colors.Black))
                    return Colors.Black;
                return Colors.White;
            }
        }
        public int SheetNumber
        {
            get { return _sheetNumber; }
            set
            {
                // There is no equality check, so every assignment raises SheetNumber, including
                // the 0 written when ActiveSheet becomes null.
                _sheetNumber = value;
                OnPropertyChanged(() => SheetNumber);
            }
        }
        /// <summary>
        /// ActiveSheet
        /// </summary>
        public Sheet ActiveSheet
        {
            get { return _activeSheet; }
            set
            {
                // The value is not checked against Sheets. A sheet that is not in the list gets
                // index -1, and the flags treat it like having no active sheet.
                _activeSheet = value;
                SheetNumber = _activeSheet != null ? _activeSheet.SheetNumber : 0;

                int lastSheetIndex = Sheets.Count - 1;
                // With no active sheet the index is -1. IsNextSheet is then true unless the list
                // is empty (last index -1), and IsPreviousSheet is false, as for the first sheet.
                int activeSheetIndex = Sheets.IndexOf(ActiveSheet);
                // Example: with three sheets and index 2 active, the last index 2 equals it, so
                // IsNextSheet is false, and IsPreviousSheet is true because 2 > 0.
                IsNextSheet = lastSheetIndex != activeSheetIndex;
                IsPreviousSheet = activeSheetIndex > 0;
                OnPropertyChanged(() => ActiveSheet);
            }
        }
        /// <summary>
        /// SheetCount
        /// </summary>
        public int SheetCount
        {
            get { return _sheetCount; }
            set
            {
                if (_sheetCount != value)
                {
                    // Rebuilding replaces every Sheet object, so ActiveSheet is reset to the new
                    // first sheet, or to null when the count is zero or negative and the loop adds
                    // nothing. Example: SheetCount = 3 adds headers made of Resources.Pod_Sheet
                    // followed by 1, 2 and 3. Sheet 1 becomes active, IsNextSheet is true and
                    // IsPreviousSheet is false.
                    Sheets.Clear();
                    _sheetCount = value;
                    for (int i = 1; i <= _sheetCount; i++)
                    {
                        Sheet sheet = new Sheet()
                        {
                            Header = Resources.Pod_Sheet + " " + i.ToString(),
                            SheetNumber = i                                             
                        };
                        Sheets.Add(sheet);
                    }
                    ActiveSheet = Sheets.FirstOrDefault();
                    OnPropertyChanged(() => SheetCount);
                }
            }
        }
        /// <summary>
        /// Sheets
        /// </summary>
        public ObservableCollection<Sheet> Sheets
        {
            get { return _sheets; }
            set
            {
                // Replacing the collection does not reset ActiveSheet or the navigation flags;
                // those are recomputed only when ActiveSheet is assigned.
                _sheets = value;
                OnPropertyChanged(() => Sheets);
            }
        }
        /// <summary>
        /// IsNextSheet
        /// </summary>
        public bool IsNextSheet
        {
            get { return _isNextSheet; }
            set
            {
                _isNextSheet = value;
                OnPropertyChanged(() => IsNextSheet);
            }
        }
        /// <summary>
        /// IsPreviousSheet
        /// </summary>
        public bool IsPreviousSheet
        {
            get { return _isPreviousSheet; }
            set
            {
                _isPreviousSheet = value;
                OnPropertyChanged(() => IsPreviousSheet);
            }
        }
        /// <summary>
        /// Empty override: a finished sample run changes nothing in this view model.
        /// </summary>
        protected override void IsogenUpdateComplete(SampleRunResults results)
        {
        }
    }
}
