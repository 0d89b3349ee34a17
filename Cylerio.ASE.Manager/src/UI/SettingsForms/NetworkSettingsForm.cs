/*
 * A dialog for editing authentication and proxy settings. On load it fetches all configuration
 * settings from the facade on a thread-pool thread and keeps the network section in a working
 * object, creating an empty one if none is stored. It then marshals to the UI thread to bind the
 * text boxes to that object. The check boxes are copied into it by hand in
 * CheckBox_CheckedChanged, which also decides which inputs are enabled. Closing with OK puts the
 * working object back into the settings and saves them through the facade on another pool thread;
 * any other close drops the edits.
 */
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
	/// <summary>
	/// A form where the configuration server's network settings can be modified.
	/// </summary>
	public class NetworkSettingsForm : Form
	{
		/// <summary>
		/// Used both to fetch the settings in LoadSettings and to store them in SaveChanges.
		/// </summary>
		private readonly IFacade facade;
		/// <summary>
		/// The full settings fetched at load; null until LoadSettings assigns it. FormClosing
		/// replaces its network section before SaveChanges sends the whole object back.
		/// </summary>
		private ConfigurationSettings configurationSettings;
		/// <summary>
		/// The working object that the controls edit; null until LoadSettings assigns it, which is
		/// why the check box handler tests it before writing.
		/// </summary>
		private NetworkSettings networkSettings;
		/// <summary>
		/// Cached so PopulateControls can re-run itself on the UI thread when called from the
		/// loading thread.
		/// </summary>
		private readonly SimpleDelegate populateControlsDelegate;

		private IContainer components;

		private Panel panelButtons;
		private Button buttonCancel;
		private Button buttonOK;
		private TableLayoutPanel tableLayoutPanelSettings;
		private GroupBox groupBoxAuthSettings;
		private TableLayoutPanel tableLayoutPanelAuthSettings;
		private GroupBox groupBoxProxySettings;
		private TableLayoutPanel tableLayoutPanelProxySettings;
		private Label labelProxyPassword;
		private Label labelProxyUserName;
		private CheckBox checkBoxProxyAuthEnabled;
		private Label labelPort;
		private Label labelIPAddress;
		private CheckBox checkBoxProxyEnabled;
		private Label labelPassword;
		private Label labelUserName;
		private CheckBox checkBoxAuthEnabled;
		private TextBox textBoxIPAddress;
		private TextBox textBoxProxyUserName;
		private TextBox textBoxProxyPassword;
		private TextBox textBoxUserName;
		private TextBox textBoxPassword;
		private Cylerio.Controls.NumericTextBox numericTextBoxPort;


		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkSettingsForm"/> class.
		/// </summary>
		/// <param name="facade">The facade object.</param>
		public NetworkSettingsForm(IFacade facade)
		{
			this.facade = facade;
			populateControlsDelegate = new SimpleDelegate(PopulateControls);
			InitializeComponent();
		}

		#region Overridden Methods
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			try
			{
				// The facade call runs off the UI thread so the dialog can appear meanwhile; this
				// catch only sees failures to queue the work, and LoadSettings reports its own
				// errors.
				ThreadPool.QueueUserWorkItem(LoadSettings);
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);

				string errorMessage = ex.Message;
				if (ex.InnerException != null)
				{
					errorMessage += Environment.NewLine;
					errorMessage += ex.InnerException.Message;
				}

				MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Close();
			}
		}
		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods
		private void LoadSettings(object state)
		{
			try
			{
				// All sections are fetched because the same object is later sent back whole.
				configurationSettings = facade.GetConfigurationSettings(ConfigurationType.All);
				if (configurationSettings == null)
				{
					throw new Exception("The Application was unable to retrieve configuration settings");
				}
				this.networkSettings = (configurationSettings.NetworkSettings == null) ? new NetworkSettings() : configurationSettings.NetworkSettings.Clone();

				// Runs on the pool thread; PopulateControls marshals itself to the UI thread.
				PopulateControls();
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);

				string errorMessage = ex.Message;
				if (ex.InnerException != null)
				{
					errorMessage += Environment.NewLine;
					errorMessage += ex.InnerException.Message;
				}

				MessageBox.Show(errorMessage, "Error loading configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Close touches the form, so it is marshalled to the UI thread with Invoke.
				this.Invoke(new MethodInvoker(this.Close));
			}
		}

		private void PopulateControls()
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks this pool thread until the UI thread has finished populating.
				this.Invoke(populateControlsDelegate);
				return;
			}

			// authentication settings
			checkBoxAuthEnabled.Checked = networkSettings.AuthenticationSettings.Enabled;
			// The check boxes start unchecked, so the Checked assignment above raises
			// CheckedChanged only when the stored flag is true, and that is what enables these
			// boxes. OnPropertyChanged writes each edit into the settings object at once rather
			// than on validation.
			textBoxUserName.DataBindings.Add("Text", networkSettings.AuthenticationSettings, "UserName", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
			textBoxPassword.DataBindings.Add("Text", networkSettings.AuthenticationSettings, "Password", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);

			// proxy settings
			checkBoxProxyEnabled.Checked = networkSettings.ProxySettings.ProxyEnabled;
			textBoxIPAddress.DataBindings.Add("Text", networkSettings.ProxySettings, "ProxyAddress", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
			// Formatting is enabled so the port text converts to and from the ProxyPort property.
			numericTextBoxPort.DataBindings.Add("Text", networkSettings.ProxySettings, "ProxyPort", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
			// This comes after the proxy flag so that, with both flags true, the proxy handler
			// first enables this check box, and checking it then enables the proxy credential
			// boxes.
			checkBoxProxyAuthEnabled.Checked = networkSettings.ProxySettings.AuthenticationSettings.Enabled;
			textBoxProxyUserName.DataBindings.Add("Text", networkSettings.ProxySettings.AuthenticationSettings, "UserName", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
			textBoxProxyPassword.DataBindings.Add("Text", networkSettings.ProxySettings.AuthenticationSettings, "Password", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
		} 
		#endregion

		#region Event Handling
		/// <summary>
		/// Handles the CheckedChanged event of the CheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Shared by all three check boxes; the branch is chosen by the control's Name.
			CheckBox checkbox = sender as CheckBox;
			if (checkbox == null)
			{
				return;
			}

			bool isChecked = checkbox.Checked;
			// These strings must match the Name values set in InitializeComponent, or the switch
			// silently matches nothing.
			switch (checkbox.Name)
			{
				case "checkBoxAuthEnabled":
					// update the relevant controls
					textBoxUserName.Enabled = isChecked;
					textBoxPassword.Enabled = isChecked;

					// update the relevant settings
					if (networkSettings != null) networkSettings.AuthenticationSettings.Enabled = isChecked;
					break;
				case "checkBoxProxyEnabled":
					// update the relevant controls
					textBoxIPAddress.Enabled = isChecked;
					numericTextBoxPort.Enabled = isChecked;
					checkBoxProxyAuthEnabled.Enabled = isChecked;
					if (!isChecked)
					{
						// Unchecking here re-enters this handler for the proxy auth box, which
						// disables its credential boxes and clears its flag. Example: proxy and
						// proxy auth both on, the user unchecks proxy, and both flags end false
						// with all proxy inputs disabled.
						checkBoxProxyAuthEnabled.Checked = false;
					}
					textBoxProxyUserName.Enabled = isChecked && checkBoxProxyAuthEnabled.Checked;
					textBoxProxyPassword.Enabled = isChecked && checkBoxProxyAuthEnabled.Checked;

					// update the relevant settings
					if (networkSettings != null) networkSettings.ProxySettings.ProxyEnabled = isChecked;
					break;
				case "checkBoxProxyAuthEnabled":
					// update the relevant controls
					textBoxProxyUserName.Enabled = isChecked;
					textBoxProxyPassword.Enabled = isChecked;

					// update the relevant settings
					if (networkSettings != null) networkSettings.ProxySettings.AuthenticationSettings.Enabled = isChecked;
					break;
			}
		}

		/// <summary>
		/// Handles the FormClosing event of the NetworkSettingsForm control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
		private void NetworkSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel, the title bar close box, and the Close after a failed load all leave a
			// result other than OK, so the edits are not saved.
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}

			try
			{
				// update the network settings
				configurationSettings.NetworkSettings = networkSettings;

				// save the changes asynchronously
				ThreadPool.QueueUserWorkItem(SaveChanges);
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);

				string errorMessage = ex.Message;
				if (ex.InnerException != null)
				{
					errorMessage += Environment.NewLine;
					errorMessage += ex.InnerException.Message;
				}

				MessageBox.Show(errorMessage, "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		#region Thread Methods
		private void SaveChanges(object state)
		{
			try
			{
				// Sends the whole settings object, including the network section replaced in
				// FormClosing.
				facade.UpdateConfigurationSettings(configurationSettings);
			}
			catch (Exception ex)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(ex);

				string errorMessage = ex.Message;
				if (ex.InnerException != null)
				{
					errorMessage += Environment.NewLine;
					errorMessage += ex.InnerException.Message;
				}

				// Shown from the pool thread, possibly after the dialog has already closed.
				MessageBox.Show(errorMessage, "Error updating configuration settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		} 
		#endregion

		#region Autogenerated Code
		/// <summary>
		/// The credential, address and port inputs start disabled until their check boxes enable
		/// them. The OK and Cancel buttons set DialogResult, which FormClosing checks, and the
		/// minimum and maximum sizes are equal, so the window cannot be resized.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.tableLayoutPanelSettings = new System.Windows.Forms.TableLayoutPanel();
			this.groupBoxProxySettings = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanelProxySettings = new System.Windows.Forms.TableLayoutPanel();
			this.textBoxProxyPassword = new System.Windows.Forms.TextBox();
			this.labelProxyPassword = new System.Windows.Forms.Label();
			this.textBoxProxyUserName = new System.Windows.Forms.TextBox();
			this.labelProxyUserName = new System.Windows.Forms.Label();
			this.checkBoxProxyAuthEnabled = new System.Windows.Forms.CheckBox();
			this.numericTextBoxPort = new Cylerio.Controls.NumericTextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.textBoxIPAddress = new System.Windows.Forms.TextBox();
			this.labelIPAddress = new System.Windows.Forms.Label();
			this.checkBoxProxyEnabled = new System.Windows.Forms.CheckBox();
			this.groupBoxAuthSettings = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanelAuthSettings = new System.Windows.Forms.TableLayoutPanel();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.labelUserName = new System.Windows.Forms.Label();
			this.checkBoxAuthEnabled = new System.Windows.Forms.CheckBox();
			this.panelButtons.SuspendLayout();
			this.tableLayoutPanelSettings.SuspendLayout();
			this.groupBoxProxySettings.SuspendLayout();
			this.tableLayoutPanelProxySettings.SuspendLayout();
			this.groupBoxAuthSettings.SuspendLayout();
			this.tableLayoutPanelAuthSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelButtons
			// 
			this.panelButtons.CausesValidation = false;
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Location = new System.Drawing.Point(0, 320);
			this.panelButtons.Margin = new System.Windows.Forms.Padding(0);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(344, 44);
			this.panelButtons.TabIndex = 0;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.CausesValidation = false;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(259, 10);
			this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 10, 10, 10);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 24);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(178, 10);
			this.buttonOK.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 24);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanelSettings
			// 
			this.tableLayoutPanelSettings.ColumnCount = 1;
			this.tableLayoutPanelSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelSettings.Controls.Add(this.groupBoxProxySettings, 0, 1);
			this.tableLayoutPanelSettings.Controls.Add(this.groupBoxAuthSettings, 0, 0);
			this.tableLayoutPanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelSettings.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanelSettings.Name = "tableLayoutPanelSettings";
			this.tableLayoutPanelSettings.RowCount = 2;
			this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 115F));
			this.tableLayoutPanelSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 170F));
			this.tableLayoutPanelSettings.Size = new System.Drawing.Size(344, 320);
			this.tableLayoutPanelSettings.TabIndex = 0;
			// 
			// groupBoxProxySettings
			// 
			this.groupBoxProxySettings.Controls.Add(this.tableLayoutPanelProxySettings);
			this.groupBoxProxySettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxProxySettings.Location = new System.Drawing.Point(3, 118);
			this.groupBoxProxySettings.Name = "groupBoxProxySettings";
			this.groupBoxProxySettings.Size = new System.Drawing.Size(338, 199);
			this.groupBoxProxySettings.TabIndex = 1;
			this.groupBoxProxySettings.TabStop = false;
			this.groupBoxProxySettings.Text = "Proxy Settings";
			// 
			// tableLayoutPanelProxySettings
			// 
			this.tableLayoutPanelProxySettings.ColumnCount = 2;
			this.tableLayoutPanelProxySettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
			this.tableLayoutPanelProxySettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
			this.tableLayoutPanelProxySettings.Controls.Add(this.textBoxProxyPassword, 1, 5);
			this.tableLayoutPanelProxySettings.Controls.Add(this.labelProxyPassword, 0, 5);
			this.tableLayoutPanelProxySettings.Controls.Add(this.textBoxProxyUserName, 1, 4);
			this.tableLayoutPanelProxySettings.Controls.Add(this.labelProxyUserName, 0, 4);
			this.tableLayoutPanelProxySettings.Controls.Add(this.checkBoxProxyAuthEnabled, 0, 3);
			this.tableLayoutPanelProxySettings.Controls.Add(this.numericTextBoxPort, 1, 2);
			this.tableLayoutPanelProxySettings.Controls.Add(this.labelPort, 0, 2);
			this.tableLayoutPanelProxySettings.Controls.Add(this.textBoxIPAddress, 1, 1);
			this.tableLayoutPanelProxySettings.Controls.Add(this.labelIPAddress, 0, 1);
			this.tableLayoutPanelProxySettings.Controls.Add(this.checkBoxProxyEnabled, 0, 0);
			this.tableLayoutPanelProxySettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelProxySettings.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanelProxySettings.Name = "tableLayoutPanelProxySettings";
			this.tableLayoutPanelProxySettings.RowCount = 6;
			this.tableLayoutPanelProxySettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanelProxySettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.tableLayoutPanelProxySettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.tableLayoutPanelProxySettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanelProxySettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.tableLayoutPanelProxySettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
			this.tableLayoutPanelProxySettings.Size = new System.Drawing.Size(332, 180);
			this.tableLayoutPanelProxySettings.TabIndex = 0;
			// 
			// textBoxProxyPassword
			// 
			this.textBoxProxyPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxProxyPassword.Enabled = false;
			this.textBoxProxyPassword.Location = new System.Drawing.Point(135, 155);
			this.textBoxProxyPassword.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.textBoxProxyPassword.Name = "textBoxProxyPassword";
			this.textBoxProxyPassword.Size = new System.Drawing.Size(194, 20);
			this.textBoxProxyPassword.TabIndex = 9;
			this.textBoxProxyPassword.UseSystemPasswordChar = true;
			// 
			// labelProxyPassword
			// 
			this.labelProxyPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelProxyPassword.Location = new System.Drawing.Point(3, 150);
			this.labelProxyPassword.Name = "labelProxyPassword";
			this.labelProxyPassword.Size = new System.Drawing.Size(126, 30);
			this.labelProxyPassword.TabIndex = 1;
			this.labelProxyPassword.Text = "Password";
			this.labelProxyPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxProxyUserName
			// 
			this.textBoxProxyUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxProxyUserName.Enabled = false;
			this.textBoxProxyUserName.Location = new System.Drawing.Point(135, 125);
			this.textBoxProxyUserName.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.textBoxProxyUserName.Name = "textBoxProxyUserName";
			this.textBoxProxyUserName.Size = new System.Drawing.Size(194, 20);
			this.textBoxProxyUserName.TabIndex = 8;
			// 
			// labelProxyUserName
			// 
			this.labelProxyUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelProxyUserName.Location = new System.Drawing.Point(3, 120);
			this.labelProxyUserName.Name = "labelProxyUserName";
			this.labelProxyUserName.Size = new System.Drawing.Size(126, 30);
			this.labelProxyUserName.TabIndex = 2;
			this.labelProxyUserName.Text = "User Name";
			this.labelProxyUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxProxyAuthEnabled
			// 
			this.checkBoxProxyAuthEnabled.AutoSize = true;
			this.tableLayoutPanelProxySettings.SetColumnSpan(this.checkBoxProxyAuthEnabled, 2);
			this.checkBoxProxyAuthEnabled.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkBoxProxyAuthEnabled.Enabled = false;
			this.checkBoxProxyAuthEnabled.Location = new System.Drawing.Point(5, 93);
			this.checkBoxProxyAuthEnabled.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
			this.checkBoxProxyAuthEnabled.Name = "checkBoxProxyAuthEnabled";
			this.checkBoxProxyAuthEnabled.Size = new System.Drawing.Size(324, 24);
			this.checkBoxProxyAuthEnabled.TabIndex = 3;
			this.checkBoxProxyAuthEnabled.Text = "Authentication Enabled";
			this.checkBoxProxyAuthEnabled.UseVisualStyleBackColor = true;
			this.checkBoxProxyAuthEnabled.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// numericTextBoxPort
			// 
			this.numericTextBoxPort.AllowDecimalSeparator = false;
			this.numericTextBoxPort.AllowGroupSeparator = false;
			this.numericTextBoxPort.AllowNegativeSign = false;
			this.numericTextBoxPort.AllowSpace = false;
			this.numericTextBoxPort.Dock = System.Windows.Forms.DockStyle.Fill;
			this.numericTextBoxPort.Enabled = false;
			this.numericTextBoxPort.IntValue = 0;
			this.numericTextBoxPort.Location = new System.Drawing.Point(135, 65);
			this.numericTextBoxPort.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.numericTextBoxPort.Name = "numericTextBoxPort";
			this.numericTextBoxPort.NullableIntValue = null;
			this.numericTextBoxPort.Size = new System.Drawing.Size(194, 20);
			this.numericTextBoxPort.TabIndex = 10;
			this.numericTextBoxPort.UseNullableValues = false;
			// 
			// labelPort
			// 
			this.labelPort.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelPort.Location = new System.Drawing.Point(3, 60);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(126, 30);
			this.labelPort.TabIndex = 3;
			this.labelPort.Text = "Port";
			this.labelPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxIPAddress
			// 
			this.textBoxIPAddress.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxIPAddress.Enabled = false;
			this.textBoxIPAddress.Location = new System.Drawing.Point(135, 35);
			this.textBoxIPAddress.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.textBoxIPAddress.Name = "textBoxIPAddress";
			this.textBoxIPAddress.Size = new System.Drawing.Size(194, 20);
			this.textBoxIPAddress.TabIndex = 6;
			// 
			// labelIPAddress
			// 
			this.labelIPAddress.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelIPAddress.Location = new System.Drawing.Point(3, 30);
			this.labelIPAddress.Name = "labelIPAddress";
			this.labelIPAddress.Size = new System.Drawing.Size(126, 30);
			this.labelIPAddress.TabIndex = 4;
			this.labelIPAddress.Text = "IP Address";
			this.labelIPAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxProxyEnabled
			// 
			this.checkBoxProxyEnabled.AutoSize = true;
			this.tableLayoutPanelProxySettings.SetColumnSpan(this.checkBoxProxyEnabled, 2);
			this.checkBoxProxyEnabled.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkBoxProxyEnabled.Location = new System.Drawing.Point(5, 3);
			this.checkBoxProxyEnabled.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
			this.checkBoxProxyEnabled.Name = "checkBoxProxyEnabled";
			this.checkBoxProxyEnabled.Size = new System.Drawing.Size(324, 24);
			this.checkBoxProxyEnabled.TabIndex = 5;
			this.checkBoxProxyEnabled.Text = "Enabled";
			this.checkBoxProxyEnabled.UseVisualStyleBackColor = true;
			this.checkBoxProxyEnabled.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// groupBoxAuthSettings
			// 
			this.groupBoxAuthSettings.Controls.Add(this.tableLayoutPanelAuthSettings);
			this.groupBoxAuthSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxAuthSettings.Location = new System.Drawing.Point(3, 3);
			this.groupBoxAuthSettings.Name = "groupBoxAuthSettings";
			this.groupBoxAuthSettings.Size = new System.Drawing.Size(338, 109);
			this.groupBoxAuthSettings.TabIndex = 0;
			this.groupBoxAuthSettings.TabStop = false;
			this.groupBoxAuthSettings.Text = "Authentication Settings";
			// 
			// tableLayoutPanelAuthSettings
			// 
			this.tableLayoutPanelAuthSettings.ColumnCount = 2;
			this.tableLayoutPanelAuthSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
			this.tableLayoutPanelAuthSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
			this.tableLayoutPanelAuthSettings.Controls.Add(this.textBoxPassword, 1, 2);
			this.tableLayoutPanelAuthSettings.Controls.Add(this.labelPassword, 0, 2);
			this.tableLayoutPanelAuthSettings.Controls.Add(this.textBoxUserName, 1, 1);
			this.tableLayoutPanelAuthSettings.Controls.Add(this.labelUserName, 0, 1);
			this.tableLayoutPanelAuthSettings.Controls.Add(this.checkBoxAuthEnabled, 0, 0);
			this.tableLayoutPanelAuthSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanelAuthSettings.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanelAuthSettings.Name = "tableLayoutPanelAuthSettings";
			this.tableLayoutPanelAuthSettings.RowCount = 3;
			this.tableLayoutPanelAuthSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanelAuthSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelAuthSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanelAuthSettings.Size = new System.Drawing.Size(332, 90);
			this.tableLayoutPanelAuthSettings.TabIndex = 0;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxPassword.Enabled = false;
			this.textBoxPassword.Location = new System.Drawing.Point(135, 65);
			this.textBoxPassword.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.Size = new System.Drawing.Size(194, 20);
			this.textBoxPassword.TabIndex = 4;
			this.textBoxPassword.UseSystemPasswordChar = true;
			// 
			// labelPassword
			// 
			this.labelPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelPassword.Location = new System.Drawing.Point(3, 60);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(126, 30);
			this.labelPassword.TabIndex = 0;
			this.labelPassword.Text = "Password";
			this.labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxUserName.Enabled = false;
			this.textBoxUserName.Location = new System.Drawing.Point(135, 35);
			this.textBoxUserName.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(194, 20);
			this.textBoxUserName.TabIndex = 3;
			// 
			// labelUserName
			// 
			this.labelUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelUserName.Location = new System.Drawing.Point(3, 30);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(126, 30);
			this.labelUserName.TabIndex = 1;
			this.labelUserName.Text = "User Name";
			this.labelUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBoxAuthEnabled
			// 
			this.checkBoxAuthEnabled.AutoSize = true;
			this.tableLayoutPanelAuthSettings.SetColumnSpan(this.checkBoxAuthEnabled, 2);
			this.checkBoxAuthEnabled.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkBoxAuthEnabled.Location = new System.Drawing.Point(5, 3);
			this.checkBoxAuthEnabled.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
			this.checkBoxAuthEnabled.Name = "checkBoxAuthEnabled";
			this.checkBoxAuthEnabled.Size = new System.Drawing.Size(324, 24);
			this.checkBoxAuthEnabled.TabIndex = 2;
			this.checkBoxAuthEnabled.Text = "Enabled";
			this.checkBoxAuthEnabled.UseVisualStyleBackColor = true;
			this.checkBoxAuthEnabled.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// NetworkSettingsForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(344, 364);
			this.Controls.Add(this.tableLayoutPanelSettings);
			this.Controls.Add(this.panelButtons);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(360, 402);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(360, 402);
			this.Name = "NetworkSettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "NetworkSettingsForm";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NetworkSettingsForm_FormClosing);
			this.panelButtons.ResumeLayout(false);
			this.tableLayoutPanelSettings.ResumeLayout(false);
			this.groupBoxProxySettings.ResumeLayout(false);
			this.tableLayoutPanelProxySettings.ResumeLayout(false);
			this.tableLayoutPanelProxySettings.PerformLayout();
			this.groupBoxAuthSettings.ResumeLayout(false);
			this.tableLayoutPanelAuthSettings.ResumeLayout(false);
			this.tableLayoutPanelAuthSettings.PerformLayout();
			this.ResumeLayout(false);

		} 
		#endregion
	}
}
