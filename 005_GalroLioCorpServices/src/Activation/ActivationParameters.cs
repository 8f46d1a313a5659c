/*
 * Holds the inputs and outputs of an activation as plain settable properties.
 * GetOfflineActivationParameters turns an ActivationParameters into the smaller offline shape by
 * copying the five values the two classes share, so an offline request can be built from an online
 * one without entering them again.
 */
using System;

namespace GalroLio.CorpServices.Activation
{
    public class OfflineActivationParameters
    {
        public string Email { get; set; }
        public string ActivationKey { get; set; }
        public string ProductId { get; set; }
        public string TrialActivationCode { get; set; }
        public bool IsFreeware { get; set; }
        public string SourceAlias { get; set; }
    }

    public class ActivationParameters
    {
        public string Email { get; set; }
        public string ProductId { get; set; }
        public string Features { get; set; }
        public bool ShowThanksForActivation { get; set; }

        public string OutMessage { get; set; }
        public DateTime? OutExpireDate { get; set; }
        public string TrialActivationCode { get; set; }
        public bool IsFreeware { get; set; }
        public string SourceAlias { get; set; }

        /// <summary>
        /// Features, ShowThanksForActivation and the Out values are not carried over. ActivationKey
        /// is left null for the caller to fill in.
        /// </summary>
        public OfflineActivationParameters GetOfflineActivationParameters()
        {
            return new OfflineActivationParameters()
            {
                Email = this.Email,
                ProductId = this.ProductId,
                TrialActivationCode = this.TrialActivationCode,
                IsFreeware = this.IsFreeware,
                SourceAlias = this.SourceAlias
            };
        }
    }
}
