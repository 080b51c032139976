/*
 * Lists one remote store's name, status, access mode, management port, SSL flag and gateways as
 * item and value rows. The rows are rebuilt from the store object on construction, on selection
 * and on each auto-refresh tick.
 */
using System.Windows.Forms;
using Sydavan.ClientMgt;

namespace Aldator.Console.UserControls
{
    /// <summary>A remote store's tab: its status, access mode, management port and gateways.</summary>
    public class RemoteStoreDetail : DetailTab
    {
        private readonly IRemoteStore _remStore;
        private readonly ListView _info = new ListView { Dock = DockStyle.Fill, View = View.Details, Name = "lvRemoteStore", FullRowSelect = true };

        public RemoteStoreDetail(IRemoteStore remStore)
        {
            _remStore = remStore;
            _info.Columns.Add("Item", 200);
            _info.Columns.Add("Value", 300);
            Controls.Add(_info);
            ShowStore();
        }

        public override void OnSelected() { ShowStore(); }
        public override void AutoRefresh() { ShowStore(); }

        private void ShowStore()
        {
            // Repainting is held off while the rows are cleared and added again.
            _info.BeginUpdate();
            _info.Items.Clear();
            _info.Items.Add(new ListViewItem(new[] { "Name", _remStore.Name }));
            _info.Items.Add(new ListViewItem(new[] { "Status", _remStore.Status.ToString() }));
            _info.Items.Add(new ListViewItem(new[] { "Access mode", _remStore.AccessMode.ToString() }));
            _info.Items.Add(new ListViewItem(new[] { "Management port", _remStore.ManagementPort.ToString() }));
            _info.Items.Add(new ListViewItem(new[] { "Use SSL", _remStore.UseSSL.ToString() }));
            // A null gateway list adds no rows; otherwise each gateway gets a row numbered from 1,
            // so index 1 shows as "Gateway 2", with the value "address:port".
            if (_remStore.Gateways != null)
                for (int i = 0; i < _remStore.Gateways.Count; i++)
                    _info.Items.Add(new ListViewItem(new[] { "Gateway " + (i + 1), _remStore.Gateways[i].IPAddress + ":" + _remStore.Gateways[i].Port }));
            _info.EndUpdate();
        }
    }
}
