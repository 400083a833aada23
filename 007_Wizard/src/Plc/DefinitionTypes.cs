namespace Wizard
{
  /// <summary>
  /// Names of the logic-program definitions the pages look up. They are strings, so the same lookups also
  /// take names that have no constant here, such as "SlavedHomeInput".
  /// </summary>
  public static class DefinitionTypes
  {
    public const string ProbeTripped = "ProbeTripped";
    public const string ProbeDetected = "ProbeDetected";
    public const string TTTripped = "TTTripped";
    public const string TTDetected = "TTDetected";
    public const string LimitAll = "LimitAll";
    public const string HomeAll = "HomeAll";
    public const string AutoSquareRelay = "AutoSquareRelay";
  }
}
