/*
 * Twitter access token and secret pair, stored as JSON in SocialMediaAccount.PostInformation.
 */
using Newtonsoft.Json;

namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class TwitterInformation
    {
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
    }
}
