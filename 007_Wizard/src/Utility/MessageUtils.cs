using System.Windows;
using Wizard.Resources.Strings;

namespace Wizard.Utility
{
  /// <summary>
  /// Message boxes under the wizard's title. They are called from the UI thread, the connection
  /// timeout timer and the save worker.
  /// </summary>
  public static class MessageUtils
  {
    public static MessageBoxResult ShowErrorMessage(string message, MessageBoxButton buttons = MessageBoxButton.OK)
    {
      return Show(message, buttons, MessageBoxImage.Error);
    }

    public static MessageBoxResult ShowWarningMessage(string message, MessageBoxButton buttons = MessageBoxButton.OK)
    {
      return Show(message, buttons, MessageBoxImage.Warning);
    }

    public static MessageBoxResult ShowInfoMessage(string message, MessageBoxButton buttons)
    {
      return Show(message, buttons, MessageBoxImage.Information);
    }

    public static MessageBoxResult ShowQuestionMessage(string message, MessageBoxButton buttons)
    {
      return Show(message, buttons, MessageBoxImage.Question);
    }

    /// <summary>
    /// A warning the user may accept (OK) or back out of (Cancel).
    /// </summary>
    public static MessageBoxResult ShowContinueWarningMessage(string message)
    {
      return Show(message, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
    }

    /// <summary>
    /// MessageBox.Show without an owner window may be called from any thread, so the timer and the
    /// save worker show their boxes directly, even while MainWindow's constructor holds the UI thread.
    /// </summary>
    private static MessageBoxResult Show(string message, MessageBoxButton buttons, MessageBoxImage icon)
    {
      return MessageBox.Show(message, Messages.MessageboxTitle, buttons, icon);
    }
  }
}
