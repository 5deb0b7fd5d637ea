namespace QUAVIREX.NFSe.Business.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://bhisshomologa.pbh.gov.br:443/bhiss-ws/nfse")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string NFSeAdmin_br_gov_pbh_bhiss_hnfse_NfseWSService {
            get {
                return ((string)(this["NFSeAdmin_br_gov_pbh_bhiss_hnfse_NfseWSService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://bhissdigital.pbh.gov.br:443/bhiss-ws/nfse")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string NFSeAdmin_br_gov_pbh_bhiss_nfse_NfseWSService {
            get {
                return ((string)(this["NFSeAdmin_br_gov_pbh_bhiss_nfse_NfseWSService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://bhisshomologa.pbh.gov.br:443/bhiss-ws/nfse")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string QUAVIREX_NFSe_Business_br_gov_pbh_bhisshomologa_NfseWSService {
            get {
                return ((string)(this["QUAVIREX_NFSe_Business_br_gov_pbh_bhisshomologa_NfseWSService"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://bhissdigital.pbh.gov.br:443/bhiss-ws/nfse")]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        public string QUAVIREX_NFSe_Business_br_gov_pbh_bhissdigital_NfseWSService {
            get {
                return ((string)(this["QUAVIREX_NFSe_Business_br_gov_pbh_bhissdigital_NfseWSService"]));
            }
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
