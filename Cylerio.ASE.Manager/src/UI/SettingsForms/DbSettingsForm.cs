/*
 * Lets the user view and edit database connection settings through the facade, and run table
 * creation, import and export against that database. Each long facade call runs on a pool thread
 * via Task.Run while a marquee progress dialog is shown, and a finally block closes the dialog.
 * Worker-thread methods route UI updates back to the UI thread through Invoke and the cached
 * delegates. The Edit button toggles edit mode: the first click unlocks the inputs, and the second
 * click saves and reconnects. Worker methods set a changed flag after they succeed; the Close
 * button reads it to warn, and callers can read it through HasDbChanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;

namespace Cylerio.ASE.Manager.UI.SettingsForms
{
	public partial class DbSettingsForm : Form
	{
		private readonly IFacade _facade;
		/// <summary>
		/// Cached so that PopulateControls and UpdateStatusField can re-invoke themselves on the UI
		/// thread when they are called from a worker thread.
		/// </summary>
		private readonly SimpleDelegate _populateFieldsDelegate;
		private readonly SimpleDelegate _updateStatusFieldDelegate;
		/// <summary>
		/// Baseline from the last load. HaveSettingsChanged compares against it, and Cancel
		/// restores the inputs from it; it stays null if no settings were ever returned.
		/// </summary>
		private DatabaseConnectionSettings _databaseConnectionSettings;
		private string _databaseVersion;
		private DbStatus _dbStatus;
		private string _errorInfo;
		/// <summary>
		/// Set on pool threads only after a facade change completes without throwing. Nothing
		/// resets it after Load.
		/// </summary>
		private bool _hasDbChanged;
		private const string DatabaseFileFilter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
		/// <summary>
		/// Shared by every operation; each one overwrites it before showing and closes the current
		/// instance in its finally block.
		/// </summary>
		private ProgressDialog _dialog;
		private bool _isEditMode;

		public bool HasDbChanged => _hasDbChanged;

		public DbSettingsForm(IFacade facade)
		{
			_facade = facade;
			_populateFieldsDelegate = PopulateControls;
			_updateStatusFieldDelegate = UpdateStatusField;
			InitializeComponent();

			// Added after InitializeComponent because the combo box only exists once that call has
			// run.
			comboBoxDbTypes.Items.Add(DatabaseType.MsSql);
			comboBoxDbTypes.Items.Add(DatabaseType.MySql);
			comboBoxDbTypes.Items.Add(DatabaseType.Oracle);

			// disable all input controls;
			EnableControls(false);
		}

		/// <summary>
		/// Does nothing when not in edit mode, so it can be called repeatedly.
		/// </summary>
		public void StopEdit()
		{
			if (_isEditMode)
			{
				EnableControls(false);
				_isEditMode = false;
			}
		}

		/// <summary>
		/// Input fields and the maintenance buttons are always in opposite states, so export,
		/// import and table creation are blocked while edits are pending.
		/// </summary>
		private void EnableControls(bool enabled)
		{
			textBoxDatabase.Enabled = enabled;
			textBoxPassword.Enabled = enabled;
			textBoxUserName.Enabled = enabled;
			textBoxServerName.Enabled = enabled;
			comboBoxDbTypes.Enabled = enabled;

			// hide restore button if not editing
			buttonRestoreOldSettings.Visible = enabled;

			buttonSaveAndConnect.Text = enabled ? "Save and connect" : "Edit";
			buttonExportDatabase.Enabled = !enabled;
			buttonImportDatabase.Enabled = !enabled;
			buttonCreateDatabase.Enabled = !enabled;

		}

		/// <summary>
		/// Any failure during loading logs the error, shows it together with the inner exception's
		/// message, and closes the form.
		/// </summary>
		private async void DbSettingsForm_Load(object sender, EventArgs e)
		{
			try
			{
				_hasDbChanged = false;

				try
				{
					const string text = "Loading database settings";
					_dialog = CreateProgressDialog(text);
					_dialog.Show(this);

					await Task.Run(LoadDatabaseSettings);
				}
				finally
				{
					_dialog.Close();
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);

				var message = ex.Message;

				if (ex.InnerException != null)
				{
					message += Environment.NewLine;
					message += ex.InnerException.Message;
				}

				MessageBox.Show(message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();
			}
		}

		/// <summary>
		/// A null argument keeps the previous baseline. A missing GlobalSettings gives an empty
		/// version string rather than null.
		/// </summary>
		private void PopulateControls(ConfigurationSettings configurationSettings)
		{
			if (configurationSettings != null)
			{
				_databaseConnectionSettings = configurationSettings.DatabaseConnectionSettings;
				var settings = configurationSettings.GlobalSettings;
				_databaseVersion = settings != null ? settings.DatabaseVersionString : "";
			}

			PopulateControls();
		}

		private void PopulateControls()
		{
			// Invoke blocks the worker until the UI thread has run the parameterless overload, so
			// the fields are updated before the worker continues.
			if (InvokeRequired)
			{
				Invoke(_populateFieldsDelegate);
			}
			else
			{
				if (_databaseConnectionSettings != null)
				{
					comboBoxDbTypes.SelectedItem = _databaseConnectionSettings.DatabaseType;
					textBoxServerName.Text = _databaseConnectionSettings.ServerName;
					textBoxDatabase.Text = _databaseConnectionSettings.DatabaseName;
					textBoxUserName.Text = _databaseConnectionSettings.UserName;
					textBoxPassword.Text = _databaseConnectionSettings.Password;
				}
				else
				{
					comboBoxDbTypes.SelectedItem = null;
					textBoxServerName.Text = "";
					textBoxDatabase.Text = "";
					textBoxUserName.Text = "";
					textBoxPassword.Text = "";
				}

				labelVersion1.Text = _databaseVersion ?? "";
			}
		}

		/// <summary>
		/// Any status other than NotConnected shows "Connected". For NotConnected with error info
		/// "timeout", the status label reads "Not Connected: timeout" and the version label is
		/// cleared.
		/// </summary>
		private void UpdateStatusField()
		{
			if (InvokeRequired)
			{
				Invoke(_updateStatusFieldDelegate);
			}
			else
			{
				var notConnected = _dbStatus == DbStatus.NotConnected;
				labelVersion1.Text = notConnected ? "" : _databaseVersion;
				labelDatabaseStatus1.Text = notConnected ? "Not Connected: " + _errorInfo : "Connected";
				labelDatabaseStatus1.Tag = _errorInfo;
			}
		}

		/// <summary>
		/// Works in two phases: outside edit mode a click only unlocks the inputs; inside edit mode
		/// it validates, saves and reconnects.
		/// </summary>
		private async void ButtonSave_Click(object sender, EventArgs e)
		{
			DatabaseConnectionSettings databaseConnectionSettings;

			try
			{
				if (_isEditMode)
				{
					// Check if something have changed
					if (!HaveSettingsChanged())
					{
						// Returns while still in edit mode, so the user can keep editing.
						MessageBox.Show(@"No changes", @"Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					// Edits go to a clone, so the baseline stays untouched if the test or update
					// throws. LoadDatabaseSettings refreshes it after success.
					databaseConnectionSettings = _databaseConnectionSettings?.Clone() ?? new DatabaseConnectionSettings();

					// If no type is selected, this unboxing cast throws, and the catch below shows
					// the connection-failure message.
					var databaseType = (DatabaseType)comboBoxDbTypes.SelectedItem;
					databaseConnectionSettings.DatabaseType = databaseType;
					databaseConnectionSettings.ServerName = textBoxServerName.Text;
					databaseConnectionSettings.DatabaseName = textBoxDatabase.Text;
					databaseConnectionSettings.UserName = textBoxUserName.Text;
					databaseConnectionSettings.Password = textBoxPassword.Text;

					try
					{
						const string text = "Connecting to the database";
						_dialog = CreateProgressDialog(text);
						_dialog.Show(this);

						await Task.Run(() => UpdateDatabaseConnectionSettings(databaseConnectionSettings));
					}
					finally
					{
						_dialog.Close();
					}

					// Reached only when the update succeeded; a failure leaves edit mode on so the
					// values can be corrected.
					EnableControls(false);
					_isEditMode = false;
				}
				else
				{
					EnableControls(true);
					_isEditMode = true;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				MessageBox.Show(@"Connecting to database failed, please check the settings and try again",
					@"Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}

		/// <summary>
		/// Restores the inputs from the baseline before locking them, discarding unsaved edits.
		/// </summary>
		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			PopulateControls();
			StopEdit();
		}

		private void ButtonClose_Click(object sender, EventArgs e)
		{
			if (_hasDbChanged)
			{
				MessageBox.Show(@"The Mass Notification Service will have to be restarted to use updated database settings",
					@"Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			Close();
		}

		/// <summary>
		/// Hides Form.Close so that callers on any thread, such as the Load error path, close the
		/// form on the UI thread.
		/// </summary>
		private void Close()
		{
			if (InvokeRequired)
			{
				Invoke(new CloseDelegate(base.Close));
			}
			else
			{
				base.Close();
			}
		}

		private async void ButtonCreateDatabase_Click(object sender, EventArgs e)
		{
			const string text = "Creating tables";

			try
			{
				// Tables are created only on an explicit Yes.
				if (MessageBox.Show(@"All existing data will be lost. Are you sure?", @"Warning",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1, 0) == DialogResult.Yes)
				{
					try
					{
						_dialog = CreateProgressDialog(text);
						_dialog.Show(this);
						await Task.Run(CreateDatabase);
					}
					finally
					{
						_dialog.Close();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, text);
			}

		}

		private async void buttonImportDatabase_Click(object sender, EventArgs e)
		{
			const string text = "Importing database";

			try
			{
				var openFileDialog = new OpenFileDialog { Filter = DatabaseFileFilter };

				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					var fileName = openFileDialog.FileName;

					try
					{
						_dialog = CreateProgressDialog(text);
						_dialog.Show(this);
						// The file is read on the pool thread, so large files do not block the UI.
						await Task.Run(() => ImportDbTask(fileName));
					}
					finally
					{
						_dialog.Close();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, text);
			}
		}

		private async void buttonExportDatabase_Click(object sender, EventArgs e)
		{
			const string text = "Exporting database";

			try
			{
				var saveFileDialog = new SaveFileDialog { Filter = DatabaseFileFilter };

				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					var fileName = saveFileDialog.FileName;

					try
					{
						_dialog = CreateProgressDialog(text);
						_dialog.Show(this);

						await Task.Run(() => ExportDbTask(fileName));
					}
					finally
					{
						_dialog.Close();
					}
				}
			}
			catch (Exception ex)
			{
				HandleException(ex, text);
			}

		}

		/// <summary>
		/// Runs on a pool thread. The status is fetched first and decides which configuration is
		/// requested: ConfigurationType.All only when the status is Ready, otherwise
		/// ConfigurationType.File.
		/// </summary>
		private void LoadDatabaseSettings()
		{
			_facade.GetDbStatus(out _dbStatus, out _errorInfo);
			// The version label is written here from the previous _databaseVersion, then
			// overwritten by PopulateControls once the new settings arrive.
			UpdateStatusField();

			if (_dbStatus == DbStatus.Ready)
			{
				var databaseSettings = _facade.GetConfigurationSettings(ConfigurationType.All);
				PopulateControls(databaseSettings);
			}
			else
			{
				var databaseSettings = _facade.GetConfigurationSettings(ConfigurationType.File);
				PopulateControls(databaseSettings);
			}
		}

		/// <summary>
		/// Testing first means settings that fail the connection test throw before they are saved.
		/// The reload then refreshes the status and the baseline, and the flag is set only if all
		/// three calls succeed.
		/// </summary>
		private void UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
		{
			_facade.TestDatabaseConnectionSettings(databaseConnectionSettings);
			_facade.UpdateDatabaseConnectionSettings(databaseConnectionSettings);
			LoadDatabaseSettings();
			_hasDbChanged = true;
		}

		private void CreateDatabase()
		{
			_facade.CreateDatabase();
			_hasDbChanged = true;
		}

		private void ExportDbTask(string fileName)
		{
			var dbDump = _facade.ExportDatabase(); // export database

			// An empty or whitespace-only dump writes no file and gives no message.
			if (!string.IsNullOrWhiteSpace(dbDump))
			{
				File.WriteAllText(fileName, dbDump);
			}
		}

		private void ImportDbTask(string fileName)
		{
			var dbDump = File.ReadAllText(fileName);

			// A whitespace-only file is skipped silently, and the changed flag stays as it was.
			if (!string.IsNullOrWhiteSpace(dbDump))
			{
				_facade.ImportDatabase(dbDump);
				_hasDbChanged = true;
			}
		}

		private bool HaveSettingsChanged()
		{
			// With no baseline, any input counts as a change, so saving is always attempted.
			if (_databaseConnectionSettings == null)
			{
				return true;
			}

			// Equals compares the boxed enum values; a null selection against any type counts as
			// changed.
			var databaseTypeChanged = !Equals(comboBoxDbTypes.SelectedItem, _databaseConnectionSettings.DatabaseType);
			var serverNameChanged = textBoxServerName.Text != _databaseConnectionSettings.ServerName;
			var databaseNameChanged = textBoxDatabase.Text != _databaseConnectionSettings.DatabaseName;
			var userNameChanged = textBoxUserName.Text != _databaseConnectionSettings.UserName;
			var passwordChanged = textBoxPassword.Text != _databaseConnectionSettings.Password;

			if (!databaseTypeChanged &&
				!serverNameChanged &&
				!databaseNameChanged &&
				!userNameChanged &&
				!passwordChanged)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Shows the outer message, plus the inner exception's message on a new line when there is
		/// one, under the operation's caption.
		/// </summary>
		private void HandleException(Exception exc, string caption)
		{
			Logger.LogException(exc);
			var message = exc.Message;

			if (exc.InnerException != null)
			{
				message += Environment.NewLine;
				message += exc.InnerException.Message;
			}

			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// The marquee style shows activity without progress values. The cancel button is hidden
		/// because the running task has no cancellation path.
		/// </summary>
		private ProgressDialog CreateProgressDialog(string text) => new ProgressDialog
		{
			Text = text,
			ProgressBar =
			{
				Style = ProgressBarStyle.Marquee,
				MarqueeAnimationSpeed = 30
			},
			ButtonCancel =
			{
				Visible = false
			}
		};
	}
}
