using System.Data.SqlClient;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.ServerCode.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Social_Media
{
    /// <summary>
    ///     The base manager class for all social media managers
    /// </summary>
    public abstract class SocialMediaBaseManager : JobBaseManager<SocialMediaAccount>
    {
        /// <summary>
        /// Each manager gets its own clone, so Reset and Retry on one manager do not affect
        /// another.
        /// </summary>
        public SocialMediaConfigSettings SocialMediaConfigSettings { get; set; }
        /// <summary>
        /// App keys used to authenticate every post; set once when the manager is created.
        /// </summary>
        public SocialMediaApp SocialMediaApp { get; set; }

        /// <summary>
        ///     Protected constructor to ensure that only derived classes can create instances of this class.
        /// </summary>
        protected SocialMediaBaseManager()
        {
        }
    }
}
