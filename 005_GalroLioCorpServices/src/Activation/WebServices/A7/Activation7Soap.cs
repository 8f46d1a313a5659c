namespace GalroLio.CorpServices.Activation.WebServices.A7 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/payment")]
    public enum LicenseTypes {
        
        Freeware,
        
        Trial,
        
        NFR,
        
        Commercial,
        
        NA,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example/payment", ConfigurationName="GalroLio.CorpServices.Activation.WebServices.A7.Activation7Soap")]
    public interface Activation7Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ActivateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseLicense))]
        ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ActivateLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestTrial", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseLicense))]
        RequestTrialResponse RequestTrial(RequestTrialRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestTrial", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestTrialResponse> RequestTrialAsync(RequestTrialRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreewareOp", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseLicense))]
        RequestFreewareOpResponse RequestFreewareOp(RequestFreewareOpRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreewareOp", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestFreewareOpResponse> RequestFreewareOpAsync(RequestFreewareOpRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreeware", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseLicense))]
        RequestFreewareResponse RequestFreeware(RequestFreewareRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/RequestFreeware", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestFreewareResponse> RequestFreewareAsync(RequestFreewareRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ReleaseLicenseActivation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseLicense))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="errorCode")]
        int ReleaseLicenseActivation(string code, string comment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/payment/ReleaseLicenseActivation", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="errorCode")]
        System.Threading.Tasks.Task<int> ReleaseLicenseActivationAsync(string code, string comment);
    }
}
