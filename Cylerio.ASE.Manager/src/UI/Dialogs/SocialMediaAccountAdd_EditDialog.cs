/*
 * Edits one SocialMediaAccount in a FieldsDialog, the same way the smartphone dialog edits a
 * smartphone. The constructor adds a control for each property, SocialMediaAppList binds the app
 * drop-down, and CurrentSocialMediaAccount copies values between the account and the controls. The
 * app list has to be bound before the account is set, since the setter selects the app by looking
 * up its name in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.SocialMedia;

namespace Cylerio.ASE.Manager.UI
{
    /// <summary>Adds a social media account of one of the apps, or edits one.</summary>
    public class SocialMediaAccountAdd_EditDialog : FieldsDialog
    {
        private readonly TextBox _uniqueIdentifier;
        private readonly TextBox _description;
        private readonly ComboBox _kind;
        private readonly TextBox _postInformation;
        private readonly ComboBox _app;
        private readonly TextBox _countryCode;
        private readonly TextBox _languageCode;
        /// <summary>
        /// A new account is stamped with the local time at which the dialog was built. An account
        /// passed in through CurrentSocialMediaAccount replaces this object and keeps its own
        /// creation time.
        /// </summary>
        private SocialMediaAccount _account = new SocialMediaAccount { CreationDateTime = DateTime.Now };

        public SocialMediaAccountAdd_EditDialog()
        {
            Text = "Social media account";
            _uniqueIdentifier = AddField("Unique identifier");
            _description = AddField("Description");
            // A drop-down list of every SocialMediaKind value, so the cast of SelectedItem in the
            // getter always yields an enum value.
            _kind = AddField("Kind", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DataSource = Enum.GetValues(typeof(SocialMediaKind)) });
            _postInformation = AddField("Post information");
            _app = AddField("Social media app", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" });
            _countryCode = AddField("Country code");
            _languageCode = AddField("Language code");
        }

        public List<SocialMediaApp> SocialMediaAppList
        {
            set { _app.DataSource = value; }
        }

        /// <summary>The account shown; reading it gives it the values of the fields.</summary>
        public SocialMediaAccount CurrentSocialMediaAccount
        {
            get
            {
                _account.UniqueIdentifier = _uniqueIdentifier.Text;
                _account.Description = _description.Text;
                _account.Kind = (SocialMediaKind)_kind.SelectedItem;
                _account.PostInformation = _postInformation.Text;
                // If no app is selected, the account's app name becomes null.
                _account.SocialMediaAppName = (_app.SelectedItem as SocialMediaApp)?.UniqueAppName;
                _account.CountryCode = _countryCode.Text;
                _account.LanguageCode = _languageCode.Text;
                return _account;
            }
            set
            {
                _account = value;
                _uniqueIdentifier.Text = value.UniqueIdentifier;
                _description.Text = value.Description;
                _kind.SelectedItem = value.Kind;
                _postInformation.Text = value.PostInformation;
                // Only the app's name is stored on the account, so the matching SocialMediaApp is
                // found by UniqueAppName in the bound list. If nothing matches or no list is
                // bound, no app is selected.
                _app.SelectedItem = ((IEnumerable<SocialMediaApp>)_app.DataSource)?.FirstOrDefault(app => app.UniqueAppName == value.SocialMediaAppName);
                _countryCode.Text = value.CountryCode;
                _languageCode.Text = value.LanguageCode;
            }
        }
    }
}
