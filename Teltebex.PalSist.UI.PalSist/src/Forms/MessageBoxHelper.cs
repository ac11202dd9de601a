using System.Windows;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
    public enum MessageBoxType
    {
        Information,
        Warning,
        YesNo,
        Wait
    }

    /// <summary>
    /// Shows MessageBoxForm modally over owner (may be null).
    /// </summary>
    public static class MessageBoxHelper
    {
        public static bool? ShowOk(Window owner, string message, MessageBoxType messageType)
        {
            return ShowOk(owner, message, messageType, 0);
        }

        /// <summary>
        /// timeout is in milliseconds; 0 keeps the box until it is closed.
        /// </summary>
        public static bool? ShowOk(Window owner, string message, MessageBoxType messageType, int timeout)
        {
            new MessageBoxForm(owner, message, messageType, timeout).ShowDialog();
            return MessageBoxForm.HelperDialogueResult;
        }

        /// <summary>
        /// True for Yes, false for No, null when the box was closed without an answer.
        /// </summary>
        public static bool? YesNo(Window owner, string message)
        {
            MessageBoxForm.HelperDialogueResult = null;
            return ShowOk(owner, message, MessageBoxType.YesNo, 0);
        }
    }
}
