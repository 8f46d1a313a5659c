namespace GalroLio.CorpServices.Promo.WebServices {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.vendor.example/", ConfigurationName="GalroLio.CorpServices.Promo.WebServices.promoSoap")]
    public interface promoSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineText", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPromoLineTextResponse GetPromoLineText(GetPromoLineTextRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineText", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPromoLineTextResponse> GetPromoLineTextAsync(GetPromoLineTextRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineTextV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPromoLineTextV2Response GetPromoLineTextV2(GetPromoLineTextV2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineTextV2", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPromoLineTextV2Response> GetPromoLineTextV2Async(GetPromoLineTextV2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineTextByPosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPromoLineTextByPositionResponse GetPromoLineTextByPosition(GetPromoLineTextByPositionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineTextByPosition", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPromoLineTextByPositionResponse> GetPromoLineTextByPositionAsync(GetPromoLineTextByPositionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineTextByPositionV2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPromoLineTextByPositionV2Response GetPromoLineTextByPositionV2(GetPromoLineTextByPositionV2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoLineTextByPositionV2", ReplyAction="*")]
        System.Threading.Tasks.Task<GetPromoLineTextByPositionV2Response> GetPromoLineTextByPositionV2Async(GetPromoLineTextByPositionV2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoXML", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetPromoXML();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/GetPromoXML", ReplyAction="*")]
        System.Threading.Tasks.Task<string> GetPromoXMLAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/PutPromoXML", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void PutPromoXML(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.vendor.example/PutPromoXML", ReplyAction="*")]
        System.Threading.Tasks.Task PutPromoXMLAsync(string xml);
    }
}
