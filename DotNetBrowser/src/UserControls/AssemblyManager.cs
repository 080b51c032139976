/*
 * Shows the user assemblies held in the shared frmMain.UserAssemblies dictionary as a two-column
 * list, and lets the user add them or mark them for removal. The Add button opens a file dialog.
 * AddAssembly then loads the chosen file, records it in the dictionary, stores its folder in the
 * static Config, rebuilds the list and raises the static NewAssemblyLoaded event. Remove only sets
 * a flag on the selected entries, and RefreshAssemblyList hides flagged entries on each rebuild.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DotNetBrowser.UserControls
{
    /// <summary>
    /// The "Loaded Assemblies" pane: the user assemblies whose types the browser deserializes. Add loads
    /// an assembly at once and keeps its path for the next start; Remove drops the path when the browser closes.
    /// </summary>
    public class AssemblyManager : UserControl
    {
        private ToolStrip toolStrip;
        private ToolStripButton toolAdd;
        private ToolStripButton toolRemove;
        private ListView lvAssemblies;
        private ColumnHeader colName;
        private ColumnHeader colPath;
        private OpenFileDialog openFileDialog;

        /// <summary>The browser's settings (the folder last browsed).</summary>
        public static Config Config { get; set; }

        /// <summary>Raised when the user has loaded an assembly.</summary>
        public static event EventHandler NewAssemblyLoaded;

        public AssemblyManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list from frmMain.UserAssemblies and skips entries marked for removal. Each
        /// row shows the assembly's simple name, or the file name when no assembly object is held.
        /// Each row also carries its UserAssembly in Tag so the Remove button can reach it.
        /// </summary>
        public void RefreshAssemblyList()
        {
            lvAssemblies.BeginUpdate();
            lvAssemblies.Items.Clear();
            foreach (UserAssembly ua in frmMain.UserAssemblies.Values)
            {
                if (ua.MarkedForRemoval) continue;
                var item = new ListViewItem(ua.Assembly != null ? ua.Assembly.GetName().Name : Path.GetFileName(ua.Path));
                item.SubItems.Add(ua.Path);
                item.Tag = ua;
                lvAssemblies.Items.Add(item);
            }
            lvAssemblies.EndUpdate();
        }

        /// <summary>Loads the assembly at this path into the browser.</summary>
        public void AddAssembly(string path)
        {
            Assembly a;
            try
            {
                // A file that is not a valid assembly gets the resource warning with its file
                // name, and any other load error shows its own message. In both cases nothing is
                // recorded and no event is raised.
                a = Assembly.LoadFrom(path);
            }
            catch (BadImageFormatException)
            {
                MessageBox.Show(string.Format(Properties.Resources.WARN_CANT_LOAD_ASSEMBLY, Path.GetFileName(path)),
                    Properties.Resources.WARN_CANT_LOAD_ASSEMBLY_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.WARN_CANT_LOAD_ASSEMBLY_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Keyed by full assembly name, so loading the same identity again from another path
            // replaces the earlier entry.
            frmMain.UserAssemblies[a.FullName] = new UserAssembly(a, path, false);
            // Config may be null, and then the folder is simply not remembered.
            if (Config != null) Config.LastAssemblyManagerDir = Path.GetDirectoryName(path);
            RefreshAssemblyList();
            if (NewAssemblyLoaded != null) NewAssemblyLoaded(this, EventArgs.Empty);
        }

        private void toolAdd_Click(object sender, EventArgs e)
        {
            // The dialog opens in the last folder used, when one is known.
            if (Config != null && Config.LastAssemblyManagerDir != null) openFileDialog.InitialDirectory = Config.LastAssemblyManagerDir;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) AddAssembly(openFileDialog.FileName);
        }

        private void toolRemove_Click(object sender, EventArgs e)
        {
            // Only flags each selected entry through its Tag; the rebuild that follows then hides
            // it.
            foreach (ListViewItem item in lvAssemblies.SelectedItems)
            {
                ((UserAssembly)item.Tag).MarkedForRemoval = true;
            }
            RefreshAssemblyList();
        }

        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolAdd = new System.Windows.Forms.ToolStripButton();
            this.toolRemove = new System.Windows.Forms.ToolStripButton();
            this.lvAssemblies = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colPath = new System.Windows.Forms.ColumnHeader();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolAdd,
                this.toolRemove});
            this.toolStrip.Name = "toolStrip";
            // 
            // toolAdd
            // 
            this.toolAdd.Image = Properties.Resources._assembly;
            this.toolAdd.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.toolAdd.Name = "toolAdd";
            this.toolAdd.Text = "Add...";
            this.toolAdd.Click += new System.EventHandler(this.toolAdd_Click);
            // 
            // toolRemove
            // 
            this.toolRemove.Image = Properties.Resources.Delete;
            this.toolRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolRemove.Name = "toolRemove";
            this.toolRemove.Text = "Remove";
            this.toolRemove.Click += new System.EventHandler(this.toolRemove_Click);
            // 
            // lvAssemblies
            // 
            this.lvAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colName,
                this.colPath});
            this.lvAssemblies.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvAssemblies.FullRowSelect = true;
            this.lvAssemblies.HideSelection = false;
            this.lvAssemblies.Name = "lvAssemblies";
            this.lvAssemblies.View = System.Windows.Forms.View.Details;
            // 
            // colName
            // 
            this.colName.Text = "Assembly";
            this.colName.Width = 120;
            // 
            // colPath
            // 
            this.colPath.Text = "Path";
            this.colPath.Width = 300;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = ".NET assemblies (*.dll;*.exe)|*.dll;*.exe|All files (*.*)|*.*";
            this.openFileDialog.Title = "Load Assembly";
            // 
            // AssemblyManager
            // 
            this.Controls.Add(this.lvAssemblies);
            this.Controls.Add(this.toolStrip);
            this.Name = "AssemblyManager";
            this.Size = new System.Drawing.Size(200, 300);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
