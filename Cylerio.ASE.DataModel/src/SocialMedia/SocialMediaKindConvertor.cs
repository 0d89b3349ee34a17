/*
 * Converts SocialMediaKind to and from the names used in the XML Kind element.
 */
namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class SocialMediaKindConvertor
    {
        public static string ToString(SocialMediaKind kind)
        {
            switch (kind)
            {
                case SocialMediaKind.Twitter:
                    return "Twitter";
                case SocialMediaKind.Facebook:
                    return "Facebook";
            }
            // Any enum value other than Twitter or Facebook gives null.
            return null;
        }

        public static SocialMediaKind ToEnum(string kind)
        {
            // Lowercasing makes matching ignore case, so "FACEBOOK" maps to Facebook. Null input
            // throws on ToLower, and any other text throws ArgumentException.
            switch (kind.ToLower())
            {
                case "twitter":
                    return SocialMediaKind.Twitter;
                case "facebook":
                    return SocialMediaKind.Facebook;
            }

            throw new System.ArgumentException("Kind is invalid " + kind);
        }
    }
}
