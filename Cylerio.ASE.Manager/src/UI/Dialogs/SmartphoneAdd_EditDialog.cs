/*
 * Edits one Smartphone in a FieldsDialog. The constructor adds a control for each property through
 * AddField, SmartphoneAppList binds the app drop-down, and CurrentSmartphone copies values between
 * the object and the controls in either direction. Bind the app list before setting
 * CurrentSmartphone, because the setter finds the app to select in the drop-down's data source;
 * with no list bound, no app is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.SocialMedia;

namespace Cylerio.ASE.Manager.UI.Dialogs
{
    /// <summary>Adds a smartphone of one of the apps, or edits one.</summary>
    public class SmartphoneAdd_EditDialog : FieldsDialog
    {
        private readonly TextBox _uniqueIdentifier;
        private readonly TextBox _description;
        private readonly ComboBox _kind;
        private readonly TextBox _pushId;
        private readonly ComboBox _app;
        private readonly TextBox _countryCode;
        private readonly TextBox _languageCode;
        /// <summary>
        /// Starts as a new Smartphone, so reading CurrentSmartphone before any set fills a fresh
        /// object from the fields. After a set, the getter writes into the object the caller passed
        /// in.
        /// </summary>
        private Smartphone _smartphone = new Smartphone();

        public SmartphoneAdd_EditDialog()
        {
            Text = "Smartphone";
            _uniqueIdentifier = AddField("Unique identifier");
            _description = AddField("Description");
            // Lists every SmartphoneKind value and allows no free text, so the getter's cast of
            // SelectedItem always gets an enum value.
            _kind = AddField("Kind", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DataSource = Enum.GetValues(typeof(SmartphoneKind)) });
            _pushId = AddField("Push id");
            _app = AddField("Smartphone app", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" });
            _countryCode = AddField("Country code");
            _languageCode = AddField("Language code");
        }

        public List<SmartphoneApp> SmartphoneAppList
        {
            set { _app.DataSource = value; }
        }

        /// <summary>The smartphone shown; reading it gives it the values of the fields.</summary>
        public Smartphone CurrentSmartphone
        {
            get
            {
                _smartphone.UniqueIdentifier = _uniqueIdentifier.Text;
                _smartphone.Description = _description.Text;
                _smartphone.Kind = (SmartphoneKind)_kind.SelectedItem;
                _smartphone.PushId = _pushId.Text;
                // With no app selected, the stored app name is null.
                _smartphone.SmartphoneAppName = (_app.SelectedItem as SmartphoneApp)?.UniqueAppName;
                _smartphone.CountryCode = _countryCode.Text;
                _smartphone.LanguageCode = _languageCode.Text;
                return _smartphone;
            }
            set
            {
                _smartphone = value;
                _uniqueIdentifier.Text = value.UniqueIdentifier;
                _description.Text = value.Description;
                _kind.SelectedItem = value.Kind;
                _pushId.Text = value.PushId;
                // The smartphone holds only the app's name, so the matching SmartphoneApp in the
                // bound list is found by UniqueAppName. No match, or no list bound, selects
                // nothing.
                _app.SelectedItem = ((IEnumerable<SmartphoneApp>)_app.DataSource)?.FirstOrDefault(app => app.UniqueAppName == value.SmartphoneAppName);
                _countryCode.Text = value.CountryCode;
                _languageCode.Text = value.LanguageCode;
            }
        }
    }
}
