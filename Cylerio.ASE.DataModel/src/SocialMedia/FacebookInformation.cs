/*
 * Facebook page id and access token, stored as JSON in SocialMediaAccount.PostInformation.
 */
namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class FacebookInformation
    {
        public string PageId { get; set; }
        public string PageAccessToken { get; set; }
    }
}
