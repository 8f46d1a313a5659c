namespace GalroLio.CorpServices.Activation.WebServices.A7 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/payment")]
    public class CommercialLicense : BaseLicense {
        
        private string licenseKeyField;
        
        private int activationsGrantedField;
        
        private int activationsUsedField;
        
        private System.Nullable<System.DateTime> expireDateField;
        
        private System.Nullable<System.DateTime> refundedDateField;
        
        private string featureSetField;
        
        private System.Nullable<System.DateTime> maintenanceExpiresDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string LicenseKey {
            get {
                return this.licenseKeyField;
            }
            set {
                this.licenseKeyField = value;
                this.RaisePropertyChanged("LicenseKey");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int ActivationsGranted {
            get {
                return this.activationsGrantedField;
            }
            set {
                this.activationsGrantedField = value;
                this.RaisePropertyChanged("ActivationsGranted");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int ActivationsUsed {
            get {
                return this.activationsUsedField;
            }
            set {
                this.activationsUsedField = value;
                this.RaisePropertyChanged("ActivationsUsed");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<System.DateTime> ExpireDate {
            get {
                return this.expireDateField;
            }
            set {
                this.expireDateField = value;
                this.RaisePropertyChanged("ExpireDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<System.DateTime> RefundedDate {
            get {
                return this.refundedDateField;
            }
            set {
                this.refundedDateField = value;
                this.RaisePropertyChanged("RefundedDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string FeatureSet {
            get {
                return this.featureSetField;
            }
            set {
                this.featureSetField = value;
                this.RaisePropertyChanged("FeatureSet");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public System.Nullable<System.DateTime> MaintenanceExpiresDate {
            get {
                return this.maintenanceExpiresDateField;
            }
            set {
                this.maintenanceExpiresDateField = value;
                this.RaisePropertyChanged("MaintenanceExpiresDate");
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FreewareLicense))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TrialLicense))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CommercialLicense))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/payment")]
    public class BaseLicense : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime createdDateField;
        
        private string productIDField;
        
        private string productVersionField;
        
        private string emailField;
        
        private string licenseXMLField;
        
        private LicenseTypes typeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
                this.RaisePropertyChanged("CreatedDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ProductID {
            get {
                return this.productIDField;
            }
            set {
                this.productIDField = value;
                this.RaisePropertyChanged("ProductID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ProductVersion {
            get {
                return this.productVersionField;
            }
            set {
                this.productVersionField = value;
                this.RaisePropertyChanged("ProductVersion");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
                this.RaisePropertyChanged("Email");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string LicenseXML {
            get {
                return this.licenseXMLField;
            }
            set {
                this.licenseXMLField = value;
                this.RaisePropertyChanged("LicenseXML");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public LicenseTypes Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/payment")]
    public class FreewareLicense : BaseLicense {
        
        private string activationCodeField;
        
        private string featureSetField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ActivationCode {
            get {
                return this.activationCodeField;
            }
            set {
                this.activationCodeField = value;
                this.RaisePropertyChanged("ActivationCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string FeatureSet {
            get {
                return this.featureSetField;
            }
            set {
                this.featureSetField = value;
                this.RaisePropertyChanged("FeatureSet");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/payment")]
    public class TrialLicense : BaseLicense {
        
        private string activationCodeField;
        
        private System.DateTime expireDateField;
        
        private string featureSetField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ActivationCode {
            get {
                return this.activationCodeField;
            }
            set {
                this.activationCodeField = value;
                this.RaisePropertyChanged("ActivationCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime ExpireDate {
            get {
                return this.expireDateField;
            }
            set {
                this.expireDateField = value;
                this.RaisePropertyChanged("ExpireDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string FeatureSet {
            get {
                return this.featureSetField;
            }
            set {
                this.featureSetField = value;
                this.RaisePropertyChanged("FeatureSet");
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateLicense", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class ActivateLicenseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public string info;
        
        public ActivateLicenseRequest() {
        }
        
        public ActivateLicenseRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateLicenseResponse", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class ActivateLicenseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public GalroLio.CorpServices.Activation.WebServices.A7.CommercialLicense ActivateLicenseResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public int errorCode;
        
        public ActivateLicenseResponse() {
        }
        
        public ActivateLicenseResponse(GalroLio.CorpServices.Activation.WebServices.A7.CommercialLicense ActivateLicenseResult, int errorCode) {
            this.ActivateLicenseResult = ActivateLicenseResult;
            this.errorCode = errorCode;
        }
    }
}
