using System;
using System.Windows;
using System.Windows.Threading;
using Wizard.Resources.Strings;

namespace Wizard.Utility
{
  /// <summary>
  /// Message boxes under the wizard's title. They are called from the UI thread, the connection
  /// timeout timer and the save worker, so each box is shown on the UI thread.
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

    private static MessageBoxResult Show(string message, MessageBoxButton buttons, MessageBoxImage icon)
    {
      Func<MessageBoxResult> show = () => MessageBox.Show(message, Messages.MessageboxTitle, buttons, icon);
      var dispatcher = Application.Current?.Dispatcher;
      if (dispatcher == null || dispatcher.CheckAccess())
        return show();

      // While MainWindow's constructor waits for the control, the UI thread takes no work, and the
      // timeout prompt still has to appear. A box that has not started on the UI thread within half
      // a second is taken back and shown on the calling thread instead.
      var operation = dispatcher.BeginInvoke(show);
      if (operation.Wait(TimeSpan.FromMilliseconds(500)) != DispatcherOperationStatus.Completed && operation.Abort())
        return show();
      operation.Wait();
      return (MessageBoxResult)operation.Result;
    }
  }
}
