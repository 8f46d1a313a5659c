namespace GalroLio.CorpServices.Feedback.WebServices.RI {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    public class ReportIssueSoapClient : System.ServiceModel.ClientBase<ReportIssueSoap>, ReportIssueSoap {
        
        public ReportIssueSoapClient(EndpointConfiguration endpointConfiguration) : 
                base(ReportIssueSoapClient.GetBindingForEndpoint(endpointConfiguration), ReportIssueSoapClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ReportIssueSoapClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ReportIssueSoapClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ReportIssueSoapClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ReportIssueSoapClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public ReportIssueSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool SubmitNotRegistered(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data) {
            return this.Channel.SubmitNotRegistered(productID, buildNumber, userName, userEmail, message, postToForum, data);
        }
        
        public System.Threading.Tasks.Task<bool> SubmitNotRegisteredAsync(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data) {
            return this.Channel.SubmitNotRegisteredAsync(productID, buildNumber, userName, userEmail, message, postToForum, data);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitNotRegistered2Response ReportIssueSoap.SubmitNotRegistered2(SubmitNotRegistered2Request request) {
            return this.Channel.SubmitNotRegistered2(request);
        }
        
        public bool SubmitNotRegistered2(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, out int supportCaseID) {
            SubmitNotRegistered2Request request = new SubmitNotRegistered2Request {
                productID = productID,
                buildNumber = buildNumber,
                userName = userName,
                userEmail = userEmail,
                message = message,
                postToForum = postToForum,
                data = data
            };
            SubmitNotRegistered2Response response = ((ReportIssueSoap)this).SubmitNotRegistered2(request);
            supportCaseID = response.supportCaseID;
            return response.SubmitNotRegistered2Result;
        }
        
        public System.Threading.Tasks.Task<SubmitNotRegistered2Response> SubmitNotRegistered2Async(SubmitNotRegistered2Request request) {
            return this.Channel.SubmitNotRegistered2Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitNotRegistered3Response ReportIssueSoap.SubmitNotRegistered3(SubmitNotRegistered3Request request) {
            return this.Channel.SubmitNotRegistered3(request);
        }
        
        public bool SubmitNotRegistered3(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, out int supportCaseID) {
            SubmitNotRegistered3Request request = new SubmitNotRegistered3Request {
                productID = productID,
                buildNumber = buildNumber,
                userName = userName,
                userEmail = userEmail,
                message = message,
                postToForum = postToForum,
                data = data,
                serial = serial
            };
            SubmitNotRegistered3Response response = ((ReportIssueSoap)this).SubmitNotRegistered3(request);
            supportCaseID = response.supportCaseID;
            return response.SubmitNotRegistered3Result;
        }
        
        public System.Threading.Tasks.Task<SubmitNotRegistered3Response> SubmitNotRegistered3Async(SubmitNotRegistered3Request request) {
            return this.Channel.SubmitNotRegistered3Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitNotRegistered4Response ReportIssueSoap.SubmitNotRegistered4(SubmitNotRegistered4Request request) {
            return this.Channel.SubmitNotRegistered4(request);
        }
        
        public bool SubmitNotRegistered4(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, string licenseKey, out int supportCaseID) {
            SubmitNotRegistered4Request request = new SubmitNotRegistered4Request {
                productID = productID,
                buildNumber = buildNumber,
                userName = userName,
                userEmail = userEmail,
                message = message,
                postToForum = postToForum,
                data = data,
                serial = serial,
                licenseKey = licenseKey
            };
            SubmitNotRegistered4Response response = ((ReportIssueSoap)this).SubmitNotRegistered4(request);
            supportCaseID = response.supportCaseID;
            return response.SubmitNotRegistered4Result;
        }
        
        public System.Threading.Tasks.Task<SubmitNotRegistered4Response> SubmitNotRegistered4Async(SubmitNotRegistered4Request request) {
            return this.Channel.SubmitNotRegistered4Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitNotRegistered5Response ReportIssueSoap.SubmitNotRegistered5(SubmitNotRegistered5Request request) {
            return this.Channel.SubmitNotRegistered5(request);
        }
        
        public bool SubmitNotRegistered5(string @alias, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, string licenseKey, out int supportCaseID) {
            SubmitNotRegistered5Request request = new SubmitNotRegistered5Request {
                @alias = @alias,
                buildNumber = buildNumber,
                userName = userName,
                userEmail = userEmail,
                message = message,
                postToForum = postToForum,
                data = data,
                serial = serial,
                licenseKey = licenseKey
            };
            SubmitNotRegistered5Response response = ((ReportIssueSoap)this).SubmitNotRegistered5(request);
            supportCaseID = response.supportCaseID;
            return response.SubmitNotRegistered5Result;
        }
        
        public System.Threading.Tasks.Task<SubmitNotRegistered5Response> SubmitNotRegistered5Async(SubmitNotRegistered5Request request) {
            return this.Channel.SubmitNotRegistered5Async(request);
        }
        
        public bool SubmitNotRegisterdS3Log(string @alias, string buildNumber, string userName, string userEmail, string message, string serial, string licenseKey, string fileName) {
            return this.Channel.SubmitNotRegisterdS3Log(@alias, buildNumber, userName, userEmail, message, serial, licenseKey, fileName);
        }
        
        public System.Threading.Tasks.Task<bool> SubmitNotRegisterdS3LogAsync(string @alias, string buildNumber, string userName, string userEmail, string message, string serial, string licenseKey, string fileName) {
            return this.Channel.SubmitNotRegisterdS3LogAsync(@alias, buildNumber, userName, userEmail, message, serial, licenseKey, fileName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitNotRegisteredAutoResponse ReportIssueSoap.SubmitNotRegisteredAuto(SubmitNotRegisteredAutoRequest request) {
            return this.Channel.SubmitNotRegisteredAuto(request);
        }
        
        public bool SubmitNotRegisteredAuto(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, out int supportCaseID) {
            SubmitNotRegisteredAutoRequest request = new SubmitNotRegisteredAutoRequest {
                productID = productID,
                buildNumber = buildNumber,
                userName = userName,
                userEmail = userEmail,
                message = message,
                postToForum = postToForum,
                data = data,
                serial = serial
            };
            SubmitNotRegisteredAutoResponse response = ((ReportIssueSoap)this).SubmitNotRegisteredAuto(request);
            supportCaseID = response.supportCaseID;
            return response.SubmitNotRegisteredAutoResult;
        }
        
        public System.Threading.Tasks.Task<SubmitNotRegisteredAutoResponse> SubmitNotRegisteredAutoAsync(SubmitNotRegisteredAutoRequest request) {
            return this.Channel.SubmitNotRegisteredAutoAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubmitNotRegisteredAuto2Response ReportIssueSoap.SubmitNotRegisteredAuto2(SubmitNotRegisteredAuto2Request request) {
            return this.Channel.SubmitNotRegisteredAuto2(request);
        }
        
        public bool SubmitNotRegisteredAuto2(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, string licenseKey, out int supportCaseID) {
            SubmitNotRegisteredAuto2Request request = new SubmitNotRegisteredAuto2Request {
                productID = productID,
                buildNumber = buildNumber,
                userName = userName,
                userEmail = userEmail,
                message = message,
                postToForum = postToForum,
                data = data,
                serial = serial,
                licenseKey = licenseKey
            };
            SubmitNotRegisteredAuto2Response response = ((ReportIssueSoap)this).SubmitNotRegisteredAuto2(request);
            supportCaseID = response.supportCaseID;
            return response.SubmitNotRegisteredAuto2Result;
        }
        
        public System.Threading.Tasks.Task<SubmitNotRegisteredAuto2Response> SubmitNotRegisteredAuto2Async(SubmitNotRegisteredAuto2Request request) {
            return this.Channel.SubmitNotRegisteredAuto2Async(request);
        }
        
        public string GetSupportSTS(string ticketID) {
            return this.Channel.GetSupportSTS(ticketID);
        }
        
        public System.Threading.Tasks.Task<string> GetSupportSTSAsync(string ticketID) {
            return this.Channel.GetSupportSTSAsync(ticketID);
        }
        
        public string GetSupportSTS_Logs(string GUID) {
            return this.Channel.GetSupportSTS_Logs(GUID);
        }
        
        public System.Threading.Tasks.Task<string> GetSupportSTS_LogsAsync(string GUID) {
            return this.Channel.GetSupportSTS_LogsAsync(GUID);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)this).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)this).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if (endpointConfiguration == EndpointConfiguration.ReportIssueSoap) {
                System.ServiceModel.BasicHttpBinding binding = new System.ServiceModel.BasicHttpBinding();
                binding.MaxBufferSize = int.MaxValue;
                binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.AllowCookies = true;
                binding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return binding;
            }
            if (endpointConfiguration == EndpointConfiguration.ReportIssueSoap12) {
                System.ServiceModel.Channels.CustomBinding binding = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
                binding.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpsTransportBindingElement httpsBindingElement = new System.ServiceModel.Channels.HttpsTransportBindingElement();
                httpsBindingElement.AllowCookies = true;
                httpsBindingElement.MaxBufferSize = int.MaxValue;
                httpsBindingElement.MaxReceivedMessageSize = int.MaxValue;
                binding.Elements.Add(httpsBindingElement);
                return binding;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if (endpointConfiguration == EndpointConfiguration.ReportIssueSoap) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/service/reportissue.asmx");
            }
            if (endpointConfiguration == EndpointConfiguration.ReportIssueSoap12) {
                return new System.ServiceModel.EndpointAddress("https://www.vendor.example/service/reportissue.asmx");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        public enum EndpointConfiguration {
            
            ReportIssueSoap,
            
            ReportIssueSoap12,
        }
    }
#if REPEATED_SOAP_BLOCK // repeats of the SubmitNotRegistered* messages that RI/Reportissue1_ws.cs holds as message contracts: kept out of the build
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered2Request {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string productID;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string buildNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string userEmail;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string message;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool postToForum;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string data;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered2Response {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool SubmitNotRegistered2Result;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int supportCaseID;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered3Request {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string productID;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string buildNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string userEmail;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string message;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool postToForum;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string data;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string serial;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered3Response {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool SubmitNotRegistered3Result;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int supportCaseID;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered4Request {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string productID;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string buildNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string userEmail;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string message;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool postToForum;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string data;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string serial;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string licenseKey;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered4Response {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool SubmitNotRegistered4Result;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int supportCaseID;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered5Request {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string alias;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string buildNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string userEmail;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string message;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool postToForum;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string data;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string serial;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string licenseKey;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegistered5Response {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool SubmitNotRegistered5Result;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int supportCaseID;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegisteredAutoRequest {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string productID;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string buildNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string userEmail;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string message;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool postToForum;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string data;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string serial;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegisteredAutoResponse {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool SubmitNotRegisteredAutoResult;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int supportCaseID;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegisteredAuto2Request {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string productID;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string buildNumber;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string userName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string userEmail;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string message;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool postToForum;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string data;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string serial;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string licenseKey;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class SubmitNotRegisteredAuto2Response {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool SubmitNotRegisteredAuto2Result;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int supportCaseID;
    }
#endif
}
