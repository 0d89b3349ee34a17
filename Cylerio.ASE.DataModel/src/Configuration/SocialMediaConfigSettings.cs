/*
 * Adds a Clone method to the retry settings inherited from TrySettings. Only the three limits are
 * copied; the clone's try counter and current sleep time start from their field initialisers.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    public class SocialMediaConfigSettings : TrySettings
    {
        public SocialMediaConfigSettings Clone()
        {
            var result = new SocialMediaConfigSettings
                         {
                             InitialSleepTime = InitialSleepTime,
                             MaxSleepTime = MaxSleepTime,
                             MaxNumOfTries = MaxNumOfTries,
                         };
            return result;
        }
    }
}
