/*
 * Holds the settings for one smartphone app: an iPhone certificate with its name, password and
 * topic, a production flag, an Android key, FCM flags for Android and iOS, a unique app name, GIS
 * switches for each platform, payload text and a Firebase configuration. The id-only and
 * parameterless constructors turn both GIS switches on, while the full constructor takes them from
 * its arguments. Sync copies every setting, plus Name and Alias, from another instance.
 */
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.Smartphones
{
    /// <summary>
    /// Is a Unique id per client/institute. So all specific settings per client are saved per app. 
    /// For example: a unique IPhone Certificate, a unique AndroidApiKey etc.
    /// </summary>
    public class SmartphoneApp : Id_Alias_Object
    {
        public byte[] IPhoneCertificate { get; set; }
        public string IPhoneCertificateName { get; set; }
        public string IPhonePassword { get; set; }
        public string IPhoneTopic { get; set; }

        public bool IPhoneIsProduction { get; set; }
        public string AndroidApiKey { get; set; }

        public bool UseFCMLegacy { get; set; }
        public bool UseFcmIos { get; set; }

        public string UniqueAppName { get; set; }

        public bool GisEnabledAndroid { get; set; }
        public bool GisEnabledIos { get; set; }

        public string SmartphonePayLoads { get; set; }
        public string FirebaseConfig { get; set; }

        /// <summary>
        /// Arguments are not in property order. useFCMIOS comes fourth and sets UseFcmIos, useFCM
        /// sets UseFCMLegacy, and isProduction sets IPhoneIsProduction.
        /// </summary>
        public SmartphoneApp(int id, int? alias, string name, bool useFCMIOS, byte[] iPhoneCertificate, string iPhoneCertificateName, string iPhonePassword, string iPhoneTopic, bool isProduction, string androidApiKey, bool useFCM, string uniqueAppName, bool gisEnabledAndroid, bool gisEnabledIos, string smartphonePayLoads, string firebaseConfig)
            : base(id, alias, name)
        {
            IPhoneCertificate = iPhoneCertificate;
            IPhoneCertificateName = iPhoneCertificateName;
            IPhonePassword = iPhonePassword;
            IPhoneIsProduction = isProduction;
            IPhoneTopic = iPhoneTopic;
            AndroidApiKey = androidApiKey;
            UseFCMLegacy = useFCM;
            UniqueAppName = uniqueAppName;
            GisEnabledAndroid = gisEnabledAndroid;
            GisEnabledIos = gisEnabledIos;
            UseFcmIos = useFCMIOS;
            SmartphonePayLoads = smartphonePayLoads;
            FirebaseConfig = firebaseConfig;
        }

        /// <summary>
        /// When a new SmartphoneApp is created then use this constructor.
        /// </summary>
        public SmartphoneApp()
        {
            GisEnabledAndroid = true;
            GisEnabledIos = true;
        }

        /// <summary>
        /// Passes no alias or name to the base and, like the parameterless constructor, leaves GIS
        /// enabled on both platforms.
        /// </summary>
        public SmartphoneApp(int id)
            : base(id, null, null)
        {
            GisEnabledAndroid = true;
            GisEnabledIos = true;
        }

        /// <summary>
        /// Ignores anything that is not a SmartphoneApp and leaves Id unchanged. The certificate
        /// array is assigned by reference, so afterwards both instances share the same bytes.
        /// </summary>
        public override void Sync(IId_Object idObject)
        {
            var smartphoneApp = idObject as SmartphoneApp;

            if (smartphoneApp == null)
                return;

            Name = smartphoneApp.Name;
            Alias = smartphoneApp.Alias;
            IPhoneCertificate = smartphoneApp.IPhoneCertificate;
            IPhoneCertificateName = smartphoneApp.IPhoneCertificateName;
            IPhonePassword = smartphoneApp.IPhonePassword;
            IPhoneTopic = smartphoneApp.IPhoneTopic;
            IPhoneIsProduction = smartphoneApp.IPhoneIsProduction;
            AndroidApiKey = smartphoneApp.AndroidApiKey;
            UseFCMLegacy = smartphoneApp.UseFCMLegacy;
            UniqueAppName = smartphoneApp.UniqueAppName;
            GisEnabledAndroid = smartphoneApp.GisEnabledAndroid;
            GisEnabledIos = smartphoneApp.GisEnabledIos;
            UseFcmIos = smartphoneApp.UseFcmIos;
            SmartphonePayLoads = smartphoneApp.SmartphonePayLoads;
            FirebaseConfig = smartphoneApp.FirebaseConfig;
        }
    }
}
