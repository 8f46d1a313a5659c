namespace GalroLio.CorpServices.Feedback.WebServices.RI {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example/service", ConfigurationName="GalroLio.CorpServices.Feedback.WebServices.RI.ReportIssueSoap")]
    public interface ReportIssueSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool SubmitNotRegistered(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data);

        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> SubmitNotRegisteredAsync(string productID, string buildNumber, string userName, string userEmail, string message, bool postToForum, string data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitNotRegistered2Response SubmitNotRegistered2(SubmitNotRegistered2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered2", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitNotRegistered2Response> SubmitNotRegistered2Async(SubmitNotRegistered2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitNotRegistered3Response SubmitNotRegistered3(SubmitNotRegistered3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered3", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitNotRegistered3Response> SubmitNotRegistered3Async(SubmitNotRegistered3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered4", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitNotRegistered4Response SubmitNotRegistered4(SubmitNotRegistered4Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered4", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitNotRegistered4Response> SubmitNotRegistered4Async(SubmitNotRegistered4Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered5", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitNotRegistered5Response SubmitNotRegistered5(SubmitNotRegistered5Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegistered5", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitNotRegistered5Response> SubmitNotRegistered5Async(SubmitNotRegistered5Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegisterdS3Log", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool SubmitNotRegisterdS3Log(string alias, string buildNumber, string userName, string userEmail, string message, string serial, string licenseKey, string fileName);

        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegisterdS3Log", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> SubmitNotRegisterdS3LogAsync(string alias, string buildNumber, string userName, string userEmail, string message, string serial, string licenseKey, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegisteredAuto", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitNotRegisteredAutoResponse SubmitNotRegisteredAuto(SubmitNotRegisteredAutoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegisteredAuto", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitNotRegisteredAutoResponse> SubmitNotRegisteredAutoAsync(SubmitNotRegisteredAutoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegisteredAuto2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubmitNotRegisteredAuto2Response SubmitNotRegisteredAuto2(SubmitNotRegisteredAuto2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/SubmitNotRegisteredAuto2", ReplyAction="*")]
        System.Threading.Tasks.Task<SubmitNotRegisteredAuto2Response> SubmitNotRegisteredAuto2Async(SubmitNotRegisteredAuto2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/GetSupportSTS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetSupportSTS(string ticketID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/GetSupportSTS", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetSupportSTSAsync(string ticketID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/GetSupportSTS_Logs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetSupportSTS_Logs(string GUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/GetSupportSTS_Logs", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetSupportSTS_LogsAsync(string GUID);
    }
}
