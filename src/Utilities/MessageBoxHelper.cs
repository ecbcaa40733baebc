/*
 * Shows modal message boxes captioned with the ApplicationName resource, with the icon fixed by
 * the kind of message.
 */
using System.Windows;
using belteFen.Properties;

namespace belteFen.Utilities
{
    /// <summary>
    /// Message boxes captioned with the application name.
    /// </summary>
    public static class MessageBoxHelper
    {
        public static void ShowError(string message)
        {
            MessageBox.Show(message, Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowInformation(string message)
        {
            MessageBox.Show(message, Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Unlike the other two, lets the caller choose the buttons and returns the one pressed,
        /// such as MessageBoxResult.Yes.
        /// </summary>
        public static MessageBoxResult ShowQuestion(string message, MessageBoxButton buttons)
        {
            return MessageBox.Show(message, Resources.ApplicationName, buttons, MessageBoxImage.Question);
        }
    }
}
