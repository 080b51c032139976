/*
 * Wraps a drop-down list of connections read from a Config, and the AWS, Azure and Google Cloud
 * subclasses each choose which list to read. Setting ConsoleConfig fills the list, and every
 * opening of the drop-down reads it again, so edits to the settings show up without rebuilding the
 * control. A user's committed choice, or a call to SelectConnection, raises ConnectionSelected;
 * setting SelectedConnection by itself raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Aldator.Console.UserControls
{
    /// <summary>A drop-down of the connections kept in the console's settings; picking one raises ConnectionSelected.</summary>
    public abstract class ConnectionPicker<T> : DevExpress.XtraEditors.XtraUserControl where T : class
    {
        private readonly ComboBox _combo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Name = "cbConnections" };
        private Config _config;

        protected ConnectionPicker()
        {
            Height = 24;
            Controls.Add(_combo);
            // SelectionChangeCommitted fires only on a user's pick, not when code sets
            // SelectedItem, so setting the selection from code stays silent.
            _combo.SelectionChangeCommitted += (s, e) => ConnectionSelected?.Invoke(this, EventArgs.Empty);
            _combo.DropDown += (s, e) => Reload();
        }

        public event EventHandler<EventArgs> ConnectionSelected;

        /// <summary>The connections of this kind in the settings.</summary>
        protected abstract IEnumerable<T> Connections(Config config);

        public Config ConsoleConfig
        {
            get { return _config; }
            set { _config = value; Reload(); }
        }

        public T SelectedConnection
        {
            get { return _combo.SelectedItem as T; }
            set
            {
                // Adding an absent value first lets it be shown and selected even when the
                // settings do not list it; null clears the selection.
                if (value != null && !_combo.Items.Contains(value)) _combo.Items.Add(value);
                _combo.SelectedItem = value;
            }
        }

        /// <summary>Picks a connection as a user would, raising ConnectionSelected.</summary>
        public void SelectConnection(T connection)
        {
            SelectedConnection = connection;
            ConnectionSelected?.Invoke(this, EventArgs.Empty);
        }

        private void Reload()
        {
            // The current pick is saved before the list is cleared and is selected again only if
            // an equal item is still in the settings, so a removed connection leaves nothing
            // selected.
            var selected = SelectedConnection;
            _combo.Items.Clear();
            if (_config == null) return;
            // A null list from Connections is treated as empty.
            foreach (var c in Connections(_config) ?? Enumerable.Empty<T>()) _combo.Items.Add(c);
            if (selected != null && _combo.Items.Contains(selected)) _combo.SelectedItem = selected;
        }
    }
}

namespace Aldator.Console.Aws
{
    public class AwsConnectionPicker : UserControls.ConnectionPicker<AwsConnection>
    {
        protected override IEnumerable<AwsConnection> Connections(Config config) => config.AwsConnections;
    }
}

namespace Aldator.Console.Azure
{
    public class AzureConnectionPicker : UserControls.ConnectionPicker<Aldator.Azure.AzureConnection>
    {
        protected override IEnumerable<Aldator.Azure.AzureConnection> Connections(Config config) => config.AzureConnections;
    }
}

namespace Aldator.Console.GoogleCloud
{
    public class GoogleConnectionPicker : UserControls.ConnectionPicker<Aldator.GoogleCloud.GoogleConnection>
    {
        protected override IEnumerable<Aldator.GoogleCloud.GoogleConnection> Connections(Config config) => config.GoogleConnections;
    }
}
