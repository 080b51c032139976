/*
 * Runs the main browser window: on load it checks the server, restores the size, dock layout and
 * menu checks from the saved configuration, loads the listed user assemblies, picks the
 * deserializers and then fills the application list. Choosing an application refreshes the object
 * list, and choosing an object passes its value to a detail pane that is created on first use.
 * Loaded assemblies and chosen deserializers are kept in static dictionaries, which the assembly
 * resolver reads and which are exposed through internal static properties. On closing, the same
 * settings are written back into the configuration and saved; this is skipped when the form closed
 * before the configuration was loaded.
 */
using System;
using System.IO;
using System.Web;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Sydavan.Client;

namespace DotNetBrowser
{
   // Main application form
   public partial class frmMain : System.Windows.Forms.Form
   {
      // Constructor      
      public frmMain()
      {
         // Required for Windows Form Designer support
         // Handle styling
         DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont = SystemFonts.DialogFont;
         // Both fonts are set before InitializeComponent, so the controls created there start from
         // the system dialog font.
         Font = SystemFonts.DialogFont;

         InitializeComponent();

         // The icon depends on the runtime's major version: below 4 uses Icon_2, exactly 4 uses
         // Icon_4, and any later major version keeps the icon set by the designer.
         if (Environment.Version.Major < 4) Icon = Properties.Resources.Icon_2;
         else if (Environment.Version.Major == 4) Icon = Properties.Resources.Icon_4;

         // Hooks the resolver so that when the runtime cannot bind an assembly by name, the
         // handler below can answer with one of the assemblies loaded from user paths.
         AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
      }

      private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
      {
         // The lookup is an exact match of the requested display name against the
         // Assembly.FullName keys, so a request naming a different version or public key token is
         // not matched.
         if (_userAssemblies.ContainsKey(args.Name)) return _userAssemblies[args.Name].Assembly;
         // Returning null tells the runtime that this handler could not supply the assembly.
         return null;
      }

      /// <summary>
      /// Loaded in frmMain_Load, after the server check; it stays null when that check closes the
      /// form, and FormClosing tests for that.
      /// </summary>
      private Config _config;

      /// <summary>
      /// Keyed by Assembly.FullName. Dictionary.Add throws on a repeated key, and the load loop
      /// catches that, so a second path that yields an already loaded assembly is skipped.
      /// </summary>
      private static Dictionary<string, UserAssembly> _userAssemblies = new Dictionary<string, UserAssembly>();
      /// <summary>
      /// Per-application deserializers keyed by the uint ids taken from the configuration's
      /// NamespaceDeserializers; FormClosing copies them back into it.
      /// </summary>
      private static Dictionary<uint, DeserializerProviderBase> _applicationDeserializers = new Dictionary<uint, DeserializerProviderBase>();
      /// <summary>
      /// Load assigns this on every path, falling back to BinaryFormatterProvider.Instance when
      /// nothing usable is configured.
      /// </summary>
      private static DeserializerProviderBase _globalDeserializer = null;

      internal static Dictionary<string, UserAssembly> UserAssemblies
      {
         get { return _userAssemblies; }
         set { _userAssemblies = value; }
      }

      internal static Dictionary<uint, DeserializerProviderBase> ApplicationDeserializers
      {
         get { return _applicationDeserializers; }
         set { _applicationDeserializers = value; }
      }

      /// <summary>
      /// The default-deserialization dialog replaces this value through the setter.
      /// </summary>
      internal static DeserializerProviderBase GlobalDeserializer
      {
         get { return _globalDeserializer; }
         set { _globalDeserializer = value; }
      }

      /// <summary>
      /// Created on the first non-null object selection and reused after that; toggling object
      /// inspection sets it back to null so the next selection builds a new one.
      /// </summary>
      private DotNetBrowser.UserControls.ObjectPane _detailControl;

      private void frmMain_Load(object sender, System.EventArgs e)
      {
         Text= "AldaTor Object Browser";

         // The server check runs before anything else is loaded.
         bool check = ServerStatus.CheckAndDiagnose();

          // Don't continue if we couldn't connect
          if (!check)
         {
            // Closing here leaves _config null, so FormClosing saves nothing and the stored
            // settings stay as they were.
            Close();
            return;
         }

         // Load configuration
         _config = Config.Load();
         DotNetBrowser.UserControls.AssemblyManager.Config = _config;

         // The saved size is used only when both sides are strictly smaller than the primary
         // screen. For example, 1024x768 on a 1920x1080 screen is restored, while 1920x1000 keeps
         // the designer size because the width is not smaller.
         bool resize = _config.WindowWidth < Screen.PrimaryScreen.Bounds.Width;
         resize = resize && _config.WindowHeight < Screen.PrimaryScreen.Bounds.Height;

         if (resize)
         {
            Width = _config.WindowWidth;
            Height = _config.WindowHeight;
         }

         // Any saved state other than Maximized, including Minimized, opens the window in the
         // Normal state.
         if (_config.WindowState == FormWindowState.Maximized) WindowState = FormWindowState.Maximized;
         else WindowState = FormWindowState.Normal;

         // I don't know why they put the version number inside the layout property, but
         // attempting to restore a layout without it results in a huge deserialization
         // stack trace.
         this.dockManager1.LayoutVersion = "2";

         // Dock config
         if (_config.DockConfig != null)
         {
            // The bytes come from the layout saved in FormClosing; an exception from a damaged or
            // mismatched stream is ignored and loading continues.
            try
            {
               MemoryStream m = new MemoryStream(_config.DockConfig);
               this.dockManager1.RestoreLayoutFromStream(m);
               m.Close();
            }
            catch { }
         }

         // Reset to the plain caption; appList_AppSelected later appends the selected
         // application's name to it.
         this.dockObjectList.Text = "Objects";

         // Show panels that were hidden
         if (this.dockApps.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Hidden) this.dockApps.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
         // Only panels restored as Hidden are forced visible; other states such as AutoHide are
         // kept. Together with dockPanel_ClosingPanel, this keeps the panels reachable.
         if (this.dockObjectList.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Hidden) this.dockObjectList.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
         if (this.dockLoadedAssemblies.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Hidden) this.dockLoadedAssemblies.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;

         // These checks are written back to the configuration in FormClosing.
         objectInspectionToolStripMenuItem.Checked = _config.EnableObjectInspection;
         mnuHideEmpty.Checked = _config.HideEmptyNamespaces;

         // Load user assemblies and event handlers
         if (_config.UserAssemblyPaths != null)
         {
            // We can use the return values from LoadFrom to add them directly to UserAssembly
            // however, if there was an exception while loading the file, the path won't be
            // saved as a valid path in the .config file since we won't be able to properly
            // deserialize the object.
            foreach (string path in _config.UserAssemblyPaths)
            {
               // Each path is loaded on its own, so one failure does not stop the rest. Because
               // FormClosing rebuilds the path list from _userAssemblies, a path skipped here,
               // including a duplicate FullName, is dropped on the next save.
               try
               {
                  Assembly a= Assembly.LoadFrom(path);
                  _userAssemblies.Add(a.FullName, new UserAssembly(a, path, false));
               }
               catch { }
            }
         }
         DotNetBrowser.UserControls.AssemblyManager.NewAssemblyLoaded += new EventHandler(AssemblyMgr_NewAssemblyLoaded);
         // Runs after the saved user assemblies are loaded, so the first fill of the list includes
         // them.
         this.assemblyManager.RefreshAssemblyList(); // Force the assembly list control to go ahead and populate its list

         // Wire up our event handlers
         this.appList.AppSelected += new EventHandler<AppSelectedEventArgs>(appList_AppSelected);
         this.appList.DeserializerChanged += new EventHandler<EventArgs>(appList_DeserializerChanged);
         this.objectList.ObjectSelected += new EventHandler<ObjectSelectedEventArgs>(objectList_ObjectSelected);
         this.objectList.ObjectCountChanged += new EventHandler<ObjectCountChangedEventArgs>(objectList_ObjectCountChanged);

         // Stays blank until the object list raises its first ObjectCountChanged.
         this.lblCount.Text = String.Empty;

         // Load up deserializers
         if (_config.GlobalDeserializer != null)
         {
            // If it's a custom serializer, we need to load up the assembly before we can deserialize it...
            CustomDeserializationConfig cdcGlobal = _config.GlobalDeserializer as CustomDeserializationConfig;
            // A custom configuration names an assembly path. The assembly is loaded from that path
            // before the configuration is used, and if loading throws, the default falls back to
            // BinaryFormatterProvider.Instance.
            if (cdcGlobal != null)
            {
               try
               {
                  Assembly a = Assembly.LoadFrom(cdcGlobal.Path);
                  _globalDeserializer = cdcGlobal;
               }
               catch
               {
                  _globalDeserializer = BinaryFormatterProvider.Instance;
               }
            }
            else
            {
               _globalDeserializer = _config.GlobalDeserializer;
            }
         }
         else
         {
            _globalDeserializer = BinaryFormatterProvider.Instance;
         }

         if (_config.NamespaceDeserializers != null)
         {
            foreach (KeyValuePair<uint,DeserializerProviderBase> pair in _config.NamespaceDeserializers)
            {
               CustomDeserializationConfig cdc = pair.Value as CustomDeserializationConfig;
               // Unlike the global case, a custom entry whose assembly fails to load is left out
               // with no fallback. Since FormClosing writes this dictionary back, that entry also
               // disappears from the saved configuration.
               if (cdc != null)
               {
                  try
                  {
                     Assembly a = Assembly.LoadFrom(cdc.Path);
                     _applicationDeserializers.Add(pair.Key, cdc);
                  }
                  catch 
                  { }
               }
               else _applicationDeserializers.Add(pair.Key, pair.Value);
            }
         }

         // Start the logging thread. This isn't synchronous when it connects - it just sets a
         // variable that the thread will use to connect when it's alive, so it doesn't matter
         // if the connection attempt fails at this point.
         try
         {
            DataAccessor.ConcurrentRequests = 32;
            DataAccessor da = new DataAccessor(Guid.NewGuid());
            da.Read();
         }
         catch { }

         // Takes the text after the last space of the EULA resource, in lower case. When there is
         // no space, LastIndexOf returns -1, so the index is 0 and the whole text is used.
         // FormClosing clears this string again.
         int index = Properties.Resources.EULA.LastIndexOf(' ') + 1;
         string atom = Properties.Resources.EULA.Substring(index).ToLower();
         GlobalNamespace.SetLogString(atom);

         // Filled after the AppSelected and ObjectSelected handlers are wired, so a selection made
         // during the fill already reaches the object list.
         this.appList.RefreshList();

         // WinXP : Enable tree view Vista-style with expand/collapse lines
         if (Environment.OSVersion.Platform == PlatformID.Win32NT)
         {
            SetWindowTheme(appList.lvApps.Handle, "Explorer", null);
            SetWindowTheme(objectList.lvObjects.Handle, "Explorer", null);
         }
      }

      private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
      {
         Close();
      }

      // if we are coming from find, navigate to the object
      public void NavigateToObject(StateServerKey key)
      {
         // The search has two stages: the object is looked up only when its application was found.
         // A miss at either stage shows the same message.
         bool error= false;
         
         // the AppList control should be refreshed before passing in the selected items here.
         bool found = this.appList.SelectByAppId((key.AppId));
         if (found == false)
            error = true;
         else
         {
            // the ObjectList control should be refreshed before passing in the selected items  here.
            found = this.objectList.SelectByStateServerKey(key);
            if (found == false)
               error = true;
         }

         if (error)
         {
            MessageBox.Show(DotNetBrowser.Properties.Resources.INFO_PARENT_DOESNT_EXIST, DotNetBrowser.Properties.Resources.INFO_FIND_NO_OBJ_TITLE, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
         }
      }

      private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
      {
         // Set first, before the settings are saved.
         objectList.RefreshId= -1;

         // Save properties
         if (_config != null)
         {
            // In the Normal state both size and state are saved. When maximized only the state is
            // saved, so the last normal size is kept for the next start. When minimized nothing
            // about the window is stored.
            if (WindowState == FormWindowState.Normal)
            {
               _config.WindowWidth= this.Width;
               _config.WindowHeight= this.Height;
               _config.WindowState= this.WindowState;
            }
            else if (WindowState == FormWindowState.Maximized)
            {
               _config.WindowState = FormWindowState.Maximized;
            }

            // The dock layout is stored as raw bytes, which frmMain_Load reads back with
            // RestoreLayoutFromStream.
            MemoryStream m = new MemoryStream();
            this.dockManager1.SaveLayoutToStream(m);
            _config.DockConfig = m.ToArray();

            // The path list is rebuilt from scratch, and entries marked for removal are left out,
            // so a removal takes effect at the next start.
            if (_config.UserAssemblyPaths == null) _config.UserAssemblyPaths = new System.Collections.Specialized.StringCollection();
            else _config.UserAssemblyPaths.Clear();
            foreach (UserAssembly ua in _userAssemblies.Values)
            {
               if (!ua.MarkedForRemoval) _config.UserAssemblyPaths.Add(ua.Path);
            }
            _config.EnableObjectInspection = objectInspectionToolStripMenuItem.Checked;
            _config.HideEmptyNamespaces = mnuHideEmpty.Checked;

            // Cleared and refilled from the static dictionary, so entries removed during the
            // session are not kept.
            if (_config.NamespaceDeserializers == null) _config.NamespaceDeserializers = new Dictionary<uint, DeserializerProviderBase>();
            else _config.NamespaceDeserializers.Clear();

            foreach (uint id in _applicationDeserializers.Keys)
			   {
			      _config.NamespaceDeserializers.Add(id, _applicationDeserializers[id]);
			   }

            if (_globalDeserializer == null)
            {
               _config.GlobalDeserializer = null;
            }
            else
            {
               _config.GlobalDeserializer = _globalDeserializer;
            }

            // Saved only after every field above has been updated.
            _config.Save();

         }
         // clear the log string
         GlobalNamespace.ClearLogString();
      }

      private void mnuFind_Click(object sender, System.EventArgs e)
      {
         objectList.toolFind_Click(null, null);
      }

      private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
      {
         frmAbout frm = new frmAbout();
         frm.Show(this);
      }

      private void AssemblyMgr_NewAssemblyLoaded(object sender, System.EventArgs e)
      {
         if (_detailControl != null) _detailControl.RefreshView();
      }

      private void appList_DeserializerChanged(object sender, EventArgs e)
      {
         if (_detailControl != null) _detailControl.RefreshView();
      }

      private void helpContentsToolStripMenuItem_Click(object sender, System.EventArgs e)
      {
         Help.ShowHelp(this, @"..\DotNetBrowser.chm");
      }

      /// <summary>
      /// The check is flipped, the current pane is discarded, and the selection is replayed, so
      /// objectList_ObjectSelected builds a new ObjectPane for the same item. When nothing is
      /// selected, it only returns.
      /// </summary>
      private void objectInspectionToolStripMenuItem_Click(object sender, System.EventArgs e)
      {
         objectInspectionToolStripMenuItem.Checked = !objectInspectionToolStripMenuItem.Checked;
         pnlDetail.Controls.Clear();
         _detailControl = null;
         this.objectList_ObjectSelected(null, new ObjectSelectedEventArgs(objectList.SelectedItem));
      }

      private void mnuHideEmpty_Click(object sender, System.EventArgs e)
      {
         // The application list is rebuilt after the check changes.
         this.mnuHideEmpty.Checked = !mnuHideEmpty.Checked;
         appList.RefreshList();
      }

      private void mnuCopy_Click(object sender, System.EventArgs e)
      {
         // The copy goes to whichever part holds focus, tested in order: application list, object
         // list, then a visible detail pane. If none of them holds focus, nothing is copied.
         if (appList.ContainsFocus) appList.copyNameToolStripMenuItem_Click(null, null);
         else if (objectList.ContainsFocus) objectList.copyNameToolStripMenuItem_Click(null, null);
         else if (_detailControl != null && _detailControl.Visible && _detailControl.ContainsFocus) _detailControl.OnCopyToClipboard();
      }

      private void appList_AppSelected(object sender, AppSelectedEventArgs e)
      {
         this.objectList.RefreshList(e.SelectedItem);

         // For example, selecting an application shown as "Orders" sets the caption to "Objects -
         // Orders".
         dockObjectList.Text = "Objects - " + e.SelectedItem.Text;
      }

      private void objectList_ObjectSelected(object sender, ObjectSelectedEventArgs e)
      {
         // A cleared selection hides the pane but keeps it, so the next selection only shows it
         // again.
         if (e.SelectedItem == null)
         {
            if (_detailControl != null) _detailControl.Visible = false;
            return;
         }

         if (_detailControl != null) _detailControl.Visible = true;

         if (_detailControl == null)
         {
            _detailControl = new DotNetBrowser.UserControls.ObjectPane();
            pnlDetail.Controls.Clear();
            pnlDetail.Controls.Add(_detailControl);
            _detailControl.Dock = DockStyle.Fill;

            // ObjectLoaded is subscribed only when the pane is created, so reusing the pane never
            // attaches the handler twice.
            _detailControl.ObjectLoaded += new EventHandler<EventArgs>(detailControl_ObjectLoaded);
         }
         _detailControl.OnSelected(e.SelectedItem.Value);
      }

      private void detailControl_ObjectLoaded(object sender, EventArgs e)
      {
         // After the detail pane finishes loading, focus goes back to the object list view.
         objectList.lvObjects.Focus();
      }

      private void objectList_ObjectCountChanged(object sender, ObjectCountChangedEventArgs e)
      {
         // For example, a count of 12 shows "12 objects".
         this.lblCount.Text = e.ObjectCount.ToString() + " objects";
      }

      private void dockPanel_ClosingPanel(object sender, DevExpress.XtraBars.Docking.DockPanelCancelEventArgs e)
      {
         // Cancelling every close request keeps dock panels from being closed; the assemblies
         // panel can be brought back through mnuAssemblies.
         e.Cancel = true;
      }

      private void defaultDeserializationToolStripMenuItem_Click(object sender, System.EventArgs e)
      {
         // The dialog is disposed when the using block ends. Cancelling leaves the current default
         // deserializer unchanged.
         using (DotNetBrowser.frmCustomDeserialization frm = new frmCustomDeserialization(null, "Select the default .NET method for the Object Browser to use when deserializing objects. Individual application namespaces can override this setting."))
         {
            if (frm.ShowDialog() == DialogResult.OK)
            {
               GlobalDeserializer = frm.SelectedProvider;
               // Uses the same refresh as a per-application deserializer change, so the detail
               // pane is redrawn with the new default.
               appList_DeserializerChanged(null, null);
            }
         }
      }

      private void clearStoreToolStripMenuItem_Click(object sender, System.EventArgs e)
      {
         // This connection check comes before the confirmation, so an offline user is never asked
         // and the store is left alone.
         if (!ServerStatus.CanConnect(true))
         {
            MessageBox.Show(DotNetBrowser.Properties.Resources.WARN_CANT_PERFORM_WHILE_OFFLINE, DotNetBrowser.Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
         }
         // Button2 makes No the default answer, so pressing Enter does not clear the store.
         DialogResult result = MessageBox.Show(DotNetBrowser.Properties.Resources.WARN_CONFIRM_CLEAR_STORE,
            DotNetBrowser.Properties.Resources.WARN_CONFIRM_CLEAR_TITLE,
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Exclamation,
            MessageBoxDefaultButton.Button2);

         if (result == DialogResult.Yes)
         {
            try
            {
               Sydavan.Client.DataAccessor.ClearAllObjects();
            }
            catch (Sydavan.Client.StateServerException)
            {
               MessageBox.Show(DotNetBrowser.Properties.Resources.WARN_SERVICE_UNAVAILABLE, DotNetBrowser.Properties.Resources.PRODUCT_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

               // we can't do anything w/o AldaTor running so must exit ObjectBrowser
               Application.Exit();
               // Aborting the current thread after Application.Exit keeps the list refreshes below
               // from running.
               System.Threading.Thread.CurrentThread.Abort();
            }

            // Both lists are reloaded after a successful clear so they no longer show the removed
            // objects.
            appList.RefreshList();
            objectList.RefreshList();
         }
      }

      private void dockManager1_LayoutUpgrade(object sender, DevExpress.Utils.LayoutUpgradeEventArgs e)
      {
         // We're upgrading from pre 1.4.0 version
         if (e.PreviousVersion == "")
         {
            // For the previous version tested above, the loaded-assemblies panel is registered
            // with the dock manager, docked on the right and set to auto-hide, so an older saved
            // layout still includes it.
            this.dockLoadedAssemblies.Register(this.dockManager1);
            this.dockLoadedAssemblies.DockTo(DevExpress.XtraBars.Docking.DockingStyle.Right);
            this.dockLoadedAssemblies.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
         }
      }

      private void mnuAssemblies_Click(object sender, System.EventArgs e)
      {
         dockLoadedAssemblies.Show();
      }
   }
}
