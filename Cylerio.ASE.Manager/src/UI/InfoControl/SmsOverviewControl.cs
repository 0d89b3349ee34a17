/*
 * Shows the SMS entries of the current group in a grid and lets the user add, edit, delete, load
 * and import them through the facade. Add, edit, delete and load open a progress dialog, run the
 * facade call on a thread-pool task, close the dialog in a finally block and pass any exception to
 * Common.HandleException. After each add, edit, delete or import the control raises
 * OnReLoadCurrentGroup with the current group id. Loading reads the group id and page window under
 * _syncObject, fetches outside the lock, and UpdateItemlist marshals the result to the UI thread
 * before refilling the bound list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;
using Cylerio.Controls;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
	public class SmsOverviewControl : DeviceOverviewControl
	{
		/// <summary>
		/// Data source of the grid, refilled only by UpdateItemlist on the UI thread so the rows
		/// change in one reset.
		/// </summary>
		private readonly BindingList<Sms> _smsList;
		/// <summary>
		/// Cached delegate to UpdateItemlist, used to call it again on the UI thread when it runs
		/// on a worker task.
		/// </summary>
		private readonly UpdateDelegate _updateListDelegate;
		public SmsOverviewControl()
		{
			this._updateListDelegate = new UpdateDelegate(this.UpdateItemlist);
			this._outputTypeText = "Sms List";
			this._smsList = new BindingList<Sms>();
			this.dataGridViewSmartphone.DataSource = this._smsList;
			this.AddColumn("PhoneNumber", "Phone Number");
			this.AddColumn("Description");
			this.AddColumn("Latitude");
			this.AddColumn("Longitude");
			this.AddColumn("CountryCode", "Country Code");
			this.AddColumn("LanguageCode", "Language Code");
			this.AddColumn("Edpr");
			this.HideSendMenuItems();
			this._index = 1;
		}
		/// <summary>
		/// Confirming the dialog with no group selected returns without saving anything; otherwise
		/// a new Sms with id 0 is tied to the current group's id and saved in the background.
		/// </summary>
		protected override async void AddItemToGroup()
		{
			var d = new InputEmailSmsDialog { DialogType = DialogType.Sms };

			if (d.ShowDialog(this) == DialogResult.OK)
			{
				if (this._currentGroup == null) return;

				var sms = new Sms(0, d.Latitude, d.Longitude, null, d.Description, d.CountryCode, d.LanguageCode,
					this._currentGroup.Id, null, d.EmailAddressPhoneNumberText, null, null);

				try
				{
					ProgressDialog progressDialog = null;
					try
					{
						progressDialog = Common.CreateProgressDialog("Adding sms");
						progressDialog.Show(this);

						// Awaiting keeps the UI responsive while AddSms runs; exceptions from the
						// task surface here and reach the outer catch.
						await System.Threading.Tasks.Task.Run(() =>
						{
							this.AddSms(sms);
						});
					}
					finally
					{
						progressDialog?.Close();
					}
				}
				catch (Exception exception)
				{
					Common.HandleException(exception, "Adding sms");
				}
			}
		}

		protected override async void EditItem()
		{
			// Reads the first selected row, so at least one row must be selected when this is
			// called.
			var smartphone = (Sms)this.dataGridViewSmartphone.SelectedRows[0].DataBoundItem;

			if (smartphone != null)
			{
				var d = new InputEmailSmsDialog
				{
					DialogType = DialogType.Sms,
					EmailAddressPhoneNumberText = smartphone.PhoneNumber,
					Description = smartphone.Description,
					Latitude = smartphone.Latitude,
					Longitude = smartphone.Longitude,
					CountryCode = smartphone.CountryCode,
					LanguageCode = smartphone.LanguageCode
				};

				if (d.ShowDialog(this) == DialogResult.OK)
				{
					// Keeps the existing id, group id, user id and Edpr and replaces only the
					// fields the dialog edits.
					var sms = new Sms(smartphone.Id, d.Latitude, d.Longitude, null, d.Description, d.CountryCode, d.LanguageCode,
						smartphone.GroupId, smartphone.UserId, d.EmailAddressPhoneNumberText, null, smartphone.Edpr);

					try
					{
						ProgressDialog progressDialog = null;
						try
						{
							progressDialog = Common.CreateProgressDialog("Editing sms");
							progressDialog.Show(this);

							await System.Threading.Tasks.Task.Run(() =>
							{
								this.UpdateSms(sms);
							});
						}
						finally
						{
							if (progressDialog != null)
							{
								progressDialog.Close();
							}
						}
					}
					catch (Exception exception)
					{
						Common.HandleException(exception, "Editing sms");
					}
				}
			}
		}

		protected override async void DeleteItem()
		{
			var selectedRowCollection = this.dataGridViewSmartphone.SelectedRows;
			// Ids are collected on the UI thread before the task starts; selected rows whose bound
			// item is not an Sms are skipped.
			var selectedItems = selectedRowCollection.Cast<DataGridViewRow>().Select(dataGridViewRow => dataGridViewRow.DataBoundItem).OfType<Sms>().Select(smartphone => smartphone.Id).ToList();

			try
			{
				ProgressDialog progressDialog = null;
				try
				{
					progressDialog = Common.CreateProgressDialog("Deleting smses");
					progressDialog.Show(this);

					await System.Threading.Tasks.Task.Run(() =>
					{
						this.DeleteSmsList(selectedItems);
					});
				}
				finally
				{
					progressDialog?.Close();
				}
			}
			catch (Exception exception)
			{
				Common.HandleException(exception, "Deleting smses");
			}
		}

		protected override async void GetDeviceListFromAse()
		{
			try
			{
				ProgressDialog dialog = null;
				try
				{
					dialog = Common.CreateProgressDialog("Loading " + this._outputTypeText);
					dialog.Show(this);

					await System.Threading.Tasks.Task.Run(() =>
					{
						this.GetSmsList();
					});
				}
				finally
				{
					dialog?.Close();
				}
			}
			catch (Exception exception)
			{
				Common.HandleException(exception, "Loading " + this._outputTypeText);
			}
		}

		/// <summary>
		/// Runs on backgroundWorkerImport, reading its CancellationPending and reporting progress;
		/// o is taken as a file path and nothing is imported if it is not a string or the file does
		/// not exist.
		/// </summary>
		protected override void ImportItems(object o)
		{
			try
			{
				var fileName = o as string;
				var groupId = this._currentGroup.Id;
				if (fileName != null && System.IO.File.Exists(fileName))
				{
					var streamFile = System.IO.File.OpenText(fileName);
					var listSms = new List<Sms>();
					string line;
					while ((line = streamFile.ReadLine()) != null)
					{
						var sms = this.GetSms(line);
						if (sms != null)
						{
							listSms.Add(sms);
						}
					}

					streamFile.Close();

					// Number of full pages; for example 250 lines with PageSize 100 gives 2, so
					// the loop saves items 0-99 and 100-199 and the remainder block saves the last
					// 50 starting at index 200.
					var nrOfSmses = listSms.Count / this._pageInfo.PageSize;
					this._numberOfItemsImport = listSms.Count;

					for (var i = 0; i < nrOfSmses; i++)
					{
						//Stop when the user has clicked on the cancel button on the progress dialog
						if (this.backgroundWorkerImport.CancellationPending) break;
						// Progress is the batch index, not a percentage.
						this.backgroundWorkerImport.ReportProgress(i);
						var l = listSms.GetRange(i * this._pageInfo.PageSize, this._pageInfo.PageSize);
						this._facade.AddSmsListToGroup(groupId, l);
					}

					//Save the remaining smartphones (not been saved in ajoining loop)
					if (!this.backgroundWorkerImport.CancellationPending && (listSms.Count % this._pageInfo.PageSize) > 0)
					{
						var l = listSms.GetRange((int)nrOfSmses * this._pageInfo.PageSize, listSms.Count - ((int)nrOfSmses * this._pageInfo.PageSize));
						this._facade.AddSmsListToGroup(groupId, l);
					}

					// The reload is raised even when the import was cancelled, so batches already
					// saved appear.
					this.OnReLoadCurrentGroup(new ItemEventArgs<int>(this._currentGroup.Id));
				}
			}
			catch (Exception exception)
			{
				// The message shown joins the exception's message with its inner exception's
				// message, titled with ErrorImportingItems formatted with the output type.
				Logger.LogException(exception);
				var exceptionMessage = exception.Message;
				if (exception.InnerException != null)
				{
					exceptionMessage += Environment.NewLine;
					exceptionMessage += exception.InnerException.Message;
				}
				var errorMessage = string.Format(ErrorImportingItems, this._outputTypeText);
				MessageBox.Show(exceptionMessage, errorMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override int GetDeviceCount()
		{
			return this._currentGroup != null ? this._currentGroup.SmsCount : 0;
		}

		private void AddSms(Sms item)
		{
			if (item != null)
			{
				this._facade.AddSmsListToGroup(item.GroupId, new List<Sms> { item });
				// The reload uses the current group's id, not the group id on the item.
				this.OnReLoadCurrentGroup(new ItemEventArgs<int>(this._currentGroup.Id));
			}
		}

		private void UpdateSms(Sms sms)
		{
			if (sms != null)
			{
				this._facade.UpdateSms(sms);
				this.OnReLoadCurrentGroup(new ItemEventArgs<int>(this._currentGroup.Id));
			}
		}

		private void DeleteSmsList(List<int> idList)
		{
			this._facade.DeleteSmsList(idList);
			this.OnReLoadCurrentGroup(new ItemEventArgs<int>(this._currentGroup.Id));
		}

		private delegate void UpdateDelegate(List<Sms> smsList);
		private void UpdateItemlist(List<Sms> smsList)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(this._updateListDelegate, new object[] { smsList });
			}
			else
			{
				try
				{
					// Turning events off avoids one grid notification per Add; the finally block
					// turns them back on and ResetBindings forces a single full refresh, even if
					// filling failed. A null list leaves the grid empty.
					this._smsList.RaiseListChangedEvents = false;
					this._smsList.Clear();
					if (smsList != null)
					{
						foreach (var elem in smsList)
						{
							this._smsList.Add(elem);
						}
					}
				}
				finally
				{
					this._smsList.RaiseListChangedEvents = true;
					this._smsList.ResetBindings();
				}
			}
		}

		private void GetSmsList()
		{
			// Stays -1 when no group is selected, in which case nothing is fetched and the grid is
			// left as it is.
			var id = -1;
			int? from;
			int? count;

			lock (this._syncObject)
			{
				if (this._currentGroup != null)
				{
					id = this._currentGroup.Id;
				}

				// Offset of the current page, for example page 2 with PageSize 50 starts at item
				// 100.
				from = this._pageInfo.CurrentPage * this._pageInfo.PageSize;
				// A group with no SMS gives count 0, which clears the grid without calling the
				// facade.
				count = this.GetDeviceCount() == 0 ? 0 : this._pageInfo.PageSize;
			}

			//We have to be outside the lock
			if (id >= 0)
			{
				if (count == 0)
				{
					this.UpdateItemlist(null);
				}
				else
				{
					var smsList = this._facade.GetSmsListByGroupIdList(new List<int> { id }, from, count);
					this.UpdateItemlist(smsList);
				}
			}
		}

		/// <summary>
		/// Fields are read by position: phone number, description, latitude, longitude, country
		/// code, language code; missing trailing fields keep their defaults.
		/// </summary>
		private Sms GetSms(string line)
		{
			var splitLine = line.Split(_delimiter);

			var phonenumber = "";
			var description = "";

			double? latitude = null;
			double? longitude = null;

			string countryCode = null;
			string languageCode = null;

			if (splitLine.Length > 0)
				phonenumber = splitLine[0];
			if (splitLine.Length > 1)
				description = splitLine[1];
			if (splitLine.Length > 2)
			{
				double lat;
				// The current culture is tried first, then the invariant culture, so "1.5" under a
				// comma-decimal culture still parses as 1.5; text neither can parse leaves the
				// latitude null.
				if (double.TryParse(splitLine[2], NumberStyles.Float, CultureInfo.CurrentCulture, out lat) ||
					double.TryParse(splitLine[2], NumberStyles.Float, CultureInfo.InvariantCulture, out lat))
					latitude = lat;
			}
			if (splitLine.Length > 3)
			{
				double lon;
				if (double.TryParse(splitLine[3], NumberStyles.Float, CultureInfo.CurrentCulture, out lon) ||
					double.TryParse(splitLine[3], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
					longitude = lon;
			}
			if (splitLine.Length > 4)
				countryCode = splitLine[4];
			if (splitLine.Length > 5)
				languageCode = splitLine[5];

			// A line with an empty first field yields null and is skipped by the import; the group
			// id here is 0 because the import passes the group id to the facade separately.
			if (!String.IsNullOrEmpty(phonenumber))
			{

				var sms = new Sms(0, latitude, longitude, null, description, countryCode, languageCode, 0, null, phonenumber, null, null);
				return sms;
			}

			return null;
		}
	}
}
