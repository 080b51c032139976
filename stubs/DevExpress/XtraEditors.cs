// Stand-in for DevExpress.XtraEditors (not served): ButtonEdit, SpinEdit, StyleController and the
// global font setting, built on a TextBox with a button and on a NumericUpDown.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public static class WindowsFormsSettings
    {
        /// <summary>
        /// Only stored in this stub: no control's font changes, unlike DevExpress, which applies it
        /// to its controls.
        /// </summary>
        public static Font DefaultFont { get; set; }
    }

    public class StyleController : Component, ISupportInitialize
    {
        public StyleController() { LookAndFeel = new UserLookAndFeel(); }
        public StyleController(IContainer container) : this() { container?.Add(this); }
        public UserLookAndFeel LookAndFeel { get; private set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>A text box with buttons at its right end; a click on one raises ButtonClick.</summary>
    public class ButtonEdit : UserControl
    {
        private readonly TextBox _text = new TextBox();
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();

        public ButtonEdit()
        {
            Properties = new RepositoryItemButtonEdit(this);
            _buttons.AutoSize = true;
            _buttons.WrapContents = false;
            _buttons.Margin = Padding.Empty;
            _buttons.Dock = DockStyle.Right;
            _text.Dock = DockStyle.Fill;
            Controls.Add(_text);
            Controls.Add(_buttons);
            Height = _text.PreferredHeight;
        }

        public RepositoryItemButtonEdit Properties { get; private set; }
        public StyleController StyleController { get; set; }
        public event ButtonPressedEventHandler ButtonClick;

        public override string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        internal void UpdateEditor()
        {
            // HideTextEditor only makes the text read-only here; DevExpress hides the text area.
            _text.ReadOnly = Properties.TextEditStyle != TextEditStyles.Standard;
            _text.BackColor = Properties.Appearance.Options.UseBackColor ? Properties.Appearance.BackColor : SystemColors.Window;
            _buttons.Controls.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                var b = new Button { Text = eb.Kind == ButtonPredefines.Combo ? "v" : "...", Width = 24, Height = _text.PreferredHeight, Margin = Padding.Empty, Visible = eb.Visible, Tag = eb };
                b.Click += (s, e) => PerformClick((EditorButton)((Button)s).Tag);
                _buttons.Controls.Add(b);
            }
        }

        public void PerformClick(EditorButton button)
        {
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
        }
    }

    /// <summary>A numeric spin box.</summary>
    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Properties = new RepositoryItemSpinEdit(this);
            // The range is 0 to 100 in this stub, while DevExpress treats zero MinValue and
            // MaxValue as no limit.
            Maximum = 100;
        }

        public RepositoryItemSpinEdit Properties { get; private set; }
        public StyleController StyleController { get; set; }
        public SuperToolTip SuperTip { get; set; }

        public object EditValue
        {
            get { return Value; }
            set { Value = value == null ? 0m : Convert.ToDecimal(value); }
        }

        public void SelectAll()
        {
            Select(0, Text.Length);
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        public RepositoryItem() { Appearance = new AppearanceObject(); }
        public AppearanceObject Appearance { get; private set; }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class RepositoryItemButtonEdit : RepositoryItem
    {
        private readonly ButtonEdit _owner;
        private TextEditStyles _textEditStyle;

        internal RepositoryItemButtonEdit(ButtonEdit owner)
        {
            _owner = owner;
            Buttons = new EditorButtonCollection(_owner == null ? (Action)null : _owner.UpdateEditor);
        }

        public EditorButtonCollection Buttons { get; private set; }

        public TextEditStyles TextEditStyle
        {
            get { return _textEditStyle; }
            set { _textEditStyle = value; _owner?.UpdateEditor(); }
        }

        public override void EndInit() { _owner?.UpdateEditor(); }
    }

    public class MaskProperties
    {
        public string EditMask { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
        public object MaskType { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItem
    {
        private readonly SpinEdit _owner;

        internal RepositoryItemSpinEdit(SpinEdit owner)
        {
            _owner = owner;
            Buttons = new EditorButtonCollection(null);
            Mask = new MaskProperties();
        }

        public EditorButtonCollection Buttons { get; private set; }
        public MaskProperties Mask { get; private set; }
        public bool NullValuePromptShowForEmptyValue { get; set; }

        // The Designer sets EditValue before MinValue/MaxValue: the range applies from EndInit.
        public override void BeginInit() { ((System.ComponentModel.ISupportInitialize)_owner).BeginInit(); }
        public override void EndInit() { ((System.ComponentModel.ISupportInitialize)_owner).EndInit(); }

        public bool IsFloatValue
        {
            get { return _owner.DecimalPlaces > 0; }
            set { _owner.DecimalPlaces = value ? 2 : 0; }
        }

        public decimal MaxValue
        {
            get { return _owner.Maximum; }
            set { _owner.Maximum = value; }
        }

        public decimal MinValue
        {
            get { return _owner.Minimum; }
            set { _owner.Minimum = value; }
        }

        public dynamic MaskSettings { get; } = new OptionsBag();
        public Controls.EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get { return _owner.ReadOnly; } set { _owner.ReadOnly = value; } }
        /// <summary>
        /// Only RaiseChanging fires this, and no code in this stub calls it, unlike DevExpress,
        /// which raises it on each change.
        /// </summary>
        public event Controls.ChangingEventHandler EditValueChanging;
        internal bool RaiseChanging(object oldValue, object newValue)
        {
            var e = new Controls.ChangingEventArgs(oldValue, newValue);
            EditValueChanging?.Invoke(_owner, e);
            return !e.Cancel;
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, Glyph }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        private bool _visible = true;
        internal Action Changed;

        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public ButtonPredefines Kind { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Changed?.Invoke(); }
        }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        private readonly Action _changed;

        internal EditorButtonCollection(Action changed) { _changed = changed; }

        public void AddRange(EditorButton[] buttons)
        {
            foreach (var b in buttons) Add(b);
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            item.Changed = _changed;
            base.InsertItem(index, item);
            _changed?.Invoke();
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; private set; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}
