namespace GalroLio.CorpServices.Activation.WebServices.A6 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vendor.example/")]
    public enum LicenseTypes {
        
        Freeware,
        
        Trial,
        
        NFR,
        
        Commercial,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example/", ConfigurationName="GalroLio.CorpServices.Activation.WebServices.A6.Activation6Soap")]
    public interface Activation6Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ActivateLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ActivateLicenseResponse ActivateLicense(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ActivateLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<ActivateLicenseResponse> ActivateLicenseAsync(ActivateLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ReleaseLicenseActivation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="errorCode")]
        int ReleaseLicenseActivation(string code, string comment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/ReleaseLicenseActivation", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="errorCode")]
        System.Threading.Tasks.Task<int> ReleaseLicenseActivationAsync(string code, string comment);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestTrialLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestTrialLicenseResponse RequestTrialLicense(RequestTrialLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestTrialLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestTrialLicenseResponse> RequestTrialLicenseAsync(RequestTrialLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestFreewareLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RequestFreewareLicenseResponse RequestFreewareLicense(RequestFreewareLicenseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/RequestFreewareLicense", ReplyAction="*")]
        System.Threading.Tasks.Task<RequestFreewareLicenseResponse> RequestFreewareLicenseAsync(RequestFreewareLicenseRequest request);
    }
}
