using MivoLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Wizard.Resources.Strings;
using Wizard.Utility;

namespace Wizard
{
  /// <summary>
  /// Everything the wizard pages show and store. Axis labels, reversals, home and limit inputs and
  /// the slave pairing parameter live in the control and go through MainWindow.skin; the rest is
  /// kept in the wizard's own file in the control's folder.
  /// </summary>
  public class Data
  {
    /// <summary>
    /// Machine parameter that holds SlaveAxisPairingValue (shown as P064 on the Axis Homing page;
    /// the Acorn keeps its pairing elsewhere).
    /// </summary>
    private const int SlaveAxisPairingParameter = 64;

    private const string DataFileName = "wizard_data.xml";

    public Data(Wizard.Plc.Manager plc)
    {
      Plc = plc;
      Axes = new List<Axis>();
      for (var i = 1; i <= 6; i++) Axes.Add(new Axis(i));
      Probing = new Probing();
      ToolTouchOff = new ToolTouchOffSetup();
      SpindleSetup = new SpindleSetup();
      AxisHoming = new AxisHomingSetup();
      VCPConfig = new VCPConfig();

      LoadFromFile();
      LoadFromCncSoftware();
    }

    public Wizard.Plc.Manager Plc { get; }

    /// <summary>
    /// Axis1..Axis6, in axis-number order.
    /// </summary>
    public List<Axis> Axes { get; private set; }

    public Axis Axis1 => Axes[0];
    public Axis Axis2 => Axes[1];
    public Axis Axis3 => Axes[2];
    public Axis Axis4 => Axes[3];
    public Axis Axis5 => Axes[4];
    public Axis Axis6 => Axes[5];

    public Probing Probing { get; private set; }

    public ToolTouchOffSetup ToolTouchOff { get; private set; }

    public SpindleSetup SpindleSetup { get; private set; }

    public AxisHomingSetup AxisHoming { get; private set; }

    public VCPConfig VCPConfig { get; }

    public bool AnyAxisIsHardwarePaired => Axes.Exists(axis => axis.HardwarePaired);

    private static string DataFile => Path.Combine(MainWindow.rootPath, DataFileName);

    /// <summary>
    /// Rebuilds each axis's home and limit inputs from the selected logic-program definitions: a
    /// Limit input is a limit switch, a Home input a home switch and a HomeLimit input both. A
    /// custom logic program is not the wizard's, so the control's table is kept then.
    /// </summary>
    public void UpdateHomeLimitTable()
    {
      if (MainWindow.wizardSettings.CustomPLC) return;

      foreach (var axis in Axes)
      {
        Array.Clear(axis.HomeInputs, 0, axis.HomeInputs.Length);
        Array.Clear(axis.LimitInputs, 0, axis.LimitInputs.Length);
      }

      foreach (var definition in Plc.Definitions.Selected)
      {
        var boundary = definition.Function as Wizard.Plc.Function.Boundary;
        if (boundary == null) continue;
        var axis = Axes.Find(x => x.AxisNumber == boundary.Axis);
        var direction = (int)boundary.Direction;
        if (axis == null || direction > (int)Direction.Plus) continue;

        if (definition.Function is Wizard.Plc.Function.Limit || definition.Function is Wizard.Plc.Function.HomeLimit)
        {
          axis.LimitInputs[direction] = definition.IONumber;
        }
        if (definition.Function is Wizard.Plc.Function.Home || definition.Function is Wizard.Plc.Function.HomeLimit)
        {
          axis.HomeInputs[direction] = definition.IONumber;
        }
      }
    }

    /// <summary>
    /// Runs on the saving worker thread. Any refused write or a failed file write sets
    /// MainWindow.SavingFailed. Home and limit inputs come from the logic-program definitions, so
    /// they are written only when a logic-program configuration was read.
    /// </summary>
    public void SaveToCncSoftware(Wizard.Plc.Configuration configuration)
    {
      var saved = true;
      var skin = MainWindow.skin;

      foreach (var axis in Axes)
      {
        var pipeAxis = PipeAxis(axis);
        saved &= skin.axis.SetLabel(pipeAxis, axis.Label) == CNCPipe.ReturnCode.SUCCESS;
        saved &= skin.axis.SetAxisReversal(pipeAxis, axis.AxisReversed) == CNCPipe.ReturnCode.SUCCESS;
        if (configuration != null)
        {
          foreach (var direction in new[] { Direction.Minus, Direction.Plus })
          {
            saved &= skin.axis.SetHomeLimit(pipeAxis, PipeDirection(direction), axis.HomeInputs[(int)direction]) == CNCPipe.ReturnCode.SUCCESS;
            saved &= skin.axis.SetLimit(pipeAxis, PipeDirection(direction), axis.LimitInputs[(int)direction]) == CNCPipe.ReturnCode.SUCCESS;
          }
        }
      }

      if (!MainWindow.mainWindow.IsAcorn)
      {
        saved &= skin.parameter.SetMachineParameter(SlaveAxisPairingParameter, AxisHoming.SlaveAxisPairingValue) == CNCPipe.ReturnCode.SUCCESS;
      }

      try
      {
        var stored = new Stored
        {
          Axes = Axes,
          Probing = Probing,
          ToolTouchOff = ToolTouchOff,
          SpindleSetup = SpindleSetup,
          AxisHoming = AxisHoming
        };
        using (var stream = File.Create(DataFile))
        {
          new XmlSerializer(typeof(Stored)).Serialize(stream, stored);
        }
      }
      catch (Exception ex)
      {
        saved = false;
        new WizardException(Messages.FailedtoSave, ex);
      }

      if (!saved)
      {
        MainWindow.mainWindow.SavingFailed = true;
      }
    }

    private void LoadFromFile()
    {
      if (!File.Exists(DataFile)) return;
      try
      {
        Stored stored;
        using (var stream = File.OpenRead(DataFile))
        {
          stored = (Stored)new XmlSerializer(typeof(Stored)).Deserialize(stream);
        }
        if (stored.Axes != null && stored.Axes.Count == Axes.Count)
        {
          Axes = stored.Axes.OrderBy(axis => axis.AxisNumber).ToList();
        }
        Probing = stored.Probing ?? Probing;
        ToolTouchOff = stored.ToolTouchOff ?? ToolTouchOff;
        SpindleSetup = stored.SpindleSetup ?? SpindleSetup;
        AxisHoming = stored.AxisHoming ?? AxisHoming;
      }
      catch (Exception ex)
      {
        const string message = "The wizard's saved settings could not be read from " + DataFileName + "; defaults are shown.";
        MainWindow.mainWindow.AddMessageToStartupErrorQueue(message);
        new WizardException(message, ex);
      }
    }

    /// <summary>
    /// The control's values replace those of the file where the control answers.
    /// </summary>
    private void LoadFromCncSoftware()
    {
      var skin = MainWindow.skin;
      try
      {
        foreach (var axis in Axes)
        {
          var pipeAxis = PipeAxis(axis);
          if (skin.axis.GetLabel(pipeAxis, out char label) == CNCPipe.ReturnCode.SUCCESS)
          {
            axis.Label = label;
          }
          if (skin.axis.GetAxisReversal(pipeAxis, out bool reversed) == CNCPipe.ReturnCode.SUCCESS)
          {
            axis.AxisReversed = reversed;
          }
          foreach (var direction in new[] { Direction.Minus, Direction.Plus })
          {
            if (skin.axis.GetHomeLimit(pipeAxis, PipeDirection(direction), out double home) == CNCPipe.ReturnCode.SUCCESS)
            {
              axis.HomeInputs[(int)direction] = (int)home;
            }
            if (skin.axis.GetLimit(pipeAxis, PipeDirection(direction), out double limit) == CNCPipe.ReturnCode.SUCCESS)
            {
              axis.LimitInputs[(int)direction] = (int)limit;
            }
          }
        }

        if (!MainWindow.mainWindow.IsAcorn
            && skin.parameter.GetMachineParameterValue(SlaveAxisPairingParameter, out double pairing) == CNCPipe.ReturnCode.SUCCESS)
        {
          AxisHoming.SlaveAxisPairingValue = (int)pairing;
          // The reverse of AxisHoming.Save's packing: axis 4's master in bits 0-1, axis 5's masters 1-3 in bits 4-5, master 4 in bit 6.
          AxisHoming.FourthAxisPairedTo = (int)pairing & 3;
          AxisHoming.FifthAxisPairedTo = ((int)pairing & 64) != 0 ? 4 : ((int)pairing >> 4) & 3;
        }
      }
      catch (Exception ex)
      {
        MainWindow.mainWindow.AddMessageToStartupErrorQueue(Messages.CantConnect);
        new WizardException(Messages.CantConnect, ex);
      }
    }

    private static CNCPipe.Axes PipeAxis(Axis axis)
    {
      return (CNCPipe.Axes)(axis.AxisNumber - 1);
    }

    /// <summary>
    /// The control codes plus as 0 and minus as 1, the reverse of Direction.
    /// </summary>
    private static CNCPipe.Axis.Direction PipeDirection(Direction direction)
    {
      return direction == Direction.Plus ? CNCPipe.Axis.Direction.PLUS : CNCPipe.Axis.Direction.MINUS;
    }

    /// <summary>
    /// The sections kept in the wizard's file.
    /// </summary>
    public class Stored
    {
      public List<Axis> Axes { get; set; }
      public Probing Probing { get; set; }
      public ToolTouchOffSetup ToolTouchOff { get; set; }
      public SpindleSetup SpindleSetup { get; set; }
      public AxisHomingSetup AxisHoming { get; set; }
    }
  }

  public class Probing
  {
    public InputType ProbeInputType { get; set; }
    public bool ProbeProtectionBasedOnToolNumber { get; set; }
    public ProbeType ProbeType { get; set; } = ProbeType.Other;
    public bool ProbeWarning { get; set; }
    public bool ProbeProtection { get; set; }
  }

  public class ToolTouchOffSetup
  {
    public InputType ToolTouchOffInputType { get; set; }

    /// <summary>
    /// Index into the page's list: 0 Mechanical, 1 Conductive, 2 TT-1, 3 TT-2, 4 TT-4.
    /// </summary>
    public int ToolTouchOffType { get; set; }

    public bool SubtractTTDeviceHeight { get; set; }
    public bool UseProbeDeviceForZRef { get; set; }
    public double TTSafetyClearance { get; set; }
    public double XStylusSize { get; set; }
    public double ZStylusSize { get; set; }
    public double ToolTouchOffHeight { get; set; }
    public bool TTInhibit { get; set; }
    public bool DetectorLocationReturnPoint { get; set; }

    /// <summary>
    /// Fixed touch-off device location in machine coordinates.
    /// </summary>
    public double FixedTTXPOS { get; set; }
    public double FixedTTYPOS { get; set; }
    public double FixedTTZPOS { get; set; }

    public bool ToolMeasurementReferenceMethod { get; set; }
  }

  public class SpindleSetup
  {
    public bool EncoderSelected { get; set; }
    public bool RpmSensorSelected { get; set; }

    /// <summary>
    /// An encoder and an RPM sensor both selected as spindle feedback conflict; true blocks the
    /// save.
    /// </summary>
    public bool CheckEncoderandRPMSensorareSeleceted()
    {
      if (EncoderSelected && RpmSensorSelected)
      {
        MessageUtils.ShowErrorMessage("A spindle encoder and an RPM sensor cannot both be selected. Select one in Spindle Setup.");
        return true;
      }
      return false;
    }
  }

  public class AxisHomingSetup
  {
    public bool LimitAllSwitchState { get; set; }
    public bool LimitAllIsHomeAll { get; set; }
    public bool NoHomeUsed { get; set; }

    /// <summary>
    /// Both software pairings packed: axis 4's master in bits 0-1, axis 5's masters 1-3 in bits
    /// 4-5 and master 4 in bit 6.
    /// </summary>
    public int SlaveAxisPairingValue { get; set; }

    public bool Is4thAxisPairingEnabled { get; set; }
    public bool Is5thAxisPairingEnabled { get; set; }
    public bool IsAutoSquaringSelected { get; set; }

    /// <summary>
    /// The auto-squared slave: 4 or 5.
    /// </summary>
    public int MasterAxisPairingValue { get; set; } = 5;

    /// <summary>
    /// Master axis number of the slave, 0 for none.
    /// </summary>
    public int FourthAxisPairedTo { get; set; }
    public int FifthAxisPairedTo { get; set; }

    public bool FourthAxisDirectionReversed { get; set; }
    public bool FifthAxisDirectionReversed { get; set; }

    /// <summary>
    /// Slave axis alignment distance.
    /// </summary>
    public double Distance { get; set; }

    /// <summary>
    /// Home switch input numbers of the paired master and slave.
    /// </summary>
    public int MasterInput { get; set; }
    public int SlaveInput { get; set; }
  }

  /// <summary>
  /// Starts from the wizard settings; Vcp.Load sets it from the settings' custom modes.
  /// </summary>
  public class VCPConfig
  {
    /// <summary>
    /// The panel is the user's own, so the save leaves it alone.
    /// </summary>
    public bool CustomVCP { get; set; } = MainWindow.wizardSettings.CustomVCP;
  }
}
