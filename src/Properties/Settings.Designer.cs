namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        ///   Address opened by Help > Forum. A placeholder: the product's support site is not known here.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.example.com/isogen-control-panel/forum")]
        public string ForumUrl {
            get {
                return ((string)(this["ForumUrl"]));
            }
        }
        
        /// <summary>
        ///   Units of the drawing setup tool: "mm" or "in".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mm")]
        public string DrawingUnits {
            get {
                return ((string)(this["DrawingUnits"]));
            }
            set {
                this["DrawingUnits"] = value;
            }
        }
    }
}
