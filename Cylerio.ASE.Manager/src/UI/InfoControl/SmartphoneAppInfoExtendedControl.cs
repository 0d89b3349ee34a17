/*
 * Shows one smartphone app's settings in a WinForms control that is read-only by default, with one
 * button that switches it between viewing and editing. A click in view mode unlocks the fields. A
 * click in edit mode queues a save on the thread pool, locks the fields and returns to view mode.
 * The save reads the field values on the UI thread through Invoke, builds a new SmartphoneApp and
 * hands it to the facade from the worker thread. Cancel and StopEdit reload the current app, which
 * drops unsaved edits. Callers set _isViewMode right next to each EnableControls call so the two
 * stay in step.
 */
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cylerio.CommonLibrary.Logging;
using System.Threading;
using Newtonsoft.Json;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    internal class SmartphoneAppInfoExtendedControl : SmartphoneAppInfoConfigControl, IEditable
    {
        /// <summary>
        /// Receives the rebuilt app in UpdateSmartphoneApp, and that call is made on a thread-pool
        /// thread rather than the UI thread.
        /// </summary>
        private readonly IFacade _facade;
        /// <summary>
        /// True means the control is in read-only view mode and false means fields are open for
        /// editing. It starts true to match the disabled controls set in the
        /// constructor.
        /// </summary>
        private bool _isViewMode = true;
        /// <summary>
        /// Locks every field at once so the control matches _isViewMode = true. Any error is logged
        /// and shown, with the inner exception's message added on a new line.
        /// </summary>
        public SmartphoneAppInfoExtendedControl(IFacade facade)
        {
            try
            {
                _facade = facade;
                this.btnCancel.Text = "Cancel";
                EnableControls(false);

            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
                string message = exc.Message;
                if (exc.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exc.InnerException.Message;
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Acts only while editing. It discards pending edits by reloading the current app, so
        /// calling it in view mode does nothing.
        /// </summary>
        public void StopEdit()
        {
            if (!_isViewMode)
            {
                EnableControls(false);
                LoadCurrentSmartphoneApp();
                _isViewMode = true;
            }
        }

        /// <summary>
        /// Replaces the app being shown and refills the fields. It leaves the edit mode unchanged.
        /// </summary>
        public void SetSmartphoneApp(SmartphoneApp smartphoneApp)
        {
            _currentSmartphoneApp = smartphoneApp;
            LoadCurrentSmartphoneApp();
        }

        protected override void ButtonEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (!_isViewMode)
                {
                    // The fields are locked at once, before the queued save finishes. Save
                    // failures are reported by ShowMessageBox on the worker, not by this catch
                    // block.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateSmartphoneApp));
                    EnableControls(false);
                    _isViewMode = true;
                }
                else
                {
                    this.EnableControls(true);
                    _isViewMode = false;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
                string message = exc.Message;
                if (exc.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exc.InnerException.Message;
                }
                MessageBox.Show(message, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Matches the WaitCallback signature so the method can be queued; the state argument is
        /// ignored.
        /// </summary>
        private void UpdateSmartphoneApp(object state)
        {
            UpdateSmartphoneApp();
        }

        private void UpdateSmartphoneApp()
        {
            try
            {
                // Invoke runs the lambda on the UI thread, because control values must be read
                // there. The worker thread blocks until the lambda returns the built app.
                var newSmartphoneApp = (SmartphoneApp)this.Invoke(new Func<SmartphoneApp>(() =>
                {
                // Only payload boxes that are not blank get an entry, keyed by the SmartphoneKind
                // name. For example, filling only the Android box gives a one-entry JSON object,
                // and leaving both blank serializes to "{}".
                var payloads = new Dictionary<string, string>();
                if (!string.IsNullOrWhiteSpace(textBoxAndroidPayload.Text))
                {
                    payloads[SmartphoneKind.Android.ToString()] = textBoxAndroidPayload.Text;
                }
                if (!string.IsNullOrWhiteSpace(textBoxIosPayload.Text))
                {
                    payloads[SmartphoneKind.Iphone.ToString()] = textBoxIosPayload.Text;
                }
                var json = JsonConvert.SerializeObject(payloads);
                // Id and Alias are copied from the current app, while every other value comes from
                // the fields and the certificate, password and Firebase properties.
                return new SmartphoneApp(_currentSmartphoneApp.Id,
                _currentSmartphoneApp.Alias, this.textBoxName.Text, this.checkBoxUseFCMIOS.Checked,
                this.CertificateBytes, this.textBoxIPhoneCertificate.Text, this.IPhonePassword,
                this.textBoxIPhoneTopic.Text, this.checkBoxIPhoneIsProduction.Checked, this.textBoxAndroidApiKey.Text,
                this.checkBoxUseFCM.Checked, this.textBoxUniqueAppName.Text, this.checkBoxGisEnabledAndroid.Checked, this.checkBoxGisEnabledIos.Checked, json, FirebaseConfig);
                }));
                _facade.UpdateSmartphoneApp(newSmartphoneApp);
            }
            catch (Exception exc)
            {
                // Marshals itself to the UI thread, because this catch runs on the worker.
                this.ShowMessageBox(exc);
            }
        }

        protected override void ButtonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Reloads before locking the fields so any edits the user typed are thrown away.
                LoadCurrentSmartphoneApp();
                EnableControls(false);
                _isViewMode = true;
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
                string message = exc.Message;
                if (exc.InnerException != null)
                {
                    message += Environment.NewLine;
                    message += exc.InnerException.Message;
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Does not change _isViewMode, so every caller sets it alongside this call. Cancel is
        /// visible only while editing, and the edit button's text changes between "OK" and
        /// "Edit..".
        /// </summary>
        private void EnableControls(bool bEnabled)
        {
            textBoxAndroidApiKey.Enabled = bEnabled;
            textBoxIPhoneCertificate.Enabled = bEnabled;
            textBoxExpirationDate.Enabled = bEnabled;
            textBoxIPhoneTopic.Enabled = bEnabled;
            textBoxUniqueAppName.Enabled = bEnabled;
            textBoxName.Enabled = bEnabled;
            buttonUploadCertificate.Enabled = bEnabled;
            buttonDeleteCertificate.Enabled = bEnabled;
            checkBoxGisEnabledAndroid.Enabled = bEnabled;
            checkBoxGisEnabledIos.Enabled = bEnabled;
            checkBoxIPhoneIsProduction.Enabled = bEnabled;
            checkBoxUseFCM.Enabled = bEnabled;
            checkBoxUseFCMIOS.Enabled = bEnabled;
            textBoxAndroidPayload.Enabled = bEnabled;
            textBoxIosPayload.Enabled = bEnabled;
            buttonDeleteFirebaseConfig.Enabled = bEnabled;
            buttonSelectFirebaseConfig.Enabled = bEnabled;
            textBoxFirebaseConfig.Enabled = bEnabled;
            btnCancel.Visible = bEnabled;
            btnEditSave.Text = bEnabled ? "OK" : "Edit..";
        }

        private void ShowMessageBox(Exception exc)
        {
            if (InvokeRequired)
            {
                // When called off the UI thread, the method re-enters itself through a synchronous
                // Invoke. The message box is then owned by this control.
                ExceptionDelegate del = new ExceptionDelegate(this.ShowMessageBox);
                this.Invoke(del, exc);
                return;
            }
            MessageBox.Show(this, exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
