namespace GalroLio.CorpServices.Activation.WebServices.A6 {
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System;
    
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LicenseInfo))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/")]
    public class BaseLicenseInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.Nullable<System.DateTime> createdDateField;
        
        private string productIDField;
        
        private string licenseXMLField;
        
        private LicenseTypes licenseTypeField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public System.Nullable<System.DateTime> CreatedDate {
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
        public string LicenseXML {
            get {
                return this.licenseXMLField;
            }
            set {
                this.licenseXMLField = value;
                this.RaisePropertyChanged("LicenseXML");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public LicenseTypes LicenseType {
            get {
                return this.licenseTypeField;
            }
            set {
                this.licenseTypeField = value;
                this.RaisePropertyChanged("LicenseType");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/")]
    public class LicenseInfo : BaseLicenseInfo {
        
        private string licenseKeyField;
        
        private System.Nullable<System.DateTime> expireDateField;
        
        private System.Nullable<System.DateTime> maintenanceExpireDateField;
        
        private int activationsGrantedField;
        
        private int activationsUsedField;
        
        private string featureSetField;
        
        private bool isTrialField;
        
        private string lastVersionAvailableField;
        
        private System.Nullable<System.DateTime> refundedDateField;
        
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
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public System.Nullable<System.DateTime> ExpireDate {
            get {
                return this.expireDateField;
            }
            set {
                this.expireDateField = value;
                this.RaisePropertyChanged("ExpireDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public System.Nullable<System.DateTime> MaintenanceExpireDate {
            get {
                return this.maintenanceExpireDateField;
            }
            set {
                this.maintenanceExpireDateField = value;
                this.RaisePropertyChanged("MaintenanceExpireDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int ActivationsGranted {
            get {
                return this.activationsGrantedField;
            }
            set {
                this.activationsGrantedField = value;
                this.RaisePropertyChanged("ActivationsGranted");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int ActivationsUsed {
            get {
                return this.activationsUsedField;
            }
            set {
                this.activationsUsedField = value;
                this.RaisePropertyChanged("ActivationsUsed");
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
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool IsTrial {
            get {
                return this.isTrialField;
            }
            set {
                this.isTrialField = value;
                this.RaisePropertyChanged("IsTrial");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string LastVersionAvailable {
            get {
                return this.lastVersionAvailableField;
            }
            set {
                this.lastVersionAvailableField = value;
                this.RaisePropertyChanged("LastVersionAvailable");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<System.DateTime> RefundedDate {
            get {
                return this.refundedDateField;
            }
            set {
                this.refundedDateField = value;
                this.RaisePropertyChanged("RefundedDate");
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateLicense", WrapperNamespace="http://vendor.example/", IsWrapped=true)]
    public class ActivateLicenseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=1)]
        public string info;
        
        public ActivateLicenseRequest() {
        }
        
        public ActivateLicenseRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivateLicenseResponse", WrapperNamespace="http://vendor.example/", IsWrapped=true)]
    public class ActivateLicenseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=0)]
        public LicenseInfo ActivateLicenseResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=1)]
        public int errorCode;
        
        public ActivateLicenseResponse() {
        }
        
        public ActivateLicenseResponse(LicenseInfo ActivateLicenseResult, int errorCode) {
            this.ActivateLicenseResult = ActivateLicenseResult;
            this.errorCode = errorCode;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestTrialLicense", WrapperNamespace="http://vendor.example/", IsWrapped=true)]
    public class RequestTrialLicenseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=1)]
        public string info;
        
        public RequestTrialLicenseRequest() {
        }
        
        public RequestTrialLicenseRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestTrialLicenseResponse", WrapperNamespace="http://vendor.example/", IsWrapped=true)]
    public class RequestTrialLicenseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=0)]
        public LicenseInfo RequestTrialLicenseResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=1)]
        public int errorCode;
        
        public RequestTrialLicenseResponse() {
        }
        
        public RequestTrialLicenseResponse(LicenseInfo RequestTrialLicenseResult, int errorCode) {
            this.RequestTrialLicenseResult = RequestTrialLicenseResult;
            this.errorCode = errorCode;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestFreewareLicense", WrapperNamespace="http://vendor.example/", IsWrapped=true)]
    public class RequestFreewareLicenseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=1)]
        public string info;
        
        public RequestFreewareLicenseRequest() {
        }
        
        public RequestFreewareLicenseRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestFreewareLicenseResponse", WrapperNamespace="http://vendor.example/", IsWrapped=true)]
    public class RequestFreewareLicenseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=0)]
        public BaseLicenseInfo RequestFreewareLicenseResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/", Order=1)]
        public int errorCode;
        
        public RequestFreewareLicenseResponse() {
        }
        
        public RequestFreewareLicenseResponse(BaseLicenseInfo RequestFreewareLicenseResult, int errorCode) {
            this.RequestFreewareLicenseResult = RequestFreewareLicenseResult;
            this.errorCode = errorCode;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
#if REPEATED_SOAP_BLOCK // a repeat of the Activation6Soap contract that A6/Activation6Soap.cs holds: kept out of the build
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example/", ConfigurationName="GalroLio.CorpServices.Activation.WebServices.A6.Activation6Soap")]
    public interface Activation6Soap {
        
        // CODEGEN: Generating message contract since the operation ActivateLicense is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ActivateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ReleaseLicenseActivation", ReplyAction="*")]
        int ReleaseLicenseActivation(string code, string comment);
        
        // CODEGEN: Generating message contract since the operation RequestTrialLicense is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestTrialLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestTrialLicenseResponse RequestTrialLicense(RequestTrialLicenseRequest request);
        
        // CODEGEN: Generating message contract since the operation RequestFreewareLicense is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestFreewareLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestFreewareLicenseResponse RequestFreewareLicense(RequestFreewareLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ActivateLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ReleaseLicenseActivation", ReplyAction="*")]
        System.Threading.Tasks.Task<int> ReleaseLicenseActivationAsync(string code, string comment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestTrialLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestTrialLicenseResponse> RequestTrialLicenseAsync(RequestTrialLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestFreewareLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestFreewareLicenseResponse> RequestFreewareLicenseAsync(RequestFreewareLicenseRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
#endif
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Activation6SoapClient : System.ServiceModel.ClientBase<Activation6Soap>, Activation6Soap {
        
        public enum EndpointConfiguration {
            
            Activation6Soap,
            
            Activation6Soap12,
        }
        
        public Activation6SoapClient(EndpointConfiguration endpointConfiguration) : 
                base(Activation6SoapClient.GetBindingForEndpoint(endpointConfiguration), Activation6SoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Activation6SoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(Activation6SoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Activation6SoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(Activation6SoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Activation6SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateLicenseResponse Activation6Soap.ActivateLicense(ActivateLicenseRequest request) {
            return base.Channel.ActivateLicense(request);
        }
        
        public LicenseInfo ActivateLicense(string code, string info, out int errorCode) {
            ActivateLicenseRequest inValue = new ActivateLicenseRequest();
            inValue.code = code;
            inValue.info = info;
            ActivateLicenseResponse retVal = ((Activation6Soap)(this)).ActivateLicense(inValue);
            errorCode = retVal.errorCode;
            return retVal.ActivateLicenseResult;
        }
        
        public System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request) {
            return base.Channel.ActivateLicenseAsync(request);
        }
        
        public int ReleaseLicenseActivation(string code, string comment) {
            return base.Channel.ReleaseLicenseActivation(code, comment);
        }
        
        public System.Threading.Tasks.Task<int> ReleaseLicenseActivationAsync(string code, string comment) {
            return base.Channel.ReleaseLicenseActivationAsync(code, comment);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestTrialLicenseResponse Activation6Soap.RequestTrialLicense(RequestTrialLicenseRequest request) {
            return base.Channel.RequestTrialLicense(request);
        }
        
        public LicenseInfo RequestTrialLicense(string code, string info, out int errorCode) {
            RequestTrialLicenseRequest inValue = new RequestTrialLicenseRequest();
            inValue.code = code;
            inValue.info = info;
            RequestTrialLicenseResponse retVal = ((Activation6Soap)(this)).RequestTrialLicense(inValue);
            errorCode = retVal.errorCode;
            return retVal.RequestTrialLicenseResult;
        }
        
        public System.Threading.Tasks.Task<RequestTrialLicenseResponse> RequestTrialLicenseAsync(RequestTrialLicenseRequest request) {
            return base.Channel.RequestTrialLicenseAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestFreewareLicenseResponse Activation6Soap.RequestFreewareLicense(RequestFreewareLicenseRequest request) {
            return base.Channel.RequestFreewareLicense(request);
        }
        
        public BaseLicenseInfo RequestFreewareLicense(string code, string info, out int errorCode) {
            RequestFreewareLicenseRequest inValue = new RequestFreewareLicenseRequest();
            inValue.code = code;
            inValue.info = info;
            RequestFreewareLicenseResponse retVal = ((Activation6Soap)(this)).RequestFreewareLicense(inValue);
            errorCode = retVal.errorCode;
            return retVal.RequestFreewareLicenseResult;
        }
        
        public System.Threading.Tasks.Task<RequestFreewareLicenseResponse> RequestFreewareLicenseAsync(RequestFreewareLicenseRequest request) {
            return base.Channel.RequestFreewareLicenseAsync(request);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.Activation6Soap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.Activation6Soap12)) {
                System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
                result.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpsTransportBindingElement httpsBindingElement = new System.ServiceModel.Channels.HttpsTransportBindingElement();
                httpsBindingElement.AllowCookies = true;
                httpsBindingElement.MaxBufferSize = int.MaxValue;
                httpsBindingElement.MaxReceivedMessageSize = 2147483647;
                result.Elements.Add(httpsBindingElement);
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.Activation6Soap)) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/payment/activation6.asmx");
            }
            if ((endpointConfiguration == EndpointConfiguration.Activation6Soap12)) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/payment/activation6.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
    }
}
