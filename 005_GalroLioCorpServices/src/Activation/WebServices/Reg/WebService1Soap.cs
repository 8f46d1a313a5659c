namespace GalroLio.CorpServices.Activation.WebServices.Reg {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example/service", ConfigurationName="GalroLio.CorpServices.Activation.WebServices.Reg.WebService1Soap")]
    public interface WebService1Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/RegisterProduct", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool RegisterProduct(string code);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/RegisterProduct", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> RegisterProductAsync(string code);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/RegisterProduct2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RegisterProduct2Response RegisterProduct2(RegisterProduct2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/RegisterProduct2", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterProduct2Response> RegisterProduct2Async(RegisterProduct2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/RegisterProduct3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RegisterProduct3Response RegisterProduct3(RegisterProduct3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/service/RegisterProduct3", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterProduct3Response> RegisterProduct3Async(RegisterProduct3Request request);
    }
}
