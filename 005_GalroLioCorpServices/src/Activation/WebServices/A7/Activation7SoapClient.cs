namespace GalroLio.CorpServices.Activation.WebServices.A7 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestTrial", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class RequestTrialRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public string info;
        
        public RequestTrialRequest() {
        }
        
        public RequestTrialRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestTrialResponse", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class RequestTrialResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public TrialLicense RequestTrialResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public int errorCode;
        
        public RequestTrialResponse() {
        }
        
        public RequestTrialResponse(TrialLicense RequestTrialResult, int errorCode) {
            this.RequestTrialResult = RequestTrialResult;
            this.errorCode = errorCode;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestFreewareOp", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class RequestFreewareOpRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public string info;
        
        public RequestFreewareOpRequest() {
        }
        
        public RequestFreewareOpRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestFreewareOpResponse", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class RequestFreewareOpResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public FreewareLicense RequestFreewareOpResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public int errorCode;
        
        public RequestFreewareOpResponse() {
        }
        
        public RequestFreewareOpResponse(FreewareLicense RequestFreewareOpResult, int errorCode) {
            this.RequestFreewareOpResult = RequestFreewareOpResult;
            this.errorCode = errorCode;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestFreeware", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class RequestFreewareRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public string info;
        
        public RequestFreewareRequest() {
        }
        
        public RequestFreewareRequest(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RequestFreewareResponse", WrapperNamespace="http://www.vendor.example/payment", IsWrapped=true)]
    public class RequestFreewareResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=0)]
        public FreewareLicense RequestFreewareResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.vendor.example/payment", Order=1)]
        public int errorCode;
        
        public RequestFreewareResponse() {
        }
        
        public RequestFreewareResponse(FreewareLicense RequestFreewareResult, int errorCode) {
            this.RequestFreewareResult = RequestFreewareResult;
            this.errorCode = errorCode;
        }
#if REPEATED_SOAP_BLOCK // a repeat of the Activation7Soap contract that A7/Activation7Soap.cs holds: kept out of the build
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example/payment", ConfigurationName="GalroLio.CorpServices.Activation.WebServices.A7.Activation7Soap")]
    public interface Activation7Soap {
        
        // CODEGEN: Generating message contract since the operation ActivateLicense is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ActivateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request);
        
        // CODEGEN: Generating message contract since the operation RequestTrial is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestTrial", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestTrialResponse RequestTrial(RequestTrialRequest request);
        
        // CODEGEN: Generating message contract since the operation RequestFreewareOp is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreewareOp", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestFreewareOpResponse RequestFreewareOp(RequestFreewareOpRequest request);
        
        // CODEGEN: Generating message contract since the operation RequestFreeware is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreeware", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestFreewareResponse RequestFreeware(RequestFreewareRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ReleaseLicenseActivation", ReplyAction="*")]
        int ReleaseLicenseActivation(string code, string comment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ActivateLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestTrial", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestTrialResponse> RequestTrialAsync(RequestTrialRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreewareOp", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestFreewareOpResponse> RequestFreewareOpAsync(RequestFreewareOpRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreeware", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestFreewareResponse> RequestFreewareAsync(RequestFreewareRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ReleaseLicenseActivation", ReplyAction="*")]
        System.Threading.Tasks.Task<int> ReleaseLicenseActivationAsync(string code, string comment);
#endif
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Activation7SoapClient : System.ServiceModel.ClientBase<Activation7Soap>, Activation7Soap {
        
        public enum EndpointConfiguration {
            
            Activation7Soap,
        }
        
        public Activation7SoapClient() : 
                base(Activation7SoapClient.GetDefaultBinding(), Activation7SoapClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.Activation7Soap.ToString();
        }
        
        public Activation7SoapClient(EndpointConfiguration endpointConfiguration) : 
                base(Activation7SoapClient.GetBindingForEndpoint(endpointConfiguration), Activation7SoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Activation7SoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(Activation7SoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Activation7SoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(Activation7SoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Activation7SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActivateLicenseResponse Activation7Soap.ActivateLicense(ActivateLicenseRequest request) {
            return base.Channel.ActivateLicense(request);
        }
        
        public CommercialLicense ActivateLicense(string code, string info, out int errorCode) {
            ActivateLicenseRequest inValue = new ActivateLicenseRequest();
            inValue.code = code;
            inValue.info = info;
            ActivateLicenseResponse retVal = ((Activation7Soap)(this)).ActivateLicense(inValue);
            errorCode = retVal.errorCode;
            return retVal.ActivateLicenseResult;
        }
        
        public System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request) {
            return base.Channel.ActivateLicenseAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestTrialResponse Activation7Soap.RequestTrial(RequestTrialRequest request) {
            return base.Channel.RequestTrial(request);
        }
        
        public TrialLicense RequestTrial(string code, string info, out int errorCode) {
            RequestTrialRequest inValue = new RequestTrialRequest();
            inValue.code = code;
            inValue.info = info;
            RequestTrialResponse retVal = ((Activation7Soap)(this)).RequestTrial(inValue);
            errorCode = retVal.errorCode;
            return retVal.RequestTrialResult;
        }
        
        public System.Threading.Tasks.Task<RequestTrialResponse> RequestTrialAsync(RequestTrialRequest request) {
            return base.Channel.RequestTrialAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestFreewareOpResponse Activation7Soap.RequestFreewareOp(RequestFreewareOpRequest request) {
            return base.Channel.RequestFreewareOp(request);
        }
        
        public FreewareLicense RequestFreewareOp(string code, string info, out int errorCode) {
            RequestFreewareOpRequest inValue = new RequestFreewareOpRequest();
            inValue.code = code;
            inValue.info = info;
            RequestFreewareOpResponse retVal = ((Activation7Soap)(this)).RequestFreewareOp(inValue);
            errorCode = retVal.errorCode;
            return retVal.RequestFreewareOpResult;
        }
        
        public System.Threading.Tasks.Task<RequestFreewareOpResponse> RequestFreewareOpAsync(RequestFreewareOpRequest request) {
            return base.Channel.RequestFreewareOpAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RequestFreewareResponse Activation7Soap.RequestFreeware(RequestFreewareRequest request) {
            return base.Channel.RequestFreeware(request);
        }
        
        public FreewareLicense RequestFreeware(string code, string info, out int errorCode) {
            RequestFreewareRequest inValue = new RequestFreewareRequest();
            inValue.code = code;
            inValue.info = info;
            RequestFreewareResponse retVal = ((Activation7Soap)(this)).RequestFreeware(inValue);
            errorCode = retVal.errorCode;
            return retVal.RequestFreewareResult;
        }
        
        public System.Threading.Tasks.Task<RequestFreewareResponse> RequestFreewareAsync(RequestFreewareRequest request) {
            return base.Channel.RequestFreewareAsync(request);
        }
        
        public int ReleaseLicenseActivation(string code, string comment) {
            return base.Channel.ReleaseLicenseActivation(code, comment);
        }
        
        public System.Threading.Tasks.Task<int> ReleaseLicenseActivationAsync(string code, string comment) {
            return base.Channel.ReleaseLicenseActivationAsync(code, comment);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.Activation7Soap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.Activation7Soap)) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/payment/activation7.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return Activation7SoapClient.GetBindingForEndpoint(EndpointConfiguration.Activation7Soap);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return Activation7SoapClient.GetEndpointAddress(EndpointConfiguration.Activation7Soap);
        }
    }
}
