namespace GalroLio.CorpServices.Feedback.WebServices.RI
{
    using System.Xml.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered2", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public string productID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public string buildNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=2)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=3)]
        public string userEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=4)]
        public string message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=5)]
        public bool postToForum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=6)]
        public string data;
        
        public SubmitNotRegistered2Request() {
        }
        
        public SubmitNotRegistered2Request(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data) {
            this.productID = productID;
            this.buildNumber = buildNumber;
            this.userName = userName;
            this.userEmail = userEmail;
            this.message = message;
            this.postToForum = postToForum;
            this.data = data;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered2Response", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public bool SubmitNotRegistered2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public int supportCaseID;
        
        public SubmitNotRegistered2Response() {
        }
        
        public SubmitNotRegistered2Response(bool SubmitNotRegistered2Result, int supportCaseID) {
            this.SubmitNotRegistered2Result = SubmitNotRegistered2Result;
            this.supportCaseID = supportCaseID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered3", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered3Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public string productID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public string buildNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=2)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=3)]
        public string userEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=4)]
        public string message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=5)]
        public bool postToForum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=6)]
        public string data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=7)]
        public string serial;
        
        public SubmitNotRegistered3Request() {
        }
        
        public SubmitNotRegistered3Request(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial) {
            this.productID = productID;
            this.buildNumber = buildNumber;
            this.userName = userName;
            this.userEmail = userEmail;
            this.message = message;
            this.postToForum = postToForum;
            this.data = data;
            this.serial = serial;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered3Response", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered3Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public bool SubmitNotRegistered3Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public int supportCaseID;
        
        public SubmitNotRegistered3Response() {
        }
        
        public SubmitNotRegistered3Response(bool SubmitNotRegistered3Result, int supportCaseID) {
            this.SubmitNotRegistered3Result = SubmitNotRegistered3Result;
            this.supportCaseID = supportCaseID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered4", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered4Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public string productID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public string buildNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=2)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=3)]
        public string userEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=4)]
        public string message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=5)]
        public bool postToForum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=6)]
        public string data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=7)]
        public string serial;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=8)]
        public string licenseKey;
        
        public SubmitNotRegistered4Request() {
        }
        
        public SubmitNotRegistered4Request(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, string licenseKey) {
            this.productID = productID;
            this.buildNumber = buildNumber;
            this.userName = userName;
            this.userEmail = userEmail;
            this.message = message;
            this.postToForum = postToForum;
            this.data = data;
            this.serial = serial;
            this.licenseKey = licenseKey;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered4Response", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered4Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public bool SubmitNotRegistered4Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public int supportCaseID;
        
        public SubmitNotRegistered4Response() {
        }
        
        public SubmitNotRegistered4Response(bool SubmitNotRegistered4Result, int supportCaseID) {
            this.SubmitNotRegistered4Result = SubmitNotRegistered4Result;
            this.supportCaseID = supportCaseID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered5", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered5Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public string alias;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public string buildNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=2)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=3)]
        public string userEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=4)]
        public string message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=5)]
        public bool postToForum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=6)]
        public string data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=7)]
        public string serial;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=8)]
        public string licenseKey;
        
        public SubmitNotRegistered5Request() {
        }
        
        public SubmitNotRegistered5Request(string alias, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, string licenseKey) {
            this.alias = alias;
            this.buildNumber = buildNumber;
            this.userName = userName;
            this.userEmail = userEmail;
            this.message = message;
            this.postToForum = postToForum;
            this.data = data;
            this.serial = serial;
            this.licenseKey = licenseKey;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegistered5Response", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegistered5Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public bool SubmitNotRegistered5Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public int supportCaseID;
        
        public SubmitNotRegistered5Response() {
        }
        
        public SubmitNotRegistered5Response(bool SubmitNotRegistered5Result, int supportCaseID) {
            this.SubmitNotRegistered5Result = SubmitNotRegistered5Result;
            this.supportCaseID = supportCaseID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegisteredAuto", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegisteredAutoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public string productID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public string buildNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=2)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=3)]
        public string userEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=4)]
        public string message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=5)]
        public bool postToForum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=6)]
        public string data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=7)]
        public string serial;
        
        public SubmitNotRegisteredAutoRequest() {
        }
        
        public SubmitNotRegisteredAutoRequest(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial) {
            this.productID = productID;
            this.buildNumber = buildNumber;
            this.userName = userName;
            this.userEmail = userEmail;
            this.message = message;
            this.postToForum = postToForum;
            this.data = data;
            this.serial = serial;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegisteredAutoResponse", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegisteredAutoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public bool SubmitNotRegisteredAutoResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public int supportCaseID;
        
        public SubmitNotRegisteredAutoResponse() {
        }
        
        public SubmitNotRegisteredAutoResponse(bool SubmitNotRegisteredAutoResult, int supportCaseID) {
            this.SubmitNotRegisteredAutoResult = SubmitNotRegisteredAutoResult;
            this.supportCaseID = supportCaseID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegisteredAuto2", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegisteredAuto2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public string productID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public string buildNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=2)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=3)]
        public string userEmail;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=4)]
        public string message;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=5)]
        public bool postToForum;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=6)]
        public string data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=7)]
        public string serial;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=8)]
        public string licenseKey;
        
        public SubmitNotRegisteredAuto2Request() {
        }
        
        public SubmitNotRegisteredAuto2Request(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data, string serial, string licenseKey) {
            this.productID = productID;
            this.buildNumber = buildNumber;
            this.userName = userName;
            this.userEmail = userEmail;
            this.message = message;
            this.postToForum = postToForum;
            this.data = data;
            this.serial = serial;
            this.licenseKey = licenseKey;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitNotRegisteredAuto2Response", WrapperNamespace="http://torbero.com/service", IsWrapped=true)]
    public class SubmitNotRegisteredAuto2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=0)]
        public bool SubmitNotRegisteredAuto2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://torbero.com/service", Order=1)]
        public int supportCaseID;
        
        public SubmitNotRegisteredAuto2Response() {
        }
        
        public SubmitNotRegisteredAuto2Response(bool SubmitNotRegisteredAuto2Result, int supportCaseID) {
            this.SubmitNotRegisteredAuto2Result = SubmitNotRegisteredAuto2Result;
            this.supportCaseID = supportCaseID;
        }
    }
}
