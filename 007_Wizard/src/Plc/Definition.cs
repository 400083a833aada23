using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Wizard.Plc
{
  /// <summary>
  /// One named function of the logic program and the input (or output) it is wired to. IONumber 0 means it is
  /// not wired, and so not selected.
  /// </summary>
  public class Definition : IComparable<Definition>
  {
    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute, DefaultValue(false)]
    public bool IsOutput { get; set; }

    [XmlAttribute]
    public int IONumber { get; set; }

    [XmlElement("Limit", typeof(Function.Limit))]
    [XmlElement("HomeLimit", typeof(Function.HomeLimit))]
    [XmlElement("Home", typeof(Function.Home))]
    public Function Function { get; set; }

    public bool IsSelected
    {
      get { return IONumber > 0; }
    }

    /// <summary>
    /// Inputs before outputs, then by IO number, then by name.
    /// </summary>
    public int CompareTo(Definition other)
    {
      if (IsOutput != other.IsOutput)
        return IsOutput ? 1 : -1;
      if (IONumber != other.IONumber)
        return IONumber.CompareTo(other.IONumber);
      return string.CompareOrdinal(Name, other.Name);
    }
  }
}
