/*
 * Declares two user-scoped application settings, a boolean flag that defaults to false and a
 * string that defaults to empty, both read and written through one shared instance. Each property
 * reads and writes by string key through the ApplicationSettingsBase indexer, so a property's key
 * must match the name used in its attribute-driven default.
 */
namespace DirCleaner.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single instance so that settings access from different threads
        /// goes through a thread-safe wrapper.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool firstUse {
            get {
                // The unboxing cast needs a bool; before anything is saved, the attribute default
                // supplies False.
                return ((bool)(this["firstUse"]));
            }
            set {
                this["firstUse"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string tradeCode {
            get {
                return ((string)(this["tradeCode"]));
            }
            set {
                this["tradeCode"] = value;
            }
        }
    }
}
