/*
 * Turns the homing and tool-touch-off settings into a FlowDocument holding a title and one
 * two-column table per section. Print saves the open page into Data, collects the rows as strings,
 * then builds the document from them. GetFlowDocument returns the document from the last completed
 * Print, and null before any has completed, so Print has to finish first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

namespace Wizard
{
  /// <summary>
  /// Builds a printable summary of the wizard's data, one table per page.
  /// </summary>
  internal class Printer
  {
    private readonly Data data;

    private FlowDocument document;

    public Printer(Data data)
    {
      this.data = data;
    }

    /// <summary>
    /// The rows are gathered off the UI thread; the document, a UI object, is built back on it.
    /// </summary>
    public async Task Print(Data data)
    {
      // The open page's edits go into data first, as the Save button does, so they are printed too.
      MainWindow.NavigatorMain.SaveCurrentPage();
      // A null argument falls back to the Data given to the constructor. Collect makes only
      // strings and lists and no UI objects, which is why it can go through Task.Run.
      var sections = await Task.Run(() => Collect(data ?? this.data));

      // A ColumnWidth of double.MaxValue keeps the whole document in one column across the page
      // rather than several narrow ones.
      document = new FlowDocument { PagePadding = new Thickness(50), ColumnWidth = double.MaxValue };
      document.Blocks.Add(new Paragraph(new Run(MainWindow.mainWindow.Title)) { FontSize = 20, FontWeight = FontWeights.Bold });
      foreach (var section in sections)
      {
        document.Blocks.Add(new Paragraph(new Run(section.Key)) { FontSize = 16, FontWeight = FontWeights.Bold });
        var table = new Table();
        // The names column is fixed at 300 device-independent units; the values column keeps its
        // default width.
        table.Columns.Add(new TableColumn { Width = new GridLength(300) });
        table.Columns.Add(new TableColumn());
        var rows = new TableRowGroup();
        // Each row is the two-element array made by Row: the setting name first, then its value
        // text.
        foreach (var row in section.Value)
        {
          var tableRow = new TableRow();
          tableRow.Cells.Add(new TableCell(new Paragraph(new Run(row[0]))));
          tableRow.Cells.Add(new TableCell(new Paragraph(new Run(row[1]))));
          rows.Rows.Add(tableRow);
        }
        table.RowGroups.Add(rows);
        document.Blocks.Add(table);
      }
    }

    public IDocumentPaginatorSource GetFlowDocument()
    {
      return document;
    }

    /// <summary>
    /// Sections are kept as a list of pairs so they print in the order they are added: homing
    /// first, then tool touch off.
    /// </summary>
    private static List<KeyValuePair<string, List<string[]>>> Collect(Data data)
    {
      var sections = new List<KeyValuePair<string, List<string[]>>>();

      var homing = data.AxisHoming;
      var axisHoming = new List<string[]>
      {
        Row("Homing type", homing.NoHomeUsed ? "No Homing" : MainWindow.wizardSettings.HomingFileType.ToString()),
        Row("Ignore limit switches during homing", MainWindow.wizardSettings.IgnoreLimitSwitchesDuringHoming),
      };
      foreach (var axis in data.Axes)
      {
        // One row per axis in data.Axes order. For example, an axis homing Minus as second in the
        // sequence reads "direction Minus, sequence 2". The reversed and hardware-paired notes are
        // appended only when set.
        axisHoming.Add(Row("Axis " + axis.AxisNumber + " (" + axis.Label + ")",
          "direction " + axis.HomingDirection + ", sequence " + axis.HomePriority
          + (axis.AxisReversed ? ", reversed" : "") + (axis.HardwarePaired ? ", hardware paired" : "")));
      }
      axisHoming.Add(Row("Axis 4 paired to axis", homing.FourthAxisPairedTo));
      axisHoming.Add(Row("Reverse axis 4 direction", homing.FourthAxisDirectionReversed));
      axisHoming.Add(Row("Axis 5 paired to axis", homing.FifthAxisPairedTo));
      axisHoming.Add(Row("Reverse axis 5 direction", homing.FifthAxisDirectionReversed));
      axisHoming.Add(Row("Auto squaring", homing.IsAutoSquaringSelected));
      axisHoming.Add(Row("Auto squared axis", homing.MasterAxisPairingValue));
      axisHoming.Add(Row("Slave axis alignment distance", homing.Distance));
      axisHoming.Add(Row("Master / slave home input", homing.MasterInput + " / " + homing.SlaveInput));
      axisHoming.Add(Row("Disable Limit All before homing", homing.LimitAllSwitchState));
      axisHoming.Add(Row("Use Limit All as Home All", homing.LimitAllIsHomeAll));
      sections.Add(new KeyValuePair<string, List<string[]>>("Axis Homing", axisHoming));

      var touchOff = data.ToolTouchOff;
      // This section also prints the probe warning and protection settings, which are taken from
      // data.Probing.
      sections.Add(new KeyValuePair<string, List<string[]>>("Tool Touch Off", new List<string[]>
      {
        Row("Tool touch off type", touchOff.ToolTouchOffType),
        Row("Input type", touchOff.ToolTouchOffInputType),
        Row("Tool measurement reference method", touchOff.ToolMeasurementReferenceMethod),
        Row("Use touch off device for Z reference", touchOff.UseProbeDeviceForZRef),
        Row("Subtract touch off device height", touchOff.SubtractTTDeviceHeight),
        Row("Tool touch off height", touchOff.ToolTouchOffHeight),
        Row("X / Z stylus size", touchOff.XStylusSize + " / " + touchOff.ZStylusSize),
        Row("Safety clearance", touchOff.TTSafetyClearance),
        Row("Tool touch off inhibit", touchOff.TTInhibit),
        Row("Return to detector location", touchOff.DetectorLocationReturnPoint),
        Row("Fixed location X / Y / Z", touchOff.FixedTTXPOS + " / " + touchOff.FixedTTYPOS + " / " + touchOff.FixedTTZPOS),
        Row("Tool touch off warning", data.Probing.ProbeWarning),
        Row("Probe protection", data.Probing.ProbeProtection),
      }));

      return sections;
    }

    /// <summary>
    /// ToString gives enum member names and True or False for bools. A null value throws here,
    /// which ends Collect and faults the awaited Print.
    /// </summary>
    private static string[] Row(string name, object value)
    {
      return new[] { name, value.ToString() };
    }
  }
}
