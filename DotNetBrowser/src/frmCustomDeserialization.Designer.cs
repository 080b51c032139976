using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DotNetBrowser
{
    public class frmCustomDeserialization : Form
    {
        private static string _lastOpenedDir;
        private static Point _lastLocation;
        private static Size _lastSize;

        private DeserializerProviderBase _currentProvider;
        private System.ComponentModel.IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private RadioButton radBrowserDefault;
        private RadioButton radCustom;
        private ToolTip toolTipController;
        private Label lblAssembly;
        private ComboBox ddlType;
        private Label lblType;
        private ComboBox ddlMethod;
        private Label lblMethod;
        private OpenFileDialog openFileDialog;
        private DevExpress.XtraEditors.ButtonEdit txtAssembly;
        private DevExpress.XtraEditors.StyleController styleController1;
        public System.Windows.Forms.Label lblInstructions;
        private RadioButton radJSON;
        private Label lblOffset;
        private DevExpress.XtraEditors.SpinEdit spinSkipBytes;
        public DeserializerProviderBase SelectedProvider { get; private set; }

        public frmCustomDeserialization(DeserializerProviderBase currentProvider, string helpText)
        {
            DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont = System.Drawing.SystemFonts.DialogFont;
            this.Font = System.Drawing.SystemFonts.DialogFont;
            InitializeComponent();
            lblInstructions.Text = helpText;
            _currentProvider = currentProvider;
        }

        private void frmCustomDeserialization_Load(object sender, EventArgs e)
        {
            if (_lastSize.Height != 0)
            {
                this.Location = _lastLocation;
                this.Size = _lastSize;
            }
            switch (_currentProvider)
            {
                case null:
                case BinaryFormatterProvider _:
                    radBrowserDefault.Checked = true;
                    break;
                case JsonProvider jp:
                    radJSON.Checked = true;
                    spinSkipBytes.Value = jp.SkipCount;
                    break;
                case CustomDeserializationConfig original:
                    var cp = new CustomDeserializationConfig();
                    cp.Path = original.Path;
                    cp.FullName = original.FullName;
                    cp.DeserializationType = original.DeserializationType;
                    cp.DeserializationMethod = original.DeserializationMethod;
                    try
                    {
                        txtAssembly.Text = cp.Path;
                        toolTipController.SetToolTip(txtAssembly, _currentProvider.FullName);

                        cp.Assembly = Assembly.LoadFrom(cp.Path);
                        PopulateTypeList(cp);

                        int typeIndex = ddlType.FindStringExact(cp.DeserializationType);
                        if (typeIndex > -1)
                        {
                            ddlType.SelectedIndex = typeIndex;
                            PopulateMethodList(cp);
                            int methodIndex = ddlMethod.FindStringExact(cp.DeserializationMethod);
                            if (methodIndex > -1)
                            {
                                ddlMethod.SelectedIndex = methodIndex;
                                radCustom.Checked = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Program.ShowFullErrors)
                        {
                            MessageBox.Show(ex.ToString());
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException("Unsupported deserialization provider " + _currentProvider.GetType().FullName + ".");
            }

            radCustom_CheckedChanged(null, null);
            radJSON_CheckedChanged(null, null);
        }

        private void radCustom_CheckedChanged(object sender, EventArgs e)
        {
            txtAssembly.Enabled = radCustom.Checked;
            txtAssembly.Properties.Buttons[0].Visible = radCustom.Checked;
            ddlType.Enabled = radCustom.Checked;
            ddlMethod.Enabled = radCustom.Checked;
            lblAssembly.Enabled = radCustom.Checked;
            lblMethod.Enabled = radCustom.Checked;
            lblType.Enabled = radCustom.Checked;
            if (radCustom.Checked)
            {
                if (ddlMethod.SelectedIndex == -1)
                {
                    btnOK.Enabled = false;
                }
                else
                {
                    btnOK.Enabled = true;
                }
            }
            else
            {
                btnOK.Enabled = true;
            }
        }

        private void radJSON_CheckedChanged(object sender, EventArgs e)
        {
            spinSkipBytes.Enabled = radJSON.Checked;
            lblOffset.Enabled = radJSON.Checked;
        }

        private void txtAssembly_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (_lastOpenedDir == null)
            {
                _lastOpenedDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
            openFileDialog.InitialDirectory = _lastOpenedDir;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                try
                {
                    radCustom.Tag = null;
                    Assembly assembly = Assembly.LoadFrom(fileInfo.FullName);
                    var cp = new CustomDeserializationConfig();                    
                    cp.Path = fileInfo.FullName;
                    cp.FullName = assembly.FullName;
                    cp.Assembly = assembly;
                    txtAssembly.Text = fileInfo.FullName;
                    toolTipController.SetToolTip(txtAssembly, assembly.FullName);
                    PopulateTypeList(cp);
                    btnOK.Enabled = false;
                }
                catch (BadImageFormatException)
                {
                    MessageBox.Show(string.Format(Properties.Resources.WARN_CANT_LOAD_ASSEMBLY, fileInfo.Name), Properties.Resources.WARN_CANT_LOAD_ASSEMBLY_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Properties.Resources.WARN_CANT_LOAD_ASSEMBLY_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                _lastOpenedDir = fileInfo.DirectoryName;
            }
        }

        private void PopulateTypeList(CustomDeserializationConfig customProvider)
        {
            this.ddlType.Items.Clear();
            this.ddlMethod.Items.Clear();
            Type[] types = null;

            try
            {
                types = customProvider.Assembly.GetTypes();
                radCustom.Tag = customProvider;
            }
            catch (ReflectionTypeLoadException rtle)
            {
                types = rtle.Types;
                if (types == null)
                    return;
                radCustom.Tag = customProvider;
            }
            catch (Exception ex)
            {
                if (Program.ShowFullErrors)
                {
                    MessageBox.Show("Unable to display types for this assembly: " + ex.ToString());
                }
                else
                {
                    MessageBox.Show("Unable to display types for this assembly: " + ex.Message);
                }
                return;
            }
            foreach (Type item in types)
            {
                if (item == null)
                    continue;
                ddlType.Items.Add(item.FullName);
            }
        }

        private void ddlType_SelectedIndexChanged(object sender, EventArgs e)
        {
            CustomDeserializationConfig customProvider = radCustom.Tag as CustomDeserializationConfig;
            string selectedType = ddlType.SelectedItem.ToString();
            if (selectedType != customProvider.DeserializationType)
            {
                customProvider.DeserializationMethod = null;
                customProvider.DeserializationType = selectedType;
            }
            PopulateMethodList(customProvider);
            btnOK.Enabled = false;
        }

        private void PopulateMethodList(CustomDeserializationConfig customProvider)
        {
            ddlMethod.Items.Clear();

            Type deserializationType = null;

            try
            {
                deserializationType = customProvider.Assembly.GetType(customProvider.DeserializationType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unable to list methods for {0}: {1}", customProvider.DeserializationType, ex.Message));
                return;
            }
            foreach (MemberInfo member in deserializationType.GetMembers())
            {
                MethodInfo method = member as MethodInfo;
                if (method != null)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 1)
                    {
                        if (parameters[0].ParameterType != typeof(Stream))
                            continue;
                        if (method.ReturnType == typeof(void))
                            continue;
                        ddlMethod.Items.Add(method.Name);
                    }
                }
            }
        }

        private void ddlMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            (radCustom.Tag as CustomDeserializationConfig).DeserializationMethod = ddlMethod.SelectedItem.ToString();
            btnOK.Enabled = true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (radBrowserDefault.Checked)
            {
                SelectedProvider = BinaryFormatterProvider.Instance;
            }
            else if (radJSON.Checked)
            {
                SelectedProvider = new JsonProvider((int)spinSkipBytes.Value);
            }
            else if (radCustom.Checked)
            {
                // Unchanged, the dialog hands back the provider it was given (the caller keeps a namespace on the default that way).
                var cp = radCustom.Tag as CustomDeserializationConfig;
                var current = _currentProvider as CustomDeserializationConfig;
                SelectedProvider = current != null && cp.Path == current.Path && cp.DeserializationType == current.DeserializationType
                    && cp.DeserializationMethod == current.DeserializationMethod ? current : cp;
            }
            else
            {
                throw new InvalidOperationException("Deserializer not selected.");
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void frmCustomDeserialization_FormClosing(object sender, FormClosingEventArgs e)
        {
            _lastLocation = this.Location;
            _lastSize = this.Size;
        }

        private void frmCustomDeserialization_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, @"..\DotNetBrowser.chm", HelpNavigator.Topic, @"deserialization.html");
        }

        private void spinSkipBytes_Enter(object sender, EventArgs e)
        {
            (sender as DevExpress.XtraEditors.SpinEdit).SelectAll();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCustomDeserialization));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.radBrowserDefault = new System.Windows.Forms.RadioButton();
            this.radCustom = new System.Windows.Forms.RadioButton();
            this.toolTipController = new System.Windows.Forms.ToolTip(this.components);
            this.lblAssembly = new System.Windows.Forms.Label();
            this.ddlType = new System.Windows.Forms.ComboBox();
            this.lblType = new System.Windows.Forms.Label();
            this.ddlMethod = new System.Windows.Forms.ComboBox();
            this.lblMethod = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.txtAssembly = new DevExpress.XtraEditors.ButtonEdit();
            this.styleController1 = new DevExpress.XtraEditors.StyleController(this.components);
            this.lblInstructions = new System.Windows.Forms.Label();
            this.radJSON = new System.Windows.Forms.RadioButton();
            this.lblOffset = new System.Windows.Forms.Label();
            this.spinSkipBytes = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAssembly.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.styleController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinSkipBytes.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(281, 250);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(362, 250);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // radBrowserDefault
            // 
            this.radBrowserDefault.AutoSize = true;
            this.radBrowserDefault.Checked = true;
            this.radBrowserDefault.Location = new System.Drawing.Point(13, 51);
            this.radBrowserDefault.Name = "radBrowserDefault";
            this.radBrowserDefault.Size = new System.Drawing.Size(98, 17);
            this.radBrowserDefault.TabIndex = 1;
            this.radBrowserDefault.TabStop = true;
            this.radBrowserDefault.Text = "&BinaryFormatter";
            this.radBrowserDefault.UseVisualStyleBackColor = true;
            // 
            // radCustom
            // 
            this.radCustom.AutoSize = true;
            this.radCustom.Location = new System.Drawing.Point(13, 130);
            this.radCustom.Name = "radCustom";
            this.radCustom.Size = new System.Drawing.Size(117, 17);
            this.radCustom.TabIndex = 5;
            this.radCustom.Text = "&Custom Deserializer";
            this.toolTipController.SetToolTip(this.radCustom, "Configure a custom deserializer to \r\nallow you to view your objects.");
            this.radCustom.UseVisualStyleBackColor = true;
            this.radCustom.CheckedChanged += new System.EventHandler(this.radCustom_CheckedChanged);
            // 
            // toolTipController
            // 
            this.toolTipController.AutoPopDelay = 20000;
            this.toolTipController.InitialDelay = 500;
            this.toolTipController.ReshowDelay = 100;
            // 
            // lblAssembly
            // 
            this.lblAssembly.AutoSize = true;
            this.lblAssembly.Location = new System.Drawing.Point(32, 157);
            this.lblAssembly.Name = "lblAssembly";
            this.lblAssembly.Size = new System.Drawing.Size(54, 13);
            this.lblAssembly.TabIndex = 6;
            this.lblAssembly.Text = "Assembly:";
            // 
            // ddlType
            // 
            this.ddlType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ddlType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlType.FormattingEnabled = true;
            this.ddlType.Location = new System.Drawing.Point(91, 181);
            this.ddlType.Name = "ddlType";
            this.ddlType.Size = new System.Drawing.Size(346, 21);
            this.ddlType.Sorted = true;
            this.ddlType.TabIndex = 9;
            this.ddlType.SelectedIndexChanged += new System.EventHandler(this.ddlType_SelectedIndexChanged);
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(32, 184);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(34, 13);
            this.lblType.TabIndex = 8;
            this.lblType.Text = "Type:";
            // 
            // ddlMethod
            // 
            this.ddlMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ddlMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMethod.FormattingEnabled = true;
            this.ddlMethod.Location = new System.Drawing.Point(91, 208);
            this.ddlMethod.Name = "ddlMethod";
            this.ddlMethod.Size = new System.Drawing.Size(346, 21);
            this.ddlMethod.TabIndex = 11;
            this.ddlMethod.SelectedIndexChanged += new System.EventHandler(this.ddlMethod_SelectedIndexChanged);
            // 
            // lblMethod
            // 
            this.lblMethod.AutoSize = true;
            this.lblMethod.Location = new System.Drawing.Point(32, 211);
            this.lblMethod.Name = "lblMethod";
            this.lblMethod.Size = new System.Drawing.Size(46, 13);
            this.lblMethod.TabIndex = 10;
            this.lblMethod.Text = "Method:";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Assembly Files (*.exe;*.dll)|*.exe;*.dll";
            this.openFileDialog.Title = "Select .NET Assembly";
            // 
            // txtAssembly
            // 
            this.txtAssembly.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAssembly.Location = new System.Drawing.Point(91, 154);
            this.txtAssembly.Name = "txtAssembly";
            this.txtAssembly.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.txtAssembly.Properties.Appearance.Options.UseBackColor = true;
            this.txtAssembly.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtAssembly.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.txtAssembly.Size = new System.Drawing.Size(346, 20);
            this.txtAssembly.StyleController = this.styleController1;
            this.txtAssembly.TabIndex = 7;
            this.txtAssembly.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txtAssembly_ButtonClick);
            // 
            // styleController1
            // 
            this.styleController1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.styleController1.LookAndFeel.UseWindowsXPTheme = true;
            // 
            // lblInstructions
            // 
            this.lblInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInstructions.AutoEllipsis = true;
            this.lblInstructions.Location = new System.Drawing.Point(13, 13);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(424, 28);
            this.lblInstructions.TabIndex = 0;
            this.lblInstructions.Text = "Instructions";
            // 
            // radJSON
            // 
            this.radJSON.AutoSize = true;
            this.radJSON.Location = new System.Drawing.Point(13, 78);
            this.radJSON.Name = "radJSON";
            this.radJSON.Size = new System.Drawing.Size(53, 17);
            this.radJSON.TabIndex = 2;
            this.radJSON.Text = "&JSON";
            this.radJSON.UseVisualStyleBackColor = true;
            this.radJSON.CheckedChanged += new System.EventHandler(this.radJSON_CheckedChanged);
            // 
            // lblOffset
            // 
            this.lblOffset.AutoSize = true;
            this.lblOffset.Location = new System.Drawing.Point(32, 105);
            this.lblOffset.Name = "lblOffset";
            this.lblOffset.Size = new System.Drawing.Size(104, 13);
            this.lblOffset.TabIndex = 3;
            this.lblOffset.Text = "Start parsing at byte:";
            // 
            // spinSkipBytes
            // 
            this.spinSkipBytes.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinSkipBytes.Location = new System.Drawing.Point(142, 102);
            this.spinSkipBytes.Name = "spinSkipBytes";
            this.spinSkipBytes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinSkipBytes.Properties.IsFloatValue = false;
            this.spinSkipBytes.Properties.Mask.EditMask = "d";
            this.spinSkipBytes.Properties.MaxValue = new decimal(new int[] {
            int.MaxValue,
            0,
            0,
            0});
            this.spinSkipBytes.Properties.NullValuePromptShowForEmptyValue = true;
            this.spinSkipBytes.Size = new System.Drawing.Size(77, 20);
            this.spinSkipBytes.StyleController = this.styleController1;
            this.spinSkipBytes.TabIndex = 4;
            this.spinSkipBytes.Enter += new System.EventHandler(this.spinSkipBytes_Enter);
            // 
            // frmCustomDeserialization
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(449, 285);
            this.Controls.Add(this.spinSkipBytes);
            this.Controls.Add(this.lblOffset);
            this.Controls.Add(this.radJSON);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.txtAssembly);
            this.Controls.Add(this.lblMethod);
            this.Controls.Add(this.ddlMethod);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.ddlType);
            this.Controls.Add(this.lblAssembly);
            this.Controls.Add(this.radCustom);
            this.Controls.Add(this.radBrowserDefault);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(280, 282);
            this.Name = "frmCustomDeserialization";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Configure Deserialization";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCustomDeserialization_FormClosing);
            this.Load += new System.EventHandler(this.frmCustomDeserialization_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmCustomDeserialization_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.txtAssembly.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.styleController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinSkipBytes.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
