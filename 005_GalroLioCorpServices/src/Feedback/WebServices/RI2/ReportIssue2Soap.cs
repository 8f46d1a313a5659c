namespace GalroLio.CorpServices.Feedback.WebServices.RI2 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://mbs.vendor.example/v2")]
    public enum MBSBuildType {
        
        NA,
        
        Desktop,
        
        WHS,
        
        Vail,
        
        Aurora,
        
        Mac,
        
        SqlServer,
        
        Exchange,
        
        SqlExchange,
        
        NetworkShares5,
        
        NetworkShares20,
        
        LinuxEc2SnapshotAgent,
        
        BareMetal,
        
        VMware,
        
        LinuxUbuntu12,
        
        LinuxUbuntu14,
        
        LinuxMac,
        
        Box,
        
        CommonWindowsBuild,
        
        LinuxRedHat7,
        
        LinuxRedHat6,
        
        ADBridge,
        
        Dedup,
        
        AndroidOnlineAccess,
        
        IOSOnlineAccess,
        
        Drive,
        
        Enterprise,
        
        Server,
        
        Synology370,
        
        Synologyx64,
        
        Qnapx64,
        
        QnapARMx31,
        
        QnapARMx41,
        
        Synology6281,
        
        SynologyDSM52_370,
        
        SynologyDSM52_x64,
        
        LinuxRedHat5,
        
        LinuxDebian7,
        
        Ultimate,
        
        RemoteAssistant,
        
        CBLRA,
        
        RMMAgent,
        
        DesktopIBB,
        
        QuickRestore,
        
        DeepInstinct,
        
        RMMAgentMac,
        
        RMMAgentLinuxDeb,
        
        RMMAgentLinuxRpm,
        
        NetworkDiscovery,
        
        MacArm,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://mbs.vendor.example/v2", ConfigurationName="GalroLio.CorpServices.Feedback.WevServices.RI2.ReportIssue2Soap")]
    public interface ReportIssue2Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://mbs.vendor.example/v2/ReportIssue", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReportIssueSubmitBase))]
        ReportIssueSubmitResponse ReportIssue(ReportIssueSubmitRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://mbs.vendor.example/v2/ReportIssue", ReplyAction="*")]
        System.Threading.Tasks.Task<ReportIssueSubmitResponse> ReportIssueAsync(ReportIssueSubmitRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://mbs.vendor.example/v2/ReportIssueSTS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReportIssueSubmitBase))]
        ReportIssueGetSTSSubmitResponse ReportIssueSTS(ReportIssueGetSTSSubmitRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://mbs.vendor.example/v2/ReportIssueSTS", ReplyAction="*")]
        System.Threading.Tasks.Task<ReportIssueGetSTSSubmitResponse> ReportIssueSTSAsync(ReportIssueGetSTSSubmitRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://mbs.vendor.example/v2/ReportIssueEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReportIssueSubmitBase))]
        ReportIssueSendSupportEmailsSubmitResponse ReportIssueEmail(ReportIssueSendSupportEmailsSubmitRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://mbs.vendor.example/v2/ReportIssueEmail", ReplyAction="*")]
        System.Threading.Tasks.Task<ReportIssueSendSupportEmailsSubmitResponse> ReportIssueEmailAsync(ReportIssueSendSupportEmailsSubmitRequest request);
    }
}
