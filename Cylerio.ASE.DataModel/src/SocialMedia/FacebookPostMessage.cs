/*
 * Plain holder for a post's message, link, picture and description strings, with no behaviour.
 */
using Newtonsoft.Json;

namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class FacebookPostMessage
    {
        public string Message { get; set; }

        public string Link { get; set; }

        public string Picture { get; set; }

        public string Description { get; set; }
    }
}
