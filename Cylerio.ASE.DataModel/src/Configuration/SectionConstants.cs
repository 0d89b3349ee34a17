/*
 * Holds two constant section-name strings, for smartphone and queue settings.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    public class SectionConstants
    {
        public const string SmartphoneSection = "SmartphoneConfigSettings";
        public const string QueueSection = "QueueSettings";
    }
}
