using System;
using System.Windows.Forms;
using Cylerio.ASE.Controls;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>
    /// The social media app control of Cylerio.ASE.Controls as the manager shows an app, as
    /// SmartphoneAppInfoExtendedControl does a smartphone app: Edit opens the fields, OK stores
    /// them through the facade, Cancel reloads the app.
    /// </summary>
    internal class SocialMediaAppInfoExtendedControl : SocialMediaAppInfoConfigControl, IEditable
    {
        private readonly IFacade _facade;
        private bool _isEditing;

        public SocialMediaAppInfoExtendedControl(IFacade facade)
        {
            _facade = facade;
            btnCancel.Text = "Cancel";
            EnableControls(false);
        }

        public void SetSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            _currentSocialMediaApp = socialMediaApp;
            LoadCurrentSocialMediaApp();
        }

        /// <summary>Leaving the edit from outside discards what was not stored.</summary>
        public void StopEdit()
        {
            if (_isEditing)
            {
                LoadCurrentSocialMediaApp();
                // Under Mono a box keeps typed text that its app did not take, so each reads it back.
                foreach (var control in EditControls)
                {
                    control.DataBindings[0].ReadValue();
                }
                EnableControls(false);
            }
        }

        protected override void ButtonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isEditing)
                {
                    SyncCurrentApp();
                    _currentSocialMediaApp = _facade.UpdateSocialMediaApp(_currentSocialMediaApp);
                }
                EnableControls(!_isEditing);
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
                MessageBox.Show(this, exc.Message, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void ButtonCancel_Click(object sender, EventArgs e)
        {
            StopEdit();
        }

        private Control[] EditControls => new Control[] { textBoxName, textBoxUniqueAppName, textBoxTwitterConsumerKey, textBoxTwitterConsumerSecret, textBoxFacebookApiKey, textBoxFacebookApiSecret };

        private void EnableControls(bool enabled)
        {
            foreach (var control in EditControls)
            {
                control.Enabled = enabled;
            }
            btnCancel.Visible = enabled;
            // The same button serves as Edit while viewing and OK while editing.
            btnEditSave.Text = enabled ? "OK" : "Edit..";
            _isEditing = enabled;
        }
    }
}
