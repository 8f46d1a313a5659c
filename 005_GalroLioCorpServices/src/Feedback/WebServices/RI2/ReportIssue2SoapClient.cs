namespace GalroLio.CorpServices.Feedback.WebServices.RI2 {
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.torbero.com/v2")]
    public class ReportIssueSendSupportEmailsSubmitRequest : ReportIssueSubmitBase {
    }




    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.torbero.com/v2")]
    public class ReportIssueGetSTSSubmitRequest : ReportIssueSubmitBase {
    }

    




    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ReportIssue2SoapClient : System.ServiceModel.ClientBase<ReportIssue2Soap>, ReportIssue2Soap {
        
        public ReportIssue2SoapClient(EndpointConfiguration endpointConfiguration) : 
                base(ReportIssue2SoapClient.GetBindingForEndpoint(endpointConfiguration), ReportIssue2SoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ReportIssue2SoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ReportIssue2SoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ReportIssue2SoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ReportIssue2SoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ReportIssue2SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ReportIssueSubmitResponse ReportIssue(ReportIssueSubmitRequest request) {
            return base.Channel.ReportIssue(request);
        }
        
        public System.Threading.Tasks.Task<ReportIssueSubmitResponse> ReportIssueAsync(ReportIssueSubmitRequest request) {
            return base.Channel.ReportIssueAsync(request);
        }
        
        public ReportIssueGetSTSSubmitResponse ReportIssueSTS(ReportIssueGetSTSSubmitRequest request) {
            return base.Channel.ReportIssueSTS(request);
        }
        
        public System.Threading.Tasks.Task<ReportIssueGetSTSSubmitResponse> ReportIssueSTSAsync(ReportIssueGetSTSSubmitRequest request) {
            return base.Channel.ReportIssueSTSAsync(request);
        }
        
        public ReportIssueSendSupportEmailsSubmitResponse ReportIssueEmail(ReportIssueSendSupportEmailsSubmitRequest request) {
            return base.Channel.ReportIssueEmail(request);
        }
        
        public System.Threading.Tasks.Task<ReportIssueSendSupportEmailsSubmitResponse> ReportIssueEmailAsync(ReportIssueSendSupportEmailsSubmitRequest request) {
            return base.Channel.ReportIssueEmailAsync(request);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }

        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ReportIssue2Soap)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            if ((endpointConfiguration == EndpointConfiguration.ReportIssue2Soap12)) {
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
            if ((endpointConfiguration == EndpointConfiguration.ReportIssue2Soap)) {
                return new System.ServiceModel.EndpointAddress("https://ws.rensalia.com/webservices/reportissue2.asmx");
            }
            if ((endpointConfiguration == EndpointConfiguration.ReportIssue2Soap12)) {
                return new System.ServiceModel.EndpointAddress("https://ws.rensalia.com/webservices/reportissue2.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        public enum EndpointConfiguration {
            
            ReportIssue2Soap,
            
            ReportIssue2Soap12,
        }
}
}
