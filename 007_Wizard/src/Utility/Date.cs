using System;

namespace Wizard.Utility
{
  /// <summary>
  /// A calendar date, as the logic program's configuration dates it. The default value is
  /// 1-01-0001, the date of files written without a date string.
  /// </summary>
  public struct Date
  {
    private readonly DateTime value;

    private Date(DateTime value)
    {
      this.value = value.Date;
    }

    /// <summary>
    /// Reads text such as "2-11-2020" in the thread's culture.
    /// </summary>
    public static Date Parse(string text) => new Date(DateTime.Parse(text));

    public static bool operator <(Date a, Date b) => a.value < b.value;
    public static bool operator >(Date a, Date b) => a.value > b.value;
    public static bool operator ==(Date a, Date b) => a.value == b.value;
    public static bool operator !=(Date a, Date b) => a.value != b.value;

    public override bool Equals(object obj) => obj is Date other && this == other;
    public override int GetHashCode() => value.GetHashCode();
  }
}
