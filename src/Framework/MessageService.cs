/*
 * Shows error and warning messages to the user as modal message boxes, each with only an OK
 * button. Callers depend on IMessageService, so a different way of showing messages can replace
 * MessageService without changing them.
 */
using System;
using System.Windows.Forms;
using Cymevio.Framework.Services;

namespace Cymevio.Framework.Services
{
    public interface IMessageService
    {
        void ShowErrorDialog(string message);
        void ShowErrorDialog(Exception exception);
        void ShowWarningDialog(string message);
    }
}

namespace Cymevio.Framework.Win
{
    /// <summary>
    /// Shows the messages in message boxes.
    /// </summary>
    public class MessageService : IMessageService
    {
        public void ShowErrorDialog(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowErrorDialog(Exception exception)
        {
            // Only the exception's own Message is shown. Inner exceptions and the stack trace are
            // not shown.
            ShowErrorDialog(exception.Message);
        }

        public void ShowWarningDialog(string message)
        {
            MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
