namespace GalroLio.CorpServices.Feedback.WebServices.RI2 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.backupvendor.example/v2")]
    public class ReportIssueSubmitRequest : ReportIssueSubmitBase {
        
        private string dataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
                this.RaisePropertyChanged("Data");
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReportIssueSendSupportEmailsSubmitRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReportIssueGetSTSSubmitRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReportIssueSubmitRequest))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.backupvendor.example/v2")]
    public class ReportIssueSubmitBase : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string serviceNameField;
        
        private System.Guid ownerIDField;
        
        private string userEmailField;
        
        private string userNameField;
        
        private string userFirstNameField;
        
        private string userLastNameField;
        
        private string productIDField;
        
        private string messageField;
        
        private bool backupAutoField;
        
        private int supportCaseIdField;
        
        private string computerNameField;
        
        private MBSBuildType buildTypeField;
        
        private string hIDField;
        
        private string buildVersionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ServiceName {
            get {
                return this.serviceNameField;
            }
            set {
                this.serviceNameField = value;
                this.RaisePropertyChanged("ServiceName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Guid OwnerID {
            get {
                return this.ownerIDField;
            }
            set {
                this.ownerIDField = value;
                this.RaisePropertyChanged("OwnerID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string UserEmail {
            get {
                return this.userEmailField;
            }
            set {
                this.userEmailField = value;
                this.RaisePropertyChanged("UserEmail");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
                this.RaisePropertyChanged("UserName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string UserFirstName {
            get {
                return this.userFirstNameField;
            }
            set {
                this.userFirstNameField = value;
                this.RaisePropertyChanged("UserFirstName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string UserLastName {
            get {
                return this.userLastNameField;
            }
            set {
                this.userLastNameField = value;
                this.RaisePropertyChanged("UserLastName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ProductID {
            get {
                return this.productIDField;
            }
            set {
                this.productIDField = value;
                this.RaisePropertyChanged("ProductID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
                this.RaisePropertyChanged("Message");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool BackupAuto {
            get {
                return this.backupAutoField;
            }
            set {
                this.backupAutoField = value;
                this.RaisePropertyChanged("BackupAuto");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int SupportCaseId {
            get {
                return this.supportCaseIdField;
            }
            set {
                this.supportCaseIdField = value;
                this.RaisePropertyChanged("SupportCaseId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string ComputerName {
            get {
                return this.computerNameField;
            }
            set {
                this.computerNameField = value;
                this.RaisePropertyChanged("ComputerName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public MBSBuildType BuildType {
            get {
                return this.buildTypeField;
            }
            set {
                this.buildTypeField = value;
                this.RaisePropertyChanged("BuildType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string HID {
            get {
                return this.hIDField;
            }
            set {
                this.hIDField = value;
                this.RaisePropertyChanged("HID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string BuildVersion {
            get {
                return this.buildVersionField;
            }
            set {
                this.buildVersionField = value;
                this.RaisePropertyChanged("BuildVersion");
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
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.backupvendor.example/v2")]
    public class ReportIssueSendSupportEmailsSubmitResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool resultField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
                this.RaisePropertyChanged("Result");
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
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.backupvendor.example/v2")]
    public class S3TemporaryAccessResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime expireDateField;
        
        private string tempAccessKeyField;
        
        private string tempSecretKeyField;
        
        private string tokenField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime ExpireDate {
            get {
                return this.expireDateField;
            }
            set {
                this.expireDateField = value;
                this.RaisePropertyChanged("ExpireDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string TempAccessKey {
            get {
                return this.tempAccessKeyField;
            }
            set {
                this.tempAccessKeyField = value;
                this.RaisePropertyChanged("TempAccessKey");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string TempSecretKey {
            get {
                return this.tempSecretKeyField;
            }
            set {
                this.tempSecretKeyField = value;
                this.RaisePropertyChanged("TempSecretKey");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Token {
            get {
                return this.tokenField;
            }
            set {
                this.tokenField = value;
                this.RaisePropertyChanged("Token");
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
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.backupvendor.example/v2")]
    public class ReportIssueGetSTSSubmitResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool resultField;

        private S3TemporaryAccessResponse accessField;

        private string filePathField;

        private int supportCaseIdField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
                this.RaisePropertyChanged("Result");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public S3TemporaryAccessResponse Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
                this.RaisePropertyChanged("Access");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string FilePath {
            get {
                return this.filePathField;
            }
            set {
                this.filePathField = value;
                this.RaisePropertyChanged("FilePath");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int SupportCaseId {
            get {
                return supportCaseIdField;
            }
            set {
                supportCaseIdField = value;
                this.RaisePropertyChanged("SupportCaseId");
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
}
