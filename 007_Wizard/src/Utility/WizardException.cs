using System;
using System.IO;

namespace Wizard.Utility
{
  /// <summary>
  /// An error the wizard has already handled. Callers create it and let it go, so the constructor
  /// records it: it appends the time, the message and the inner exception to the error log.
  /// </summary>
  public class WizardException : Exception
  {
    /// <summary>
    /// The log beside the wizard's program file.
    /// </summary>
    private static readonly string LogFile =
      Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wizard_errors.log");

    public WizardException(string message) : this(message, null)
    {
    }

    public WizardException(string message, Exception innerException) : base(message, innerException)
    {
      try
      {
        File.AppendAllText(LogFile,
          DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine
          + (innerException == null ? "" : innerException + Environment.NewLine));
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        // The callers are already handling a failure; an unwritable log must not add another.
      }
    }
  }
}
