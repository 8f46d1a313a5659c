/*
 * Holds the extra e-mail addresses and the flags that choose which recipient groups receive
 * feedback, and packs them as Base64 text. The constructor sets the custom and superadmin flags
 * from whether their arrays have entries. The two flags for support and provider start false.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;



namespace GalroLio.CorpServices.Feedback
{
    [Obfuscation(Exclude = true)]
    [DataContract]
    public class AdditionalRecipients
    {
        [DataMember]
        public string[] CustomEmails { get; set; }
        
        [DataMember]
        public string[] SuperadminEmails { get; set; }
        
        [DataMember]
        public bool SendToSupport { get; set; }
        
        [DataMember]
        public bool SendToProvider { get; set; }
        
        [DataMember]
        public bool SendToCustomEmail { get; set; }
        
        [DataMember]
        public bool SendToSuperAdmin { get; set; }

        public AdditionalRecipients(string[] customEmails = null, string[] superadminEmails = null)
        {
			CustomEmails = customEmails; 
			// A null or empty array gives false, so passing new string[0] has the same effect as
			// passing nothing.
			SendToCustomEmail = CustomEmails != null && CustomEmails.Length > 0;
			 
			SuperadminEmails = superadminEmails;
			SendToSuperAdmin = SuperadminEmails != null && SuperadminEmails.Length > 0;
        }

        public string GetAsBase64()
        {
	        // All six DataMember properties are written as JSON, including null arrays and false
	        // flags.
	        var ser = new DataContractJsonSerializer(typeof(AdditionalRecipients));
	        byte[] data;

	        using (var ms = new MemoryStream())
	        {
				ser.WriteObject(ms, this);
				ms.Position = 0;
		        data = ms.ToArray();
	        }
	        
	        // The Base64 text wraps the JSON bytes, so a reader must decode Base64 first and then
	        // deserialize AdditionalRecipients.
	        return Convert.ToBase64String(data);
        }
    }
}
