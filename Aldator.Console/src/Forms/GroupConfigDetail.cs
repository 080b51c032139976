/*
 * Detail tab that lists a host's peer IP addresses. Three buttons each run a peer-group operation
 * on the host, refresh the host and redraw the list. The list is also rebuilt from the host
 * whenever the tab is selected or auto-refreshed.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Aldator.Console.UserControls;
using Sydavan.ClientMgt;

namespace Aldator.Console.Forms
{
    /// <summary>
    /// Group management for a local host that does not use multicast: its peer hosts, connecting
    /// to them, creating a new peer group and disconnecting from the peers.
    /// </summary>
    public class GroupConfigDetail : DetailTab
    {
        private readonly IHost _host;
        private readonly ListBox _peers = new ListBox { Dock = DockStyle.Fill, Name = "lbPeers" };

        public GroupConfigDetail(IHost host)
        {
            _host = host;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.Add(Button("btnConnect", "Connect to Peers", () => _host.ConnectToPeers()));
            buttons.Controls.Add(Button("btnCreate", "Create Peer Group", () => _host.CreatePeerGroup()));
            buttons.Controls.Add(Button("btnDisconnect", "Disconnect from Peers", () => _host.DisconnectFromPeers()));
            // The Fill list is added first, so the top label and bottom button bar added after it
            // claim their edges and the list takes the remaining space.
            Controls.Add(_peers);
            Controls.Add(new Label { Dock = DockStyle.Top, Text = "Peer hosts of " + _host.Address, Height = 24 });
            Controls.Add(buttons);
            ShowPeers();
        }

        public override void OnSelected() { ShowPeers(); }
        public override void AutoRefresh() { ShowPeers(); }

        /// <summary>
        /// Builds a button whose click shows a wait cursor, runs the action and then _host.Refresh,
        /// and passes any exception to ExceptionHandler. Refresh is skipped when the action throws,
        /// but the peer list is redrawn either way.
        /// </summary>
        private SimpleButton Button(string name, string text, Action action)
        {
            var b = new SimpleButton { Name = name, Text = text, Width = 150 };
            b.Click += (s, e) =>
            {
                using (new WaitCursorManager(this))
                {
                    try { action(); _host.Refresh(); }
                    catch (Exception ex) { ExceptionHandler.DispatchException(ex); }
                }
                ShowPeers();
            };
            return b;
        }

        /// <summary>
        /// Clears first so repeated calls don't duplicate entries; a null address list leaves the
        /// box empty.
        /// </summary>
        private void ShowPeers()
        {
            _peers.Items.Clear();
            if (_host.PeerIpAddresses == null) return;
            foreach (var peer in _host.PeerIpAddresses) _peers.Items.Add(peer.ToString());
        }
    }
}
