/*
 * Shows the Google Cloud instances reachable through a chosen connection in a grid, and lets the
 * user reboot instances and launch, resize or delete stores. Choosing a connection runs
 * EstablishConnection, which loads a GoogleEnvironment behind a modal status dialog, fills the
 * grid and the store dropdown, enables the launch-and-scale panel and starts the refresh timer.
 * Each timer tick reloads instance data from the stored environment and merges it into the bound
 * list in place. Reboot, resize and delete each run inside a frmStatus dialog that their own
 * finally block closes; its cancel button cancels the token source passed to the operation, and
 * that source is recreated before each one.
 */
using Sydavan.ClientMgt;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using Aldator.Console.UserControls;
using Aldator.GoogleCloud;

namespace Aldator.Console.GoogleCloud {
	public partial class GoogleDetail : DetailTab {
		/// <summary>
		/// Set by EstablishConnection and btnRefresh_Click, and null after a failed retrieval; the
		/// timer tick and the reboot, resize, delete and launch handlers all read it.
		/// </summary>
		GoogleEnvironment _googleEnvironment;
		Config _config;
		/// <summary>
		/// Bound as the grid's data source, so items are added, refreshed and removed in place
		/// instead of the list being replaced, which keeps the grid's rows and selection.
		/// </summary>
		readonly BindingList<GoogleInstanceGridItem> _gridItems = new BindingList<GoogleInstanceGridItem>();

		GoogleConnection _currentConnection;
		/// <summary>
		/// Set true only by a successful timer tick and false by HandleBadConnection; OnSelected
		/// restarts the timer only while it is true.
		/// </summary>
		bool _connectionEstablished;
		/// <summary>
		/// The modal status dialog currently shown. Worker delegates close, dispose and null it in
		/// their finally blocks, and the progress callback writes to it only while it is non-null.
		/// </summary>
		frmStatus _statusForm;
		Progress<string> _progress;
		/// <summary>
		/// Replaced before each reboot, resize or delete because a cancelled source stays
		/// cancelled; _statusForm_CancelClicked cancels whichever source is current.
		/// </summary>
		CancellationTokenSource _cancellationTokenSource;

		public GoogleDetail (Config config){
			InitializeComponent();

			lvInstances.DataSource = _gridItems;

			_cancellationTokenSource = new CancellationTokenSource();
			_config = config;

			// A resize can ask for between 1 and Library.MaxHosts instances; these bounds replace
			// the ones set in the designer.
			spinNewInstanceCount.Properties.MinValue = 1;
			spinNewInstanceCount.Properties.MaxValue = Library.MaxHosts;

			googleConnectionPicker.ConsoleConfig = _config;

			//Used to retrieve user messages from management library.
			_progress = new Progress<string>(message => {
				// Progress<T> posts callbacks to the synchronization context captured here, the UI
				// thread, so the dialog's text can be set directly. Messages that arrive while no
				// dialog is open are dropped.
				if(_statusForm != null) {
					_statusForm.StatusMessage = message;
				}
			});
		}

		protected override void OnCreateControl () {
		}

		void EstablishConnection () {
			// Clearing the grid and disabling the panel first means a null or failed connection
			// leaves none of the previous connection's instances or actions behind.
			_gridItems.Clear();
			pnlLaunchAndScale.Enabled = false;

			if(_currentConnection == null) {
				return;
			}

			//Function that retrieves environment info, to be used with status form.
			Func<Task> retrieveEnvironmentInfo = async () => {
				try {
					// RetrieveEnvironment runs on a pool thread so the modal status dialog stays
					// responsive while it works.
					await Task.Run(() => {
						if(_currentConnection == null) {
							_googleEnvironment = null;
							return;
						}

						_googleEnvironment = _currentConnection.RetrieveEnvironment();

					});
				}
				catch(Exception ex) {
					// Nulling the environment makes the check after ShowDialog return early, so
					// the panel stays disabled.
					_googleEnvironment = null;
					XtraMessageBox.Show(this, "An error was encountered while retrieving environment information operation.\r\n\r\n" + ex.Message, Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally {
					// Closing the dialog here is what lets the ShowDialog call below return.
					if(_statusForm != null && !_statusForm.IsDisposed) {
						_statusForm.Close();
						_statusForm.Dispose();
						_statusForm = null;
					}
				}
			};

			try {
				// The dialog receives the retrieval delegate and stays modal until that delegate's
				// finally block closes it.
				_statusForm = new frmStatus(Aldator.Console.Properties.Resources.PRODUCT_NAME, "Retrieving environment info...", false, "Are you sure you want to cancel?", retrieveEnvironmentInfo);
				_statusForm.ShowDialog();

				// This return also skips the timer start at the end, so a failed retrieval leaves
				// the tab idle until a connection is chosen again.
				if(_googleEnvironment == null) {
					return;
				}

				//Notify the user a newer version is available.
				if(_googleEnvironment.NeedsUpdateForConsole) {
					XtraMessageBox.Show(ParentForm, "Some of the latest Google Cloud deployment options are not available in this version of the AldaTor Management console. \r\n\r\nYou can use deployments with this version, but to gain full access to the latest deployment options, you will need to update the console to the latest version.", "Update recommended", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				// Enables the launch-and-scale panel, because the environment is known to be
				// non-null here.
				UpdateEnvironment();
				IEnumerable<GoogleInstanceDTO> instances = _googleEnvironment.GetInstanceDTOs();
				PopulateInstanceView(instances);
				PopulateStoreNameDropdown();
			}
			catch (GooglePermissionException ex) {
				HandleBadConnection (ex);
			} catch (InvalidOperationException ex){
				HandleBadConnection(ex);
			} catch (Exception ex){
				HandleBadConnection (ex);
			}

			// From now on, each tick calls GetInstanceDTOs on the stored environment.
			refreshTimer.Start();
		}

		/// <summary>
		/// Does the same retrieval as EstablishConnection but returns the environment instead of
		/// assigning it, and yields null when no connection is chosen.
		/// </summary>
		Task<GoogleEnvironment> RetrieveEnvironmentInfoAsync () {
			return Task.Run (() => {
				if(_currentConnection == null) {
					return null;
				}

				return _currentConnection.RetrieveEnvironment();
			});
		}

		void HandleBadConnection (Exception ex) {
			// Clearing the flag stops OnSelected from restarting the timer, but it does not stop a
			// timer that is already running.
			_connectionEstablished = false;
			XtraMessageBox.Show (ParentForm, 
								"Unable to retrieve information from Google Cloud.\r\n\r\n" + ex.Message,
			                    "Credentials error");
		}

		void PopulateInstanceView(IEnumerable<GoogleInstanceDTO> instances) {
			if(instances == null) {
				return;
			}

			// Adds a new item to the grid for each new instance. Refreshes each existing item's information too.
			foreach(GoogleInstanceDTO instance in instances) {
				// Items match when the grid item's InstanceId equals the DTO's Id converted to a
				// string. For example, with DTOs A and B and grid items A and C, A is refreshed, B
				// is added, and C is removed below.
				GoogleInstanceGridItem existingInstance = _gridItems.FirstOrDefault(gi => gi. InstanceId == instance.Id.ToString());
				if(existingInstance != null) {
					existingInstance.Refresh(instance);
				}
				else {
					_gridItems.Add (new GoogleInstanceGridItem(instance));
				}
			}

			//Remove old instances that are no longer shown.
			for(int idx = _gridItems.Count - 1; idx >= 0; idx--) {
				// Walking backwards means RemoveAt only shifts items that have already been
				// checked.
				if(!instances.Any(inst => inst.Id.ToString() == _gridItems[idx].InstanceId)) {
					_gridItems.RemoveAt(idx);
				}
			}

			//Update instance count only if dropdown is not open and a store is selected.
			if(!cbExistingStoreNames.IsPopupOpen && cbExistingStoreNames.Text != "<No stores found>") {
				//Count the instances in the current dropdown, these will scale or destroy.
				int selectedStoreCount = instances.Where(i => (i.Status.ToLower() != "stopping") &&
															  (i.Status.ToLower() != "suspending") &&
															  (i.Status.ToLower() != "suspended") &&
															  (i.Status.ToLower() != "terminated") &&
															  i.StoreName == cbExistingStoreNames.Text).Count();

				// Counts every status except the four excluded ones. For example, a selected store
				// with instances that are running, stopping and provisioning shows 2.
				lblInstanceCount.Text = selectedStoreCount.ToString();
			}
		}

		void UpdateEnvironment() {
			if(_googleEnvironment == null) {
				// Tells the user the environment could not be loaded and leaves the panel
				// disabled.
				HandleBadConnection(new InvalidOperationException("Environmental information is unavailable."));
				return;
			}

			pnlLaunchAndScale.Enabled = true;
		}

		void PopulateStoreNameDropdown() {
			//We do not want to update the dropdown list while the user is using it.
			if(cbExistingStoreNames.IsPopupOpen) {
				return;
			}

			//Get all existing store names to populate the dropdown.
			IEnumerable<string> existingStores = _gridItems.Where(gridItem => gridItem.Status.ToLower() == "running").Select(gridItem => gridItem.StoreName).Distinct();

			//Preserve the user's selected dropdown item.
			string selectedStoreName = null;
			// A disabled box shows only the placeholder, so its text is not kept as a previous
			// selection.
			if(cbExistingStoreNames.Enabled) {
				selectedStoreName = cbExistingStoreNames.Text;
			}

			cbExistingStoreNames.Properties.Items.Clear();

			// If the previous selection is no longer listed, the first store is selected. For
			// example, a selection of "b" with a new list of a and c selects a.
			int indexToSelect = 0;
			foreach(string storeName in existingStores) {
				int currentIndex = cbExistingStoreNames.Properties.Items.Add(storeName);

				//We should preserve the user's selected index if possible.
				if(storeName == selectedStoreName) {
					indexToSelect = currentIndex;
				}
			}

			if(cbExistingStoreNames.Properties.Items.Count > 0) {
				cbExistingStoreNames.Enabled = true;
				// Setting the index can raise cbExistingStoreNames_SelectedIndexChanged, which
				// resets the count label and the spin value for that store.
				cbExistingStoreNames.SelectedIndex = indexToSelect;
				spinNewInstanceCount.Enabled = true;
				btnResize.Enabled = true;
				btnDelete.Enabled = true;
				return;
			}

			// We do not want the user to be able to touch controls affecting a non-existant store.
			cbExistingStoreNames.Properties.Items.Add("<No stores found>");
			// PopulateInstanceView checks for this placeholder text to skip its count update.
			cbExistingStoreNames.SelectedIndex = 0;
			cbExistingStoreNames.Enabled = false;
			spinNewInstanceCount.Enabled = false;
			btnResize.Enabled = false;
			btnDelete.Enabled = false;
		}

		void cbExistingStoreNames_SelectedIndexChanged(object sender, EventArgs e) {
			//Preserve user input when number of instances changes.
			if(spinNewInstanceCount.Focused) {
				return;
			}

			GoogleInstanceGridItem retrievedInstance = null;
			// Counts only running instances, while PopulateInstanceView counts every status except
			// four. The label can therefore change after the next tick.
			IEnumerable<GoogleInstanceGridItem> storeInstances = _gridItems.Where(lvItem => lvItem.Status.ToLower() == "running" && lvItem.StoreName == cbExistingStoreNames.Text);
			retrievedInstance = storeInstances.FirstOrDefault();

			//Use the matching store's number of instances as the default spinbox value.
			int numStoreInstances = storeInstances.Count();
			if(numStoreInstances > 0) {
				lblInstanceCount.Text = numStoreInstances.ToString();
				// Defaults the requested size to the current size, so pressing Resize without
				// changing it asks for the same count.
				spinNewInstanceCount.Value = numStoreInstances;
			}
			else {
				lblInstanceCount.Text = "-";
			}

			//Disable buttons if there are no valid options, which shouldn't happen in normal execution.
			if(retrievedInstance == null) {
				// Only disables the controls here; PopulateStoreNameDropdown enables them again
				// when stores exist.
				spinNewInstanceCount.Enabled = false;
				btnResize.Enabled = false;
				btnDelete.Enabled = false;
				return;
			}
		}

		public override void OnSelected() {
			if(_connectionEstablished) {
				refreshTimer.Start();
			}
		}

		public override void OnUnselected() {
			// Stops polling while the tab is hidden.
			refreshTimer.Stop();
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			base.OnHandleDestroyed (e);
		}

		public override void AutoRefresh () {
		}

		async void btnRefresh_Click (object sender, EventArgs e) {
			// Disabling the button keeps a second click from starting an overlapping retrieval.
			btnRefresh.Enabled = false;
			refreshTimer.Stop();

			try {
				// Only replaces the stored environment, and a null result is stored too. The grid
				// is updated from it on the next timer tick.
				_googleEnvironment = await RetrieveEnvironmentInfoAsync();
			}
			catch(Exception ex) {
				HandleBadConnection(ex);
			}

			// Restarted even after a failure, so polling continues.
			refreshTimer.Start();
			btnRefresh.Enabled = true;
		}

		void btnReboot_Click(object sender, EventArgs e) {
			List<string> instancesToReboot = new List<string>();
			GridView view = lvInstances.MainView as GridView;
			// A fresh source is needed because an earlier cancel leaves the old one cancelled.
			_cancellationTokenSource = new CancellationTokenSource();

			// The most that can be selected is the number of instances shown in the grid view, selecting all the instances.
			foreach(int rowIndex in view.GetSelectedRows()) {
				// Rows that are not GoogleInstanceGridItem are skipped, so the confirmation count
				// reflects only real instances.
				GoogleInstanceGridItem item = view.GetRow(rowIndex) as GoogleInstanceGridItem;
				if(item != null) {
					instancesToReboot.Add(item.Name);
				}
			}

			// With nothing selected, no dialog is shown, but the refresh at the end still runs.
			if(instancesToReboot.Count > 0) {
				if(XtraMessageBox.Show(ParentForm, "Reboot " + instancesToReboot.Count.ToString() + " instance(s)?", "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
					return;
				}

				//Function that launches reboot worker, to be used with status form.
				Func<Task> launchRebootWorker = async () => {
					try {
						// One instance is awaited asynchronously; several are passed to
						// RebootInstances, which is called without await.
						if(instancesToReboot.Count == 1) {
							await _googleEnvironment.RebootInstanceAsync(instancesToReboot[0], _progress, _cancellationTokenSource.Token);
						}
						else {
							_googleEnvironment.RebootInstances(instancesToReboot, _progress, _cancellationTokenSource.Token);
						}
					}
					catch(Exception ex) {
						XtraMessageBox.Show(ParentForm, "Unable to reboot instances.\r\n\r\n" + ex.Message, "Google Cloud error");
					}
					finally {
						if(_statusForm != null && !_statusForm.IsDisposed) {
							_statusForm.Close();
							_statusForm.Dispose();
							_statusForm = null;
						}
					}
				};

				_statusForm = new frmStatus("Instance Reboot Status", "Starting reboot worker...", false, "Are you sure that you want to cancel the reboot operation?", launchRebootWorker);
				_statusForm.CancelClicked += _statusForm_CancelClicked;
				_statusForm.ShowDialog();
			}

			//Update instance information.
			btnRefresh_Click(null, null);
		}

		void btnLaunchNew_Click(object sender, EventArgs e) {
			// The panel holding this button is enabled only after an environment has been loaded.
			var launchNew = new frmLaunchNewGoogleGroupWizard(_googleEnvironment.ServiceAccountCredentials, _googleEnvironment, _currentConnection);

			try {
				if(launchNew.InitDialog()) {
					// Opens the wizard on its fourth page, so the wizard must have at least four
					// pages.
					launchNew.wizardControl.SelectedPage = launchNew.wizardControl.Pages[3]; //force goto last page
					launchNew.ShowDialog();
					// Rebuilds the dropdown from the current grid; a new store shows up only once
					// a tick has loaded its running instances.
					PopulateStoreNameDropdown();
				}
			}
			catch(GooglePermissionException ex) {
				XtraMessageBox.Show(ParentForm, ex.Message, "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		void btnResize_Click(object sender, EventArgs e) {
			// Stops before any confirmation dialog when no store is chosen.
			if(string.IsNullOrEmpty(cbExistingStoreNames.Text)) {
				XtraMessageBox.Show(ParentForm, "Please select a store name.", "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				cbExistingStoreNames.Focus();
				return;
			}
			
			_cancellationTokenSource = new CancellationTokenSource();
			if(XtraMessageBox.Show(ParentForm, "Are you sure you want to resize the " + cbExistingStoreNames.Text + " store? This operation may take several minutes.", "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
				return;
			}

			//Function that resizes store, to be used with status form.
			Func<Task> resizeStore = async () => {
				try {
					// The store name and the count are read when the delegate runs, not when it is
					// built. For example, a spin value of 5 for a store of 3 requests 5 instances.
					await _googleEnvironment.ResizeClusterAsync(cbExistingStoreNames.Text, (int)spinNewInstanceCount.Value, _progress, _cancellationTokenSource.Token);
					XtraMessageBox.Show(this, "Store successfully reconfigured.", "AldaTor Management Console");
				}
				catch(OperationCanceledException) {
					XtraMessageBox.Show(this, "The resize operation was cancelled. If any resources were launched prior to the cancellation then you may choose to terminate them manually.", "Resize cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch(Exception ex) {
					XtraMessageBox.Show(this, "An error was encountered during the resize operation.\r\n\r\n" + ex.Message, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally {
					if(_statusForm != null && !_statusForm.IsDisposed) {
						_statusForm.Close();
						_statusForm.Dispose();
						_statusForm = null;
					}
				}
			};

			_statusForm = new frmStatus("Google Cloud Resize Status", "Starting resize worker...", false, "Are you sure that you want to cancel the resize operation?", resizeStore);
			_statusForm.CancelClicked += _statusForm_CancelClicked;
			_statusForm.ShowDialog();
		}

		void _statusForm_CancelClicked(object sender, EventArgs e) {
			// The dialog stays open until the worker's finally block closes it, which happens
			// after the operation notices the cancellation.
			_statusForm.StatusMessage = "Cancellation pending...";
			_cancellationTokenSource.Cancel();
		}

		void refreshTimer_Tick(object sender, EventArgs e) {
			// Stopping here and restarting in finally makes the 3000 ms interval count from the
			// end of each refresh, so slow calls never overlap.
			refreshTimer.Stop();

			try {
				// If the environment is null this throws; the empty catch ignores it and polling
				// continues.
				List<GoogleInstanceDTO> dtos = _googleEnvironment.GetInstanceDTOs();
				// A successful fetch is what lets OnSelected restart the timer later.
				_connectionEstablished = true;
				PopulateInstanceView(dtos);
			}
			catch(Exception) {
			}
			finally {
				refreshTimer.Start();
			}
		}

		void googleConnectionPicker_ConnectionSelected(object sender, EventArgs e) {
			// Stored before EstablishConnection runs, because its worker reads the field.
			_currentConnection = googleConnectionPicker.SelectedConnection;
			EstablishConnection();
		}

		void btnDelete_Click(object sender, EventArgs e) {
			if(string.IsNullOrEmpty(cbExistingStoreNames.Text)) {
				XtraMessageBox.Show(ParentForm, "Please select a store name.", "AldaTor Management Console", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				cbExistingStoreNames.Focus();
				return;
			}

			_cancellationTokenSource = new CancellationTokenSource();
			if(XtraMessageBox.Show(ParentForm, "Are you sure you want to terminate the " + cbExistingStoreNames.Text + " store? This will delete all the resources associated with this store and is irreversible. All data will be lost.", "AldaTor Management Console", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) {
				return;
			}

			//Function that terminates store, to be used with status form.
			Func<Task> terminateStore = async () => {
				try {
					await _googleEnvironment.TerminateStoreAsync(cbExistingStoreNames.Text, _progress, _cancellationTokenSource.Token);
					XtraMessageBox.Show(this, "Store terminated!", "AldaTor Management Console");
				}
				catch(OperationCanceledException) {
					XtraMessageBox.Show(this, "Waiting on terminate operation was cancelled. Amazon Web Services will continue deleting store resources in the background.", "Terminate cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch(Exception ex) {
					XtraMessageBox.Show(this, "An error was encountered during the termination operation.\r\n\r\n" + ex.Message, "Launch error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally {
					if(_statusForm != null && !_statusForm.IsDisposed) {
						_statusForm.Close();
						_statusForm.Dispose();
						_statusForm = null;
					}
				}
			};

			_statusForm = new frmStatus("Google Cloud Termination Status", "Starting termination worker...", false, "Are you sure that you want to cancel the terminate operation?", terminateStore);

			_statusForm.CancelClicked += _statusForm_CancelClicked;
			_statusForm.ShowDialog();
			// Reloads the grid as soon as the dialog closes so the dropdown below no longer lists
			// the terminated store's running instances; failures are ignored.
			try {
				PopulateInstanceView(_googleEnvironment.GetInstanceDTOs());
			}
			catch(Exception) {
			}
			PopulateStoreNameDropdown();
		}

		void btnRefreshStores_Click(object sender, EventArgs e) {
			// Uses only the grid's current contents; nothing new is fetched.
			PopulateStoreNameDropdown();
		}

		void gridView11_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e) {
			var view = sender as GridView;
			if(e.MenuType == GridMenuType.Row) {
				int rowHandle = e.HitInfo.RowHandle;
				// Replaces the default row menu with a single Reboot entry.
				e.Menu.Items.Clear();
				DevExpress.Utils.Menu.DXMenuItem item = new DevExpress.Utils.Menu.DXMenuItem("Reboot", new EventHandler(OnRebootClick));
				// The entry is enabled only when the click landed on a data or group row.
				item.Enabled = view.IsDataRow(rowHandle) || view.IsGroupRow(rowHandle);
				e.Menu.Items.Add(item);
			}
		}

		void OnRebootClick(object sender, EventArgs e) {
			// Reboots the selected rows, which are not necessarily the row that was right-clicked.
			btnReboot_Click(null, null);
		}
	}
}
