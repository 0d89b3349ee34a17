/*
 * Immutable record of the per-channel counts for one site: email, SMS, smartphone and social-media
 * accounts. The site is identified by MsSiteId. Every value is fixed in the constructor and
 * exposed through read-only properties.
 */
namespace Cylerio.ASE.DataModel.DataObject
{
    public class SiteDeviceCount
    {
        private readonly int _msSiteId;

        private readonly int _emailCount;

        private readonly int _smsCount;

        private readonly int _smartphoneCount;

        private readonly int _socialMediaAccountCount;

        public int MsSiteId
        {
            get { return _msSiteId; }
        }

        public int EmailCount
        {
            get {
                return _emailCount;
            }
        }

        public int SmsCount
        {
            get {
                return _smsCount;
            }
        }

        public int SmartphoneCount
        {
            get {
                return _smartphoneCount;
            }
        }

        public int SocialMediaAccountCount
        {
            get {
                return _socialMediaAccountCount;
            }
        }

        /// <summary>
        /// The parameters follow the order site id, email, SMS, smartphone, social media. No value
        /// is checked, so negative counts are stored as given.
        /// </summary>
        public SiteDeviceCount(int msSiteId,
                int emailCount, int smsCount, int smartphoneCount, int socialMediaAccountCount)
        {
            _msSiteId = msSiteId;
            _socialMediaAccountCount = socialMediaAccountCount;
            _emailCount = emailCount;
            _smsCount = smsCount;
            _smartphoneCount = smartphoneCount;
        }
    }
}
