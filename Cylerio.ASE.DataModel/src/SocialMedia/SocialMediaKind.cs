/*
 * Lists two social media kinds; Twitter is zero and so is the default.
 */
namespace Cylerio.ASE.DataModel.SocialMedia
{
    public enum SocialMediaKind
    {
        Twitter,
        Facebook
    }
}
