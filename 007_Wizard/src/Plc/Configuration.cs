using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Wizard.Utility;

namespace Wizard.Plc
{
  /// <summary>
  /// The control's logic-program configuration: the definitions with the inputs and outputs they are wired to,
  /// and the date of the version it was written from. The wizard ships the current version; a configuration
  /// dated before it is outdated.
  /// </summary>
  [XmlRoot("PlcConfiguration")]
  public class Configuration
  {
    private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Configuration));

    /// <summary>
    /// The date of the configuration the control has; 1-01-0001 when it carries none.
    /// </summary>
    internal DateTime controlDate;

    /// <summary>
    /// The date of the configuration this wizard ships.
    /// </summary>
    internal DateTime shippedDate;

    private Configuration latest;

    /// <summary>
    /// The text last read from or written to the control's file; null while the control has no file.
    /// </summary>
    private string written;

    [XmlAttribute("Date")]
    public string DateText { get; set; }

    [XmlElement("Definition")]
    public List<Definition> Items { get; set; } = new List<Definition>();

    /// <summary>
    /// Reads the control's configuration, or the shipped one while the control has none, and dates both.
    /// </summary>
    internal static Configuration Load(string controlFile, string shippedFile)
    {
      var latest = Read(shippedFile);
      var controlHasFile = File.Exists(controlFile);
      var configuration = Read(controlHasFile ? controlFile : shippedFile);
      // The wizard keeps the definitions sorted; an order of its own is no change to the control's file.
      configuration.Items.Sort();
      configuration.written = controlHasFile ? configuration.ToXml() : null;
      configuration.latest = latest;
      configuration.controlDate = ParseDate(configuration.DateText);
      configuration.shippedDate = ParseDate(latest.DateText);
      return configuration;
    }

    internal void Write(string path)
    {
      using (var writer = new StreamWriter(path))
      {
        Serializer.Serialize(writer, this);
      }
      written = ToXml();
    }

    /// <summary>
    /// True when the definitions or the date differ from the control's file.
    /// </summary>
    public bool HasChanged()
    {
      return ToXml() != written;
    }

    /// <summary>
    /// Brings the configuration to the shipped version, keeping the input or output of every definition the
    /// control's configuration already had. It is written with the next save.
    /// </summary>
    public bool DoUpdate(Data data)
    {
      try
      {
        foreach (var definition in latest.Items)
        {
          var current = Items.Find(x => x.Name == definition.Name && x.IsOutput == definition.IsOutput);
          if (current != null)
            definition.IONumber = current.IONumber;
        }
        Items.Clear();
        Items.AddRange(latest.Items);
        Items.Sort();
        DateText = latest.DateText;
        controlDate = shippedDate;
        MainWindow.mainWindow.UpdateNeeded = false;
        data.UpdateHomeLimitTable();
        return true;
      }
      catch (Exception exception)
      {
        new WizardException(exception.Message, exception);
        return false;
      }
    }

    private static Configuration Read(string path)
    {
      using (var reader = new StreamReader(path))
      {
        return (Configuration)Serializer.Deserialize(reader);
      }
    }

    private static DateTime ParseDate(string text)
    {
      return DateTime.Parse(string.IsNullOrEmpty(text) ? "1-01-0001" : text);
    }

    private string ToXml()
    {
      using (var writer = new StringWriter())
      {
        Serializer.Serialize(writer, this);
        return writer.ToString();
      }
    }
  }
}
