using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.CommunicationLibrary.Clients;
using Cylerio.ASE.Controls;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>
    /// The SMS account control of Cylerio.ASE.Controls as the manager shows an account, as
    /// SmartphoneAppInfoExtendedControl does an app: Edit opens the fields and the domain, OK stores
    /// them through the facade, Cancel reloads the account.
    /// </summary>
    internal class SmsAccountInfoExtendedControl : SmsAccountInfoConfigControl, IEditable
    {
        private readonly GuiInterfaceClient _facade;
        private bool _isEditing;

        public SmsAccountInfoExtendedControl(GuiInterfaceClient facade, bool isAliasVisible)
            : base(isAliasVisible)
        {
            _facade = facade;
            btnCancel.Text = "Cancel";
            EnableControls(false);
        }

        public void SetSmsAccount(ISmsAccount smsAccount, List<Domain> domainList)
        {
            _currentSmsAccount = smsAccount;
            _domainList = domainList;
            _domainId = smsAccount.DomainId;
            LoadCurrentSmsAccount();
        }

        /// <summary>Leaving the edit from outside discards what was not stored.</summary>
        public void StopEdit()
        {
            if (_isEditing)
            {
                LoadCurrentSmsAccount();
                EnableControls(false);
            }
        }

        protected override void ButtonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (_isEditing)
                {
                    UpdateSmsAccount();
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

        /// <summary>
        /// Stores the fields; an account moved to a domain becomes that domain's SMS account.
        /// </summary>
        private void UpdateSmsAccount()
        {
            var domainId = comboBoxDomain.SelectedValue as int?;
            if (domainId < 0)
            {
                domainId = null;
            }
            var provider = comboBoxInterface.SelectedItem as ProviderType? ?? ProviderType.Unknown;
            var smsAccount = _facade.UpdateSmsAccount(new SmsAccount(_currentSmsAccount.Id, textBoxName.Text, provider, textBoxParameters.Text, textBoxUserName.Text,
                textBoxPassword.Text, textBoxFrom.Text, textBoxMaxNumberOfSms.IntValue, numericTextBoxAlias.NullableIntValue, domainId));
            if (domainId.HasValue && domainId != _domainId)
            {
                _facade.SetSmsAccountToDomain(smsAccount.Id, _domainList.First(domain => domain.Id == domainId).MsgServerDomainId);
            }
            _currentSmsAccount = smsAccount;
            _domainId = domainId;
        }

        private void EnableControls(bool enabled)
        {
            foreach (var control in new Control[] { textBoxName, numericTextBoxAlias, comboBoxInterface, textBoxParameters, textBoxUserName, textBoxPassword, textBoxFrom, textBoxMaxNumberOfSms })
            {
                control.Enabled = enabled;
            }
            SetCurrentDomain(enabled);
            btnCancel.Visible = enabled;
            // The same button serves as Edit while viewing and OK while editing.
            btnEditSave.Text = enabled ? "OK" : "Edit..";
            _isEditing = enabled;
        }
    }
}
