// Stand-in for the DevExpress editor controls (not served) that the console and the browser controls use:
// the members they call, on plain Windows Forms controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl { }

    public class XtraForm : Form
    {
        public dynamic IconOptions { get; } = new OptionsBag();
        public dynamic LookAndFeel { get; } = new OptionsBag();
        public dynamic Appearance { get; } = new OptionsBag();
    }

    public class XtraScrollableControl : Panel, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public XtraScrollableControl() { AutoScroll = true; }
    }

    public class PanelControl : Panel, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public event XtraPaintEventHandler PaintEx;
        protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); PaintEx?.Invoke(this, new XtraPaintEventArgs(e.Graphics, e.ClipRectangle)); }
        public new BorderStyles BorderStyle { get; set; }
    }

    public class SplitGroupPanel : PanelControl { }

    /// <summary>Two panels side by side with a splitter between them; SplitterPosition is the first panel's width.</summary>
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private readonly Splitter _splitter = new Splitter { Dock = DockStyle.Left, Width = 5 };

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel { Dock = DockStyle.Left, Width = 200, Name = "Panel1" };
            Panel2 = new SplitGroupPanel { Dock = DockStyle.Fill, Name = "Panel2" };
            Controls.Add(Panel2);
            Controls.Add(_splitter);
            Controls.Add(Panel1);
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public int SplitterPosition { get { return Panel1.Width; } set { if (value > 0) Panel1.Width = value; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A label that sizes itself to its text (Vertical: its height to the text wrapped at its width) unless AutoSizeMode is None.</summary>
    public class LabelControl : Label, System.ComponentModel.ISupportInitialize
    {
        private LabelAutoSizeMode _autoSizeMode;
        public LabelControl() { AutoSize = true; }
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public dynamic Appearance { get; } = new OptionsBag();
        public dynamic AppearanceDisabled { get; } = new OptionsBag();
        public LabelAutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set { _autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None && value != LabelAutoSizeMode.Vertical; }
        }
        public new BorderStyles BorderStyle { get; set; }
        public object StyleController { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (_autoSizeMode == LabelAutoSizeMode.Vertical) Height = TextRenderer.MeasureText(Text, Font, new Size(Width, 0), TextFormatFlags.WordBreak).Height + Padding.Vertical;
        }
    }

    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    /// <summary>A label that looks like a link and raises HyperlinkClick when clicked (a plain Label: Mono's LinkLabel painter can fail on a link region it has not laid out yet).</summary>
    public class HyperlinkLabelControl : Label, System.ComponentModel.ISupportInitialize
    {
        public HyperlinkLabelControl()
        {
            ForeColor = System.Drawing.Color.Blue;
            Cursor = Cursors.Hand;
        }
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public object StyleController { get; set; }
        public event HyperlinkClickEventHandler HyperlinkClick;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Any click on the label raises HyperlinkClick with the whole Text in this stub, while
            // DevExpress raises it only for a click on a link inside the text.
            HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Text = Text });
        }
    }

    public class SimpleButton : Button, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public object StyleController { get; set; }
        public dynamic ImageOptions { get; } = new OptionsBag();
        public dynamic Appearance { get; } = new OptionsBag();
    }

    /// <summary>Base of the text editors: Properties, EditValue and the tooltip.</summary>
    public class TextEdit : TextBox, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public TextEdit() { Properties = new RepositoryItemTextEdit(this); }
        public RepositoryItemTextEdit Properties { get; }
        public object StyleController { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public virtual object EditValue { get { return Text; } set { Text = value?.ToString() ?? ""; } }
        public event EventHandler EditValueChanged { add { TextChanged += value; } remove { TextChanged -= value; } }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Both; }
    }

    public class ComboBoxEdit : ComboBox, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public ComboBoxEdit() { Properties = new RepositoryItemComboBox(this); }
        public RepositoryItemComboBox Properties { get; }
        public object StyleController { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public bool IsPopupOpen => DroppedDown;
        /// <summary>The selected item, or the typed text (the edit value) when it is not one of the items.</summary>
        public new object SelectedItem { get { return base.SelectedItem ?? (Text.Length > 0 ? Text : null); } set { base.SelectedItem = value; } }
        public object EditValue { get { return SelectedItem ?? (object)Text; } set { base.SelectedItem = value; if (base.SelectedItem == null) Text = value?.ToString() ?? ""; } }
        public event CloseUpEventHandler CloseUp;
        public event EventHandler Popup { add { DropDown += value; } remove { DropDown -= value; } }
        public event InvalidValueExceptionEventHandler InvalidValue;

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // The handler's AcceptValue and Value are read back by nothing here, so setting
            // AcceptValue to false keeps no old value as it does in DevExpress.
            CloseUp?.Invoke(this, new CloseUpEventArgs(SelectedItem));
        }

        /// <summary>
        /// InvalidValue fires only when this is called; no validation of the typed text raises it
        /// here, unlike DevExpress.
        /// </summary>
        internal void RaiseInvalidValue() { InvalidValue?.Invoke(this, new InvalidValueExceptionEventArgs()); }
    }

    public class CheckEdit : CheckBox, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }
        public RepositoryItemCheckEdit Properties { get; }
        public object StyleController { get; set; }
        public object EditValue { get { return Checked; } set { Checked = value is bool b && b; } }

        /// <summary>Check edits of one radio group (Properties.RadioGroupIndex) under one parent: checking one unchecks the others.</summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Checked && Properties.RadioGroupIndex != null && Parent != null)
                foreach (var other in Parent.Controls.OfType<CheckEdit>())
                    if (other != this && Equals(other.Properties.RadioGroupIndex, Properties.RadioGroupIndex)) other.Checked = false;
            base.OnCheckedChanged(e);
        }
    }

    public class ListBoxControl : ListBox, System.ComponentModel.ISupportInitialize
    {
        void System.ComponentModel.ISupportInitialize.BeginInit() { }
        void System.ComponentModel.ISupportInitialize.EndInit() { }
        public object StyleController { get; set; }
        /// <summary>
        /// Descending is not kept: any order other than None sorts ascending in this stub, unlike
        /// DevExpress, which sorts descending.
        /// </summary>
        public SortOrder SortOrder { get { return Sorted ? SortOrder.Ascending : SortOrder.None; } set { Sorted = value != SortOrder.None; } }
        public new List<object> SelectedItems => new List<object>(base.SelectedItems.Cast<object>());

        private ListBoxDrawItemEventHandler _drawItem;
        /// <summary>Owner drawing: each item is handed to DrawItem; one the handler leaves is drawn as text.</summary>
        public new event ListBoxDrawItemEventHandler DrawItem
        {
            add { _drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; }
            remove { _drawItem -= value; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (_drawItem == null || e.Index < 0 || e.Index >= Items.Count) return;
            e.DrawBackground();
            var args = new ListBoxDrawItemEventArgs(e, Items[e.Index]);
            _drawItem(this, args);
            if (!args.Handled) TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left);
        }
    }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(DrawItemEventArgs e, object item) { Graphics = e.Graphics; Bounds = e.Bounds; Index = e.Index; Item = item; State = e.State; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public int Index { get; }
        public object Item { get; }
        public DrawItemState State { get; }
        public dynamic Appearance { get; } = new OptionsBag();
        public dynamic Cache { get; } = new OptionsBag();
        public bool Handled { get; set; }
    }
    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public enum ListBoxSortOrder { None, Ascending, Descending }

    /// <summary>A modal message box built on a plain form (so a test can find and answer it in OpenForms).</summary>
    public static class XtraMessageBox
    {
        /// <summary>
        /// Both flags are only stored; AllowHtmlText renders no HTML tags here as it does in
        /// DevExpress.
        /// </summary>
        public static bool SmartTextWrap { get; set; }
        public static bool AllowHtmlText { get; set; }

        public static DialogResult Show(string text) { return Show(null, text, "", MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(string text, string caption) { return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return Show(null, text, caption, buttons, MessageBoxIcon.None); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return Show(null, text, caption, buttons, icon); }
        /// <summary>
        /// The default-button argument is dropped in this stub, so the first button always becomes
        /// the accept button, unlike DevExpress, which honours it.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def) { return Show(null, text, caption, buttons, icon); }
        public static DialogResult Show(IWin32Window owner, string text) { return Show(owner, text, "", MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(IWin32Window owner, string text, string caption) { return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) { return Show(owner, text, caption, buttons, MessageBoxIcon.None); }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton def) { return Show(owner, text, caption, buttons, icon); }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Shown from a worker thread: shown on the UI thread of the program's first form instead
            // (Mono's Windows Forms draws from one thread only).
            var ui = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && !f.IsDisposed);
            if (ui != null && ui.InvokeRequired)
                return (DialogResult)ui.Invoke(new Func<DialogResult>(() => Show(null, text, caption, buttons, icon)));
            // The icon reaches no form in this stub, so no icon is shown, unlike DevExpress.
            using (var f = new XtraMessageBoxForm(text, caption, buttons))
                return owner == null ? f.ShowDialog() : f.ShowDialog(owner);
        }
    }

    public class XtraMessageBoxForm : Form
    {
        public string MessageText { get; }

        public XtraMessageBoxForm(string text, string caption, MessageBoxButtons buttons)
        {
            MessageText = text;
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Padding = new Padding(12) };
            panel.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(480, 0) });
            var row = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.YesNoCancel: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.RetryCancel: results = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                default: results = new[] { DialogResult.OK }; break;
            }
            for (int i = results.Length - 1; i >= 0; i--)
            {
                var b = new Button { Text = results[i].ToString(), DialogResult = results[i] };
                row.Controls.Add(b);
                if (i == 0) AcceptButton = b;
            }
            panel.Controls.Add(row);
            Controls.Add(panel);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor properties: the options the Designer sets are kept in a bag; the ones the code reads act on the editor.</summary>
    public class RepositoryItemTextEdit : OptionsBagItem
    {
        private readonly TextBox _owner;
        public RepositoryItemTextEdit(TextBox owner) { _owner = owner; }
        public bool ReadOnly { get { return _owner.ReadOnly; } set { _owner.ReadOnly = value; } }
        public BorderStyles BorderStyle { get; set; }
        public dynamic Mask { get; } = new OptionsBag();
        public dynamic MaskSettings { get; } = new OptionsBag();
        public dynamic AppearanceReadOnly { get; } = new OptionsBag();
        /// <summary>
        /// Zero or less gives a 32767-character limit in this stub, while DevExpress treats zero as
        /// no limit.
        /// </summary>
        public int MaxLength { get { return _owner.MaxLength; } set { _owner.MaxLength = value > 0 ? value : 32767; } }
        public char PasswordChar { get { return _owner.PasswordChar; } set { _owner.PasswordChar = value; } }
        public bool UseSystemPasswordChar { get { return _owner.UseSystemPasswordChar; } set { _owner.UseSystemPasswordChar = value; } }
        public string NullValuePrompt { get; set; }
        public bool NullValuePromptShowForEmptyValue { get; set; }
        public bool WordWrap { get { return _owner.WordWrap; } set { _owner.WordWrap = value; } }
        public ScrollBars ScrollBars { get { return _owner.ScrollBars; } set { _owner.ScrollBars = value; } }
    }

    public class RepositoryItemComboBox : OptionsBagItem
    {
        private readonly ComboBoxEdit _owner;
        public RepositoryItemComboBox(ComboBoxEdit owner) { _owner = owner; Buttons = new EditorButtonCollection(() => { }); }
        public ComboBoxItemCollection Items => _items ?? (_items = new ComboBoxItemCollection(_owner.Items));
        private ComboBoxItemCollection _items;
        public event EventHandler SelectedIndexChanged { add { _owner.SelectedIndexChanged += value; } remove { _owner.SelectedIndexChanged -= value; } }
        public event EventHandler Popup { add { _owner.DropDown += value; } remove { _owner.DropDown -= value; } }
        public event CloseUpEventHandler CloseUp { add { _owner.CloseUp += value; } remove { _owner.CloseUp -= value; } }
        /// <summary>
        /// Nothing in this stub raises EditValueChanging, unlike DevExpress, which raises it before
        /// each edit value change.
        /// </summary>
        public event ChangingEventHandler EditValueChanging;
        public DevExpress.Utils.DefaultBoolean AllowNullInput { get; set; }
        public EditorButtonCollection Buttons { get; }
        public TextEditStyles TextEditStyle
        {
            get { return _owner.DropDownStyle == ComboBoxStyle.DropDownList ? TextEditStyles.DisableTextEditor : TextEditStyles.Standard; }
            set { _owner.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList; }
        }
        public bool Sorted { get { return _owner.Sorted; } set { _owner.Sorted = value; } }
        /// <summary>
        /// Only stored in this stub: the combo box stays editable, unlike DevExpress, where it
        /// makes the editor read-only.
        /// </summary>
        public bool ReadOnly { get; set; }
        public string NullValuePrompt { get; set; }
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public dynamic Mask { get; } = new OptionsBag();
        public dynamic MaskSettings { get; } = new OptionsBag();
    }

    /// <summary>The combo box's items, taking any sequence in AddRange.</summary>
    public class ComboBoxItemCollection : System.Collections.IEnumerable
    {
        private readonly ComboBox.ObjectCollection _items;
        internal ComboBoxItemCollection(ComboBox.ObjectCollection items) { _items = items; }
        public int Count => _items.Count;
        public object this[int index] { get { return _items[index]; } set { _items[index] = value; } }
        public int Add(object item) => _items.Add(item);
        public void AddRange(System.Collections.IEnumerable items) { foreach (var i in items) _items.Add(i); }
        public void Clear() { _items.Clear(); }
        public bool Contains(object item) => _items.Contains(item);
        public int IndexOf(object item) => _items.IndexOf(item);
        public void Insert(int index, object item) { _items.Insert(index, item); }
        public void Remove(object item) { _items.Remove(item); }
        public void RemoveAt(int index) { _items.RemoveAt(index); }
        /// <summary>
        /// Both calls do nothing in this stub, unlike DevExpress, which defers updates until
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public System.Collections.IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class RepositoryItemCheckEdit : OptionsBagItem
    {
        private readonly CheckEdit _owner;
        public RepositoryItemCheckEdit(CheckEdit owner) { _owner = owner; }
        public string Caption { get { return _owner.Text; } set { _owner.Text = value; } }
        public dynamic CheckBoxOptions { get; } = new OptionsBag();
        public object RadioGroupIndex { get; set; }
        public bool AutoWidth { get { return _owner.AutoSize; } set { _owner.AutoSize = value; } }
        public bool ReadOnly { get { return !_owner.AutoCheck; } set { _owner.AutoCheck = !value; } }
    }

    /// <summary>Base of the editor properties: appearance options kept, BeginInit/EndInit of the Designer.</summary>
    public class OptionsBagItem : ISupportInitialize
    {
        public dynamic Appearance { get; } = new OptionsBag();
        public dynamic AppearanceFocused { get; } = new OptionsBag();
        public dynamic AppearanceDisabled { get; } = new OptionsBag();
        public dynamic AllowFocused { get; set; }
        public string NullText { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum CheckBoxStyle { Default, CheckBox, Radio, SvgCheckBox, SvgCheckBox1, SvgRadioButton, SvgRadioButton1, SvgRadioButton2, SvgRadio1, SvgRadio2, SvgToggle1, SvgStar1 }
    public enum EditValueChangedFiringMode { Default, Buffered }

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value) { Value = value; AcceptValue = true; }
        public object Value { get; set; }
        public bool AcceptValue { get; set; }
        public PopupCloseMode CloseMode { get; set; }
    }
    public enum PopupCloseMode { Normal, Cancel, Immediate, CloseUpKey, ButtonClick }
    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class InvalidValueExceptionEventArgs : EventArgs
    {
        public ExceptionMode ExceptionMode { get; set; }
        public string ErrorText { get; set; }
    }
    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public enum ExceptionMode { Default, DisplayError, ThrowException, NoAction, Ignore }
    public delegate void InvalidValueExceptionEventHandler(object sender, InvalidValueExceptionEventArgs e);
}
