/*
 * A pick dialog that lists candidate ASE servers and, on OK, adds the selected ones to another
 * server's backup list. The constructor only stores the target server, the candidate list and a
 * delegate to SetBackupAseServers. The DoSomeWork override hands the candidates to
 * SetBackupAseServers, which moves to the UI thread if needed and binds them to the list box.
 * ButtonOk_Click then writes each selection into the target's BackupAseServers dictionary, keyed
 * by server Id and valued with a running order number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager.UI.PickForms
{
    public class BackupASEServerPickForm : PickForm
    {
        private readonly IAseServer currentAseServer;
        private readonly IList<AseServer> availableAseServers;
        /// <summary>
        /// Points back at SetBackupAseServers so that method can re-invoke itself on the UI thread
        /// when called from another thread.
        /// </summary>
        private readonly MyMethodDelegate aseServerDelegate;
        /// <summary>
        /// Set only by InitializeComponent, so it can be null and Dispose checks for that.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public IAseServer CurrentAseServer
        {
            get { return currentAseServer; }
        }

        public BackupASEServerPickForm(IFacade facade, IAseServer currentAseServer, IList<AseServer> availableAseServers)
            : base(facade)
        {
            try
            {
                aseServerDelegate = (SetBackupAseServers);
                this.currentAseServer = currentAseServer;
                this.availableAseServers = availableAseServers;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;
                if (ex.InnerException != null) { message += Environment.NewLine; message += ex.InnerException.Message; }

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        protected override void OnLoad(System.EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                Text = "Add available backup ASE servers";
                buttonOK.Text = "OK";
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;
                if (ex.InnerException != null) { message += Environment.NewLine; message += ex.InnerException.Message; }

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// The state argument is ignored; the InvokeRequired check in SetBackupAseServers covers
        /// this running off the UI thread.
        /// </summary>
        protected override void DoSomeWork(object state)
        {
            try
            {
                SetBackupAseServers(availableAseServers);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;
                if (ex.InnerException != null) { message += Environment.NewLine; message += ex.InnerException.Message; }

                MessageBox.Show(message, "Error retrieving available ASE servers", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        protected override void ButtonOk_Click(object sender, EventArgs e)
        {
            if (listBoxPickItems.SelectedItems.Count > 0)
            {
                // The dictionary is created here on first use so the Add below never runs against
                // null.
                if (currentAseServer.BackupAseServers == null)
                {
                    currentAseServer.BackupAseServers = new Dictionary<int, int>();
                }

                foreach (AseServer aseServer in listBoxPickItems.SelectedItems)
                {
                    // The order is one past the highest existing value, so each selection goes
                    // after the ones before it. For example, with values 1 and 2 the first new
                    // server gets 3 and the next gets 4; with an empty dictionary it starts at 1.
                    // Adding an Id that is already a key makes Dictionary.Add throw
                    // ArgumentException.
                    var order = currentAseServer.BackupAseServers.Count > 0 ? currentAseServer.BackupAseServers.Max(kvp => kvp.Value) + 1 : 1;
                    currentAseServer.BackupAseServers.Add(aseServer.Id, order);
                }
            }
            else
            {
                // An empty selection cancels the dialog; Close runs on both paths.
                DialogResult = DialogResult.Cancel;
            }
            
            Close();
        }


        private void SetBackupAseServers(IList<AseServer> aseServers)
        {
            // Invoke blocks until the UI thread has run the same method, and the return stops the
            // list from being bound a second time here.
            if (InvokeRequired)
            {
                Invoke(aseServerDelegate, new object[] { aseServers });
                return;
            }

            try
            {
                listBoxPickItems.Items.Clear();

                if (aseServers != null)
                {
                    // The list box shows ServerName and uses Id as the value; its items are the
                    // AseServer objects that ButtonOk_Click casts back.
                    listBoxPickItems.DataSource = aseServers;
                    listBoxPickItems.DisplayMember = "ServerName";
                    listBoxPickItems.ValueMember = "Id";

                    // The first server is preselected, so OK adds at least one server whenever the
                    // list is non-empty.
                    if (listBoxPickItems.Items.Count > 0) listBoxPickItems.SetSelected(0, true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                string message = ex.Message;
                if (ex.InnerException != null) { message += Environment.NewLine; message += ex.InnerException.Message; }

                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "BackupASEServerPickForm";
        }


        private delegate void MyMethodDelegate(IList<AseServer> aseServers);
    }
}
