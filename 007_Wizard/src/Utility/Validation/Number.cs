using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Wizard.Utility.Validation
{
  /// <summary>
  /// Number checks for text boxes, in the culture the pages parse with (the thread's culture).
  /// </summary>
  public static class Number
  {
    /// <summary>
    /// TextChanged handler: drops every character that is not a digit 0-9, so the box holds a
    /// whole number (or nothing).
    /// </summary>
    public static void ValidateTextBoxInputAsInteger(object sender, TextChangedEventArgs e)
    {
      var textBox = (TextBox)sender;
      var digits = new string(textBox.Text.Where(c => c >= '0' && c <= '9').ToArray());
      if (digits != textBox.Text)
      {
        var caret = Math.Min(textBox.CaretIndex, digits.Length);
        textBox.Text = digits;
        textBox.CaretIndex = caret;
      }
    }

    /// <summary>
    /// PreviewTextInput handler: refuses typed text that would leave the box not a number or the
    /// start of one ("-", "1.", "1e").
    /// </summary>
    public static void ValidateTextBoxInputAsDouble(object sender, TextCompositionEventArgs e)
    {
      var textBox = (TextBox)sender;
      var text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
        .Insert(textBox.SelectionStart, e.Text);
      e.Handled = !double.TryParse(text, out _) && !double.TryParse(text + "0", out _);
    }

    /// <summary>
    /// LostFocus handler: text that is not a number is replaced with 0.
    /// </summary>
    public static void IsTextBoxTextDouble(object sender, RoutedEventArgs e)
    {
      var textBox = (TextBox)sender;
      if (!IsTextBoxInputValid(textBox))
      {
        textBox.Text = "0";
      }
    }

    /// <summary>
    /// True when the box's text reads as a number.
    /// </summary>
    public static bool IsTextBoxInputValid(TextBox textBox)
    {
      return double.TryParse(textBox.Text, out _);
    }
  }
}
