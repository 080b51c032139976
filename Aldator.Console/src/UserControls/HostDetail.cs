/*
 * Shows one host from the management API in two list views, with status and statistics on one page
 * and configuration on the other, plus buttons to join or leave the store and to restart the
 * service. ShowHost rebuilds both lists from the host's current properties; it runs on
 * construction, on selection, on each auto-refresh tick and after each button action. Button
 * actions run under a wait cursor and pass errors to ExceptionHandler, and the tab is redrawn
 * whether or not the action worked.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Sydavan.ClientMgt;

namespace Aldator.Console.UserControls
{
    /// <summary>
    /// A host's tab: its status and statistics, join/leave and restart, and its configuration
    /// (ports, network and licence information) on a second page.
    /// </summary>
    public class HostDetail : DetailTab
    {
        private readonly IHost _host;
        private readonly XtraTabControl _tabs = new XtraTabControl { Dock = DockStyle.Fill, Name = "tabsHost" };
        private readonly XtraTabPage _statusTab = new XtraTabPage { Text = "Status", Name = "tabStatus" };
        private readonly XtraTabPage _configTab = new XtraTabPage { Text = "Configuration", Name = "tabConfig" };
        private readonly ListView _status = new ListView { Dock = DockStyle.Fill, View = View.Details, Name = "lvHostStatus", FullRowSelect = true };
        private readonly ListView _config = new ListView { Dock = DockStyle.Fill, View = View.Details, Name = "lvHostConfig", FullRowSelect = true };
        private readonly SimpleButton _btnJoinLeave = new SimpleButton { Name = "btnJoinLeave", Width = 120 };
        private readonly SimpleButton _btnRestart = new SimpleButton { Name = "btnRestart", Text = "Restart Service", Width = 120 };

        public HostDetail(IHost host)
        {
            _host = host;
            _status.Columns.Add("Item", 200);
            _status.Columns.Add("Value", 300);
            _config.Columns.Add("Setting", 200);
            _config.Columns.Add("Value", 300);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.Add(_btnJoinLeave);
            buttons.Controls.Add(_btnRestart);
            _statusTab.Controls.Add(_status);
            // The list is added before the bottom-docked button bar, so WinForms docks the bar
            // first and the filled list takes only the space left above it.
            _statusTab.Controls.Add(buttons);
            _configTab.Controls.Add(_config);
            _tabs.TabPages.AddRange(new[] { _statusTab, _configTab });
            Controls.Add(_tabs);
            _btnJoinLeave.Click += btnJoinLeave_Click;
            _btnRestart.Click += btnRestart_Click;
            ShowHost();
        }

        public void SelectConfigTab()
        {
            _tabs.SelectedTabPage = _configTab;
        }

        public override void OnSelected() { ShowHost(); }

        public override void AutoRefresh() { ShowHost(); }

        public override void OnHostUnavailable()
        {
            // The base behaviour disables the tab; all status rows are then replaced by one
            // cannot-connect row, while the configuration page keeps its last values.
            base.OnHostUnavailable();
            _status.Items.Clear();
            _status.Items.Add(new ListViewItem(new[] { "Status", Properties.Resources.CANNOT_CONNECT_TO_SERVICE }));
        }

        /// <summary>
        /// A host counts as joined while Active or still Joining, so the button offers Leave during
        /// a join; every other status offers Join.
        /// </summary>
        private bool IsJoined => _host.Status == HostStatus.Active || _host.Status == HostStatus.Joining;

        private void ShowHost()
        {
            _btnJoinLeave.Text = IsJoined ? "Leave Store" : "Join Store";
            Fill(_status,
                ("Address", _host.Address?.ToString()),
                ("Status", _host.Status.ToString()),
                ("Store name", _host.LocalStoreName),
                ("Server version", _host.ServerVersion?.ToString()),
                ("Objects", _host.ObjectCount.ToString()),
                ("Memory (KB)", _host.ObjectMemoryKBytes.ToString()),
                ("Creates/sec", _host.CreatesPerSecond.ToString()),
                ("Reads/sec", _host.ReadsPerSecond.ToString()),
                ("Updates/sec", _host.UpdatesPerSecond.ToString()),
                ("Deletes/sec", _host.DeletesPerSecond.ToString()));
            Fill(_config,
                ("Network interface", _host.NetInterface?.ToString()),
                ("Subnet mask", _host.SubnetMask?.ToString()),
                ("Server port", _host.ServerPort.ToString()),
                ("Management port", _host.ManagementPort.ToString()),
                ("Interconnect port", _host.InterconnectPort.ToString()),
                ("Use multicast", _host.UseMulticast.ToString()),
                ("Auto join", _host.AutoJoin.ToString()),
                ("Max store memory (MB)", _host.MaxStoreMemory.ToString()),
                ("Licence expiration", DateOrNone(() => _host.LicenseExpirationDate, Properties.Resources.NO_LICENSE_EXPIRATION)),
                ("Maintenance expiration", DateOrNone(() => _host.MaintenanceExpirationDate, Properties.Resources.NO_MAINTENANCE_EXPIRATION)),
                ("GeoServer licensing", _host.GeoServerLicenseMode.ToString()));
        }

        /// <summary>A licence date, or the text for a date that is not set.</summary>
        private static string DateOrNone(Func<DateTime> date, string none)
        {
            // NullDateException marks a date that is not set and maps to the given text; other
            // exceptions reach the caller. Dates use the culture's short format "d".
            try { return date().ToString("d"); }
            catch (NullDateException) { return none; }
        }

        private static void Fill(ListView list, params (string Name, string Value)[] rows)
        {
            // Repainting is held off while the list is cleared and refilled.
            list.BeginUpdate();
            list.Items.Clear();
            // A null value, such as a missing address or version, becomes an empty cell.
            foreach (var r in rows) list.Items.Add(new ListViewItem(new[] { r.Name, r.Value ?? "" }));
            list.EndUpdate();
        }

        private void btnJoinLeave_Click(object sender, EventArgs e)
        {
            using (new WaitCursorManager(this))
            {
                try
                {
                    // The choice follows the host's cached status; Refresh then reads the new
                    // status, which ShowHost below uses to relabel the button.
                    if (IsJoined) _host.Stop(); else _host.Start();
                    _host.Refresh();
                }
                catch (Exception ex) { ExceptionHandler.DispatchException(ex); }
            }
            ShowHost();
        }

        private void btnRestart_Click(object sender, EventArgs e)
        {
            using (new WaitCursorManager(this))
            {
                // If RestartService throws, Refresh is skipped and ShowHost redraws from the
                // values already held.
                try { _host.RestartService(); _host.Refresh(); }
                catch (Exception ex) { ExceptionHandler.DispatchException(ex); }
            }
            ShowHost();
        }
    }
}
