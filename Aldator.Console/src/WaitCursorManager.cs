using System;
using System.Windows.Forms;

namespace Aldator.Console
{
    /// <summary>Shows the wait cursor on a control until disposed, then puts back the cursor it had.</summary>
    public sealed class WaitCursorManager : IDisposable
    {
        private readonly Control _control;
        private readonly Cursor _previous;

        public WaitCursorManager(Control control)
        {
            _control = control;
            if (_control == null) return;
            _previous = _control.Cursor;
            _control.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            if (_control != null && !_control.IsDisposed) _control.Cursor = _previous;
        }
    }
}
