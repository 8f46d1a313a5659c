/*
 * Carries the user's feedback form fields. FeedbackConfig adds machine, product, build and Mbs
 * details. Its user part can be filled by copying from a plain UserDefinedFeedbackConfig.
 */
using System;



namespace GalroLio.CorpServices.Feedback
{
	public class UserDefinedFeedbackConfig
	{
		public string UserName = String.Empty;
		public string Email = String.Empty;
		public string Text = String.Empty;
		public bool   AttachLogs;
		public bool   PostToForum;
		
		/// <summary>
		/// Copies the five user fields by assignment, so the target ends up referring to the same
		/// strings. A null target is ignored.
		/// </summary>
		public void CopyTo(UserDefinedFeedbackConfig otherInstance)
		{
			if (otherInstance == null)
				return;

			otherInstance.UserName = this.UserName;
			otherInstance.Email = this.Email;
			otherInstance.Text = this.Text;
			otherInstance.AttachLogs = this.AttachLogs;
			otherInstance.PostToForum = this.PostToForum;
		}
	}

	public class FeedbackConfig : UserDefinedFeedbackConfig
	{
		public string ComputerName;
		public string ProductId;
		public string ProductAlias;
		public string BuildNumber;

		// Mbs parameters
		public string Hid;
		public string ActivationKey;
		public GalroLio.CorpServices.Feedback.WebServices.RI2.MBSBuildType MbsBuildType;
		public Guid MbsOwnerId;
		public bool IsManaged;
		public string ManagedServiceEndpoint;
		
		public FeedbackConfig() {}

		/// <summary>
		/// With a null base, the user strings stay empty and the added fields keep their defaults.
		/// </summary>
		public FeedbackConfig(UserDefinedFeedbackConfig baseConfig)
		{
			if(baseConfig != null)
				baseConfig.CopyTo(this);
		}
	}
}
