using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Wizard.Resources.Strings;
using Wizard.Utility;

namespace Wizard.Homing
{
  /// <summary>
  /// The homing program the control runs, in its folder. Each axis gets one line in HomePriority order:
  /// M91 homes it to minus, M92 to plus, and an axis homed in place gets a comment instead of a move, so
  /// LoadConfiguration can read the choice back. Software-paired slaves (label 'N') follow their master.
  /// </summary>
  public class Manager
  {
    private const string FileName = "homing.mac";

    private static readonly Regex AxisLine =
      new Regex(@"^\s*(?:(M91|M92)\s*/\s*([A-Z])|;\s*([A-Z]) homes in place)", RegexOptions.IgnoreCase);

    private readonly Data data;

    private readonly string file;

    public Manager(Data data)
    {
      this.data = data;
      file = Path.Combine(MainWindow.rootPath, FileName);
    }

    /// <summary>
    /// Priorities the wizard kept stay. Without any, the page's default order is taken: mill, router and
    /// plasma home axis 3 first, then 2, then 1; lathe homes in axis order. Further axes follow in axis order.
    /// </summary>
    public void InitHomePriority()
    {
      if (data.Axes.Exists(axis => axis.HomePriority != 0))
        return;
      foreach (var axis in data.Axes)
        axis.HomePriority = axis.AxisNumber;
      if (!MainWindow.mainWindow.IsLathe)
      {
        data.Axis1.HomePriority = 3;
        data.Axis3.HomePriority = 1;
      }
    }

    /// <summary>
    /// Takes each listed axis's direction from the program and its priority from the line order. Axes the
    /// program does not list keep theirs.
    /// </summary>
    public void LoadConfiguration()
    {
      if (!File.Exists(file))
        return;
      var priority = 0;
      foreach (var line in File.ReadAllLines(file))
      {
        var match = AxisLine.Match(line);
        if (!match.Success)
          continue;
        var label = char.ToUpperInvariant((match.Groups[2].Success ? match.Groups[2] : match.Groups[3]).Value[0]);
        var axis = data.Axes.Find(x => x.Label != 'N' && char.ToUpperInvariant(x.Label) == label);
        if (axis == null)
          continue;
        if (!match.Groups[1].Success)
          axis.HomingDirection = Direction.InPlace;
        else if (match.Groups[1].Value.ToUpperInvariant() == "M91")
          axis.HomingDirection = Direction.Minus;
        else
          axis.HomingDirection = Direction.Plus;
        axis.HomePriority = ++priority;
      }
    }

    /// <summary>
    /// Writes the program for the homing method. Automatic and reference-mark homing move each axis to its
    /// switch. Simple, ClearPath hard-stop and absolute-encoder homing move no axis: home is where the machine
    /// stands, or the drives and encoders find it; No Homing moves none either. A Custom program is the user's
    /// own and is left as it is.
    /// With software pairing, auto squaring homes Z first, then the unpaired axes, then the paired masters;
    /// hardware pairing keeps the sequence.
    /// </summary>
    public void SaveConfiguration(HomeFileType type, bool autoSquaring, bool anyHardwarePaired)
    {
      if (type == HomeFileType.Custom)
        return;
      var lines = new List<string> { "; Homing program: " + type };
      if ((type == HomeFileType.Automatic || type == HomeFileType.RefMark_HS) && !data.AxisHoming.NoHomeUsed)
      {
        var axes = data.Axes.Where(axis => axis.Label != 'N').OrderBy(axis => axis.HomePriority).ToList();
        if (autoSquaring && !anyHardwarePaired)
        {
          var masters = new[] { Math.Abs(data.AxisHoming.FourthAxisPairedTo), Math.Abs(data.AxisHoming.FifthAxisPairedTo) };
          axes = axes.OrderBy(axis => char.ToUpperInvariant(axis.Label) == 'Z' ? 0 : masters.Contains(axis.AxisNumber) ? 2 : 1).ToList();
        }
        foreach (var axis in axes)
        {
          var label = char.ToUpperInvariant(axis.Label);
          if (axis.HomingDirection == Direction.Minus)
            lines.Add("M91/" + label);
          else if (axis.HomingDirection == Direction.Plus)
            lines.Add("M92/" + label);
          else
            lines.Add("; " + label + " homes in place");
        }
      }
      try
      {
        File.WriteAllLines(file, lines);
      }
      catch (Exception exception)
      {
        MainWindow.mainWindow.SavingFailed = true;
        new WizardException(Messages.FailedtoSave, exception);
      }
    }
  }
}
