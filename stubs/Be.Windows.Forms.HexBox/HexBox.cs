// Stand-in for Be.Windows.Forms.HexBox (not served): a hex view of a byte provider, written as text
// (offset, sixteen bytes in hex, the same bytes as characters) into a read-only monospaced text box.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
    public interface IByteProvider
    {
        long Length { get; }
        byte ReadByte(long index);
    }

    public class DynamicByteProvider : IByteProvider
    {
        private readonly List<byte> _bytes;

        public DynamicByteProvider(byte[] data)
        {
            _bytes = new List<byte>(data ?? new byte[0]);
        }

        public long Length { get { return _bytes.Count; } }

        public byte ReadByte(long index) { return _bytes[(int)index]; }
    }

    public class HexBox : UserControl
    {
        /// <summary>
        /// Each line here holds sixteen bytes. The library's control has a BytesPerLine property
        /// and, with UseFixedBytesPerLine off, fits the count to its width.
        /// </summary>
        private const int BytesPerLine = 16;
        private readonly TextBox _text = new TextBox();
        private IByteProvider _byteProvider;
        private bool _columnInfoVisible, _lineInfoVisible, _stringViewVisible, _vScrollBarVisible;

        public HexBox()
        {
            _text.Multiline = true;
            _text.ReadOnly = true;
            _text.WordWrap = false;
            _text.Dock = DockStyle.Fill;
            _text.BackColor = SystemColors.Window;
            _text.Font = new Font(FontFamily.GenericMonospace, 10f);
            Controls.Add(_text);
        }

        /// <summary>
        /// ReadOnly, UseFixedBytesPerLine and the two selection colours are only stored and change
        /// nothing. The inner text box is always read-only, so bytes can't be edited as they can in
        /// the library's control.
        /// </summary>
        public bool ReadOnly { get; set; }
        public bool UseFixedBytesPerLine { get; set; }
        public Color SelectionBackColor { get; set; }
        public Color ShadowSelectionColor { get; set; }
        public HexBoxAppearance Appearance => _appearance ?? (_appearance = new HexBoxAppearance(this));
        private HexBoxAppearance _appearance;

        public bool ColumnInfoVisible { get { return _columnInfoVisible; } set { _columnInfoVisible = value; Render(); } }
        public bool LineInfoVisible { get { return _lineInfoVisible; } set { _lineInfoVisible = value; Render(); } }
        public bool StringViewVisible { get { return _stringViewVisible; } set { _stringViewVisible = value; Render(); } }

        public bool VScrollBarVisible
        {
            get { return _vScrollBarVisible; }
            set { _vScrollBarVisible = value; _text.ScrollBars = value ? ScrollBars.Both : ScrollBars.Horizontal; }
        }

        /// <summary>The font of the view; a family that is not installed falls back to the monospaced one.</summary>
        public override Font Font
        {
            get { return _text.Font; }
            set
            {
                base.Font = value;
                _text.Font = value != null && value.FontFamily.Name == value.OriginalFontName
                    ? value : new Font(FontFamily.GenericMonospace, value?.Size ?? 10f);
            }
        }

        public IByteProvider ByteProvider
        {
            get { return _byteProvider; }
            set { _byteProvider = value; Render(); }
        }

        private void Render()
        {
            var sb = new StringBuilder();
            if (_columnInfoVisible)
            {
                if (_lineInfoVisible) sb.Append(' ', 10);
                for (int i = 0; i < BytesPerLine; i++) sb.Append(i.ToString("X2")).Append(' ');
                sb.Append("\r\n");
            }
            long length = _byteProvider == null ? 0 : _byteProvider.Length;
            for (long line = 0; line < length; line += BytesPerLine)
            {
                if (_lineInfoVisible) sb.Append(line.ToString("X8")).Append("  ");
                var chars = new StringBuilder();
                for (long i = line; i < line + BytesPerLine; i++)
                {
                    if (i < length)
                    {
                        byte b = _byteProvider.ReadByte(i);
                        sb.Append(b.ToString("X2")).Append(' ');
                        chars.Append(b >= 0x20 && b < 0x7f ? (char)b : '.');
                    }
                    else
                    {
                        sb.Append("   ");
                    }
                }
                if (_stringViewVisible) sb.Append(' ').Append(chars);
                sb.Append("\r\n");
            }
            _text.Text = sb.ToString();
        }
    }

    /// <summary>The appearance the console's variant of the control sets: its font.</summary>
    public class HexBoxAppearance
    {
        private readonly HexBox _owner;
        public HexBoxAppearance(HexBox owner) { _owner = owner; }
        public Font Font { get { return _owner.Font; } set { _owner.Font = value; } }
        public HexBoxAppearanceOptions Options { get; } = new HexBoxAppearanceOptions();
    }

    public class HexBoxAppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseFont { get; set; }
    }
}
