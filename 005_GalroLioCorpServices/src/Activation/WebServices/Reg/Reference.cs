namespace GalroLio.CorpServices.Activation.WebServices.Reg {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterProduct2", WrapperNamespace="http://vendor.example/service", IsWrapped=true)]
    public class RegisterProduct2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=0)]
        public string code;
        
        public RegisterProduct2Request() {
        }
        
        public RegisterProduct2Request(string code) {
            this.code = code;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterProduct2Response", WrapperNamespace="http://vendor.example/service", IsWrapped=true)]
    public class RegisterProduct2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=0)]
        public bool RegisterProduct2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=1)]
        public string message;
        
        public RegisterProduct2Response() {
        }
        
        public RegisterProduct2Response(bool RegisterProduct2Result, string message) {
            this.RegisterProduct2Result = RegisterProduct2Result;
            this.message = message;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterProduct3", WrapperNamespace="http://vendor.example/service", IsWrapped=true)]
    public class RegisterProduct3Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=0)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=1)]
        public string info;
        
        public RegisterProduct3Request() {
        }
        
        public RegisterProduct3Request(string code, string info) {
            this.code = code;
            this.info = info;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterProduct3Response", WrapperNamespace="http://vendor.example/service", IsWrapped=true)]
    public class RegisterProduct3Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=0)]
        public bool RegisterProduct3Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://vendor.example/service", Order=1)]
        public string message;
        
        public RegisterProduct3Response() {
        }
        
        public RegisterProduct3Response(bool RegisterProduct3Result, string message) {
            this.RegisterProduct3Result = RegisterProduct3Result;
            this.message = message;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    public class WebService1SoapClient : System.ServiceModel.ClientBase<GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap>, GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap {
        
        public WebService1SoapClient(EndpointConfiguration endpointConfiguration) : 
                base(WebService1SoapClient.GetBindingForEndpoint(endpointConfiguration), WebService1SoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public WebService1SoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(WebService1SoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public WebService1SoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(WebService1SoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public WebService1SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool RegisterProduct(string code) {
            return base.Channel.RegisterProduct(code);
        }
        
        public System.Threading.Tasks.Task<bool> RegisterProductAsync(string code) {
            return base.Channel.RegisterProductAsync(code);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Response GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap.RegisterProduct2(GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Request request) {
            return base.Channel.RegisterProduct2(request);
        }
        
        public bool RegisterProduct2(string code, out string message) {
            GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Request inValue = new GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Request();
            inValue.code = code;
            GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Response retVal = ((GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap)(this)).RegisterProduct2(inValue);
            message = retVal.message;
            return retVal.RegisterProduct2Result;
        }
        
        public System.Threading.Tasks.Task<GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Response> RegisterProduct2Async(GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct2Request request) {
            return base.Channel.RegisterProduct2Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Response GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap.RegisterProduct3(GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Request request) {
            return base.Channel.RegisterProduct3(request);
        }
        
        public bool RegisterProduct3(string code, string info, out string message) {
            GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Request inValue = new GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Request();
            inValue.code = code;
            inValue.info = info;
            GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Response retVal = ((GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap)(this)).RegisterProduct3(inValue);
            message = retVal.message;
            return retVal.RegisterProduct3Result;
        }
        
        public System.Threading.Tasks.Task<GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Response> RegisterProduct3Async(GalroLio.CorpServices.Activation.WebServices.Reg.RegisterProduct3Request request) {
            return base.Channel.RegisterProduct3Async(request);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.WebService1Soap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.WebService1Soap12)) {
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
            if ((endpointConfiguration == EndpointConfiguration.WebService1Soap)) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/service/Registration.asmx");
            }
            if ((endpointConfiguration == EndpointConfiguration.WebService1Soap12)) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/service/Registration.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        public enum EndpointConfiguration {
            
            WebService1Soap,
            
            WebService1Soap12,
        }
    }
}
