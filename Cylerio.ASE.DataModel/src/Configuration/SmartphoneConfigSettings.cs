/*
 * Holds smartphone sending settings, each with a default, on top of the retry settings inherited
 * from TrySettings, and copies them into an independent instance with Clone.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    /// <summary>
    /// Smartphone push settings: the retry settings, limits on location history and failed pushes,
    /// the iPhone queue size, the payload defaults and the silent push interval.
    /// </summary>
    public class SmartphoneConfigSettings : TrySettings
    {
        public int MaxNumberOfLocationHistory { get; set; } = 100;

        public int MaxNumberOfFails { get; set; } = 10;

        public int ExpirationTime { get; set; } = 365;

        public int ActiveOutputQueueSizeIphone { get; set; } = 1000;

        public int SilentPushInterval { get; set; } = 0;

        public bool DefaultBadgeEnabled { get; set; } = true;

        public bool DefaultSoundEnabled { get; set; } = true;

        /// <summary>
        /// The only setting here without an initializer, so it is false unless set.
        /// </summary>
        public bool Http2Enabled { get; set; }

        /// <summary>
        /// Copies each property by hand, the inherited retry settings included; a property added
        /// later must be added here too, or the copy gets its default instead of the current value.
        /// </summary>
        public SmartphoneConfigSettings Clone()
        {
            return new SmartphoneConfigSettings
            {
                InitialSleepTime = InitialSleepTime,
                MaxSleepTime = MaxSleepTime,
                MaxNumOfTries = MaxNumOfTries,
                MaxNumberOfLocationHistory = MaxNumberOfLocationHistory,
                MaxNumberOfFails = MaxNumberOfFails,
                ExpirationTime = ExpirationTime,
                ActiveOutputQueueSizeIphone = ActiveOutputQueueSizeIphone,
                SilentPushInterval = SilentPushInterval,
                DefaultBadgeEnabled = DefaultBadgeEnabled,
                DefaultSoundEnabled = DefaultSoundEnabled,
                Http2Enabled = Http2Enabled
            };
        }
    }
}
