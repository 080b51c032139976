/*
 * Turns an exception into a user-facing reaction chosen by its type: a local service connection
 * failure shows a warning and exits the application, a client management error shows its own
 * message and keeps running, a thread abort is ignored, and anything else opens an internal error
 * dialog before exiting.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Sydavan;
using Sydavan.ClientMgt;

namespace Aldator.Console
{
    public static class ExceptionHandler
    {
        public static void DispatchException(Exception ex)
        {
            if (ex is LocalSvcConnectionException)
            {
                MessageBox.Show(Properties.Resources.CANNOT_CONNECT_TO_SERVICE,
                                Properties.Resources.PRODUCT_NAME,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                Application.Exit();
            }
            else if (ex is ClientManagementException)
            {
                MessageBox.Show(ex.Message,
                                Properties.Resources.PRODUCT_NAME,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
            }
            else if (!(ex is ThreadAbortException))
            {
                // ToString passes the type, message and stack trace to the dialog, not just the
                // message.
                var dialog = new InternalErrorDialog(ex.ToString());
                dialog.ShowDialog();
                Application.Exit();
            }
        }
    }
}
