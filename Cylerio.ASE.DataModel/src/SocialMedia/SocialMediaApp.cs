/*
 * Holds Twitter and Facebook API credentials and a unique app name for an IdNameObject. Each
 * setter raises NotifyPropertyChanged only when the value actually changes. XmlSerializer handles
 * conversion to and from XML, and Sync copies another instance's values through the same setters
 * so that only real changes notify.
 */
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class SocialMediaApp : IdNameObject
    {
        private string _twitterConsumerKey;
        private string _twitterConsumerSecret;
        private string _facebookApiKey;
        private string _facebookApiSecret;
        private string _uniqueAppName;

        /// <summary>
        /// These tags are the names passed to change notifications. UniqueAppName uses an inline
        /// literal instead.
        /// </summary>
        public const string TwitterConsumerKeyTag = "TwitterConsumerKey";
        public const string TwitterConsumerSecretTag = "TwitterConsumerSecret";
        public const string FacebookApiKeyTag = "FacebookApiKey";
        public const string FacebookApiSecretTag = "FacebookApiSecret";

        public string TwitterConsumerKey
        {
            get
            {
                return _twitterConsumerKey;
            }
            set
            {
                // String != compares values, so assigning an equal string raises no notification.
                if(_twitterConsumerKey != value)
                {
                    _twitterConsumerKey = value;
                    NotifyPropertyChanged(TwitterConsumerKeyTag);
                }
            }
        }

        public string TwitterConsumerSecret
        {
            get
            {
                return _twitterConsumerSecret;
            }
            set
            {
                if (_twitterConsumerSecret != value)
                {
                    _twitterConsumerSecret = value;
                    NotifyPropertyChanged(TwitterConsumerSecretTag);
                }
            }
        }

        public string FacebookApiKey
        {
            get
            {
                return _facebookApiKey;
            }
            set
            {
                if(_facebookApiKey != value)
                {
                    _facebookApiKey = value;
                    NotifyPropertyChanged(FacebookApiKeyTag);
                }
            }
        }

        public string FacebookApiSecret
        {
            get
            {
                return _facebookApiSecret;
            }
            set
            {
                if (_facebookApiSecret != value)
                {
                    _facebookApiSecret = value;
                    NotifyPropertyChanged(FacebookApiSecretTag);
                }
            }
        }

        public string UniqueAppName
        {
            get { return _uniqueAppName; }
            set
            {
                if (_uniqueAppName != value)
                {
                    _uniqueAppName = value;
                    NotifyPropertyChanged("UniqueAppName");
                }
            }
        }

        /// <summary>
        /// Values go through the setters, so each non-null argument raises a change notification
        /// during construction; a null argument raises none, because the field already starts as
        /// null.
        /// </summary>
        public SocialMediaApp(int id, string name, string twitterConsumerKey, string twitterConsumerSecret, string facebookApiKey, string facebookApiSecret,
            string uniqueAppName)
            : base(id, name)
        {
            TwitterConsumerKey = twitterConsumerKey;
            TwitterConsumerSecret = twitterConsumerSecret; 
            FacebookApiKey = facebookApiKey; 
            FacebookApiSecret = facebookApiSecret;
            UniqueAppName = uniqueAppName;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances when
        /// deserializing.
        /// </summary>
        public SocialMediaApp()
        { }

        public SocialMediaApp(int id)
            : base(id, null)
        { }

        #region Serialization

        /// <summary>
        /// Creates a new XmlSerializer on each call and writes the public read/write properties.
        /// Errors are logged and swallowed.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                XmlSerializer xsSubmit = new XmlSerializer(typeof(SocialMediaApp));

                xsSubmit.Serialize(xmlWriter, this);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Unlike SerializeObject, errors such as malformed XML are not caught here and reach the
        /// caller.
        /// </summary>
        public static SocialMediaApp Deserialize(XmlReader xmlReader)
        {
            XmlSerializer xsSubmit = new XmlSerializer(typeof(SocialMediaApp));

            return xsSubmit.Deserialize(xmlReader) as SocialMediaApp;
        }
        #endregion        

        /// <summary>
        /// Does nothing unless idObject is a SocialMediaApp. Id is not copied. Every other value
        /// goes through its setter, so only values that differ raise notifications.
        /// </summary>
        public override void Sync(IId_Object idObject)
        {
            SocialMediaApp socialMediaApp = idObject as SocialMediaApp;
            if (socialMediaApp == null)
            {
                return;
            }

            Name = socialMediaApp.Name;
            TwitterConsumerKey = socialMediaApp.TwitterConsumerKey;
            TwitterConsumerSecret = socialMediaApp.TwitterConsumerSecret;
            FacebookApiKey = socialMediaApp.FacebookApiKey;
            FacebookApiSecret = socialMediaApp.FacebookApiSecret;
            UniqueAppName = socialMediaApp.UniqueAppName;
        }
    }
}
