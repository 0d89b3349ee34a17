/*
 * Holds an MS site id with flags for the channels a site has; it has no behaviour.
 */
using Cylerio.ASE.DataModel.Communication;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	public class SiteInfo
	{
		public int MsSiteId;
		public bool HasEmail;
		public bool HasMSEmail;
		public bool HasMSNewsletter;
		public bool HasSms;
		public bool HasSmartphone;
		public bool HasSocialMedia;
	}
}
