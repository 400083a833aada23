namespace Wizard.Utility
{
  public static class Constants
  {
    /// <summary>
    /// How long, in milliseconds, the wizard waits for the control to answer before it asks
    /// whether to keep waiting.
    /// </summary>
    public const int ConnectionTimeoutTime = 30000;
  }
}
