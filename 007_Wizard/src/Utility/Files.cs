namespace Wizard.Utility
{
  public static class Files
  {
    /// <summary>
    /// While this file is in the control's folder (the working folder), CNCPipe's Job.RunCommand
    /// refuses to run commands.
    /// </summary>
    public const string ClientLock = @".\clientlocked.txt";
  }
}
