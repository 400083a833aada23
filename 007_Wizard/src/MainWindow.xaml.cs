/*
 * The main window of a wizard that configures a CNC control program through the CNCPipe
 * connection. The constructor closes any second wizard instance, launches the control software and
 * blocks until a background watchdog thread reaches it. It then sets machine flags from the
 * reported machine type and the install folder, and builds the PLC manager, data model, homing
 * manager and navigator in a fixed order. The static fields hold this shared state. Saving runs on
 * a BackgroundWorker that writes data, homing, VCP and settings. Its completion handler may exit
 * the control, write the logic program and offer a restart.
 */
using MivoLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Serialization;
using Wizard.Dialogs;
using Wizard.Homing;
using Wizard.Pages.Views;
using Wizard.Plc;
using Wizard.Resources.Strings;
using Wizard.Utility;
using Wizard.Vcp;
using VirtualControlPanel;
using MessageBox = System.Windows.MessageBox;

namespace Wizard
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Row i is navigation group i, in naviGrids order. Column 0 holds that group's item-row count,
    /// and columns 1..count hold the pixel heights that PopulateNavigator and CollaspeClick apply
    /// to RowDefinitions 1..count. PopulateNavigator also writes a 10 px value just past the count
    /// and some rectangle heights in column 7.
    /// </summary>
    private readonly double[,] naviRowHeights = new double[8, 8];

    /// <summary>
    /// Static, like the fields below, so other code can reach the single wizard's state without an
    /// instance; all are assigned during construction.
    /// </summary>
    internal static Data data;

    internal static MainWindow mainWindow;

    internal static Plc.Manager plc;
    /// <summary>
    ///     The absolute path to this application root.
    /// </summary>
    internal static string rootPath;

    internal static CNCPipe skin;

    internal static Settings wizardSettings;
    private string cncSoftwareName;

    private Process cncSoftware;
    private Homing.Manager home;

    /// <summary>
    /// Background watchdog thread running SkinningConnection; as a background thread it does not
    /// keep the process alive after shutdown.
    /// </summary>
    private Thread skinningConnection;

    /// <summary>
    /// Filled through AddMessageToStartupErrorQueue and shown once, in Window_Loaded.
    /// </summary>
    private readonly List<string> startupErrorMessageQueue;

    /// <summary>
    /// Armed only while InitializeSoftwareSkinning waits for the first connection; its Elapsed
    /// handler asks whether to keep waiting.
    /// </summary>
    private System.Timers.Timer timeout;
    public BackgroundWorker SavingBackgroundWorker;

    /// <summary>
    /// Set by every press of Save, even a declined one, and makes Window_Closed create the client
    /// lock file.
    /// </summary>
    private bool settingsChanged;

    public char[] inversionBits;

    /// <summary>
    /// Order matches the rows of naviRowHeights and the group indexes chosen in CollaspeClick.
    /// </summary>
    private Grid[] naviGrids;

    public MainWindow(App.StartupOptions startupOptions)
    {
      InitializeComponent();
      // Runs first so AcornBoardRevNumber holds the startup option value; ACORN machines overwrite
      // it below from the control.
      ConfigureStartupOptions(startupOptions);

      startupErrorMessageQueue = new List<string>();

      GeneralUtils.FocusWizard();

      // A second wizard process only brings the running one to the front and exits.
      if (GeneralUtils.IsProcessAlreadyRunning(PageText.WizardProcessName))
      {
        GeneralUtils.FocusWizard();
        Environment.Exit(0);
      }

      var culInfo = System.Globalization.CultureInfo.CreateSpecificCulture("");
      Thread.CurrentThread.CurrentCulture = culInfo;
      Thread.CurrentThread.CurrentUICulture = culInfo;

      // A duration of int.MaxValue milliseconds keeps tooltips open for as long as the pointer
      // stays on them.
      ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject),
        new FrameworkPropertyMetadata(int.MaxValue));

      mainWindow = this;

      naviGrids = new[]
      {
        primarysystemGrid, axisGrid, spindleGrid, probeGrid,
        ControlPeriphGrid, DB25Grid, atcGrid, preferencesGrid
      };

      ParametersVisible = Visibility.Collapsed;
      // Deletes the client lock file at startup; Window_Closed recreates it after a save attempt.
      HandleClientLockedFile(false);
      // Must precede InitializeSoftwareSkinning, which launches the program named by
      // cncSoftwareName from rootPath.
      ConfigureWizardVersion();
      // Blocks until the watchdog reports a live connection, so skin can be queried on the next
      // lines.
      InitializeSoftwareSkinning();
      CNCPipe.Sys.MachineTypes machineType;
      skin.system.GetMachineType(out machineType);

      // All flags start false and at most one machine-type branch sets its own. Types not listed,
      // such as a plain mill board, leave every flag false.
      IsServo = false;
      IsAcornSix = false;
      IsHickory = false;
      IsAcorn = false;
      HasProLicense = GeneralUtils.HasProLicense();
      HasUltimateLicense = GeneralUtils.HasUltimateLicense();
      if (machineType == CNCPipe.Sys.MachineTypes.ACORN)
      {
        IsAcorn = true;
        // Replaces the startup option revision with the one reported by the control; on failure
        // the process exits.
        AcornBoardRevisionSetup();
      }
      else if (machineType == CNCPipe.Sys.MachineTypes.ACORNSIX)
      {
        IsAcornSix = true;
        skin.system.GetPLCEXP1616NumberofDevices(out var devices);
        NumberOfPLCEXP1616Attached = devices;
      }
      else if (machineType == CNCPipe.Sys.MachineTypes.HICKORY)
      {
        IsHickory = true;
        skin.system.GetECAT1616NumberOfDevices(out var devices);
        NumberOfECAT1616Attached = devices;
      }
      else if (machineType == CNCPipe.Sys.MachineTypes.OAK || machineType == CNCPipe.Sys.MachineTypes.ALLINONEDC)
      {
        IsServo = true;
      }

      // Servo machines get custom PLC and VCP, which also disables the PLC menus further down.
      wizardSettings = new Settings();
      if (IsServo)
      {
        wizardSettings.CustomPLC = true;
        wizardSettings.CustomVCP = true;
      }
      plc = new Plc.Manager();
      NavigatorMain = new Navigator(this);
      data = new Data(plc);
      home = new Homing.Manager(data);

      //Architecture is not in the right spot. Vcp needs to be loaded before data is populated. But, the architecture pages do a full re-load of data .....
      Vcp.Vcp.Load();
      if (!IsServo)
      {
        // Servo machines keep their definitions in loaded order.
        plc.Definitions.All.Sort();
      }
      

      // Page data must be loaded before the board-revision and layout steps change which pages are
      // reachable.
      NavigatorMain.LoadDataForPageFactory(data);
      NavigatorBoardRevisionSetup();
      PopulateNavigator();
      // Priority is initialised before LoadConfiguration reads the stored homing setup.
      home.InitHomePriority();
      home.LoadConfiguration();
      
      if (wizardSettings.CustomPLC || IsServo)
      {
        DisablePLCMenus();
      }
      if (mainWindow.IsAcorn)
      {
        db25Label.Content = "Drive Signal Mapping";
      }


      GeneralUtils.FocusWizard();
      // Handles "--gotomenu Name": Name must equal a PageType member exactly (case-sensitive) to
      // open that page, unknown names are ignored, and i += 1 skips the consumed name. A trailing
      // "--gotomenu" with nothing after it is ignored.
      if (App.app.argc > 1)
      {
        for (var i = 0; i < App.app.argc; i++)
        {
          if (App.app.argv[i] == "--gotomenu" && ((i + 1) < App.app.argc))
          {
            foreach (PageType page in Enum.GetValues( typeof(PageType)))
            {

              if (page.ToString() == App.app.argv[i + 1])
              {
                NavigatorMain.Navigate(page);
                break;
              }
            }
            i += 1;
          }
        }
      }

      

    }

    /// <summary>
    /// Greys out the drive type and input/output definition entries so a custom or servo PLC is not
    /// edited through them.
    /// </summary>
    private void DisablePLCMenus()
    {
      LabelDriveType.IsEnabled = false;
      LabelInputDefinitions.IsEnabled = false;
      LabelOutputDefinitions.IsEnabled = false;
    }

    public bool IsMill { get; set; }

    public bool IsPlasma { get; set; }

    public bool IsRouter { get; set; }

    internal bool IsLathe { get; set; }

    internal bool IsAcornSix { get; set; }

    internal bool IsHickory { get; set; }

    internal bool IsServo { get; set; }

    internal bool IsAcorn { get; set; }

    internal bool HasUltimateLicense { get; set; }
    internal bool HasProLicense { get; set; }

    internal int NumberOfPLCEXP1616Attached { get; set; }
    internal int NumberOfECAT1616Attached { get; set; }

    public int AcornBoardRevNumber { get; set; }

    public bool IsSkinningActive { get; set; }

    public bool UpdateNeeded { get; set; }

    /// <summary>
    /// Toggled by Alt+P; pages read it when refreshed.
    /// </summary>
    public Visibility ParametersVisible { get; set; } = Visibility.Collapsed;
    internal static Navigator NavigatorMain { get; set; }

    internal bool SavingFailed { get; set; } 
    public void AddMessageToStartupErrorQueue(string message)
    {
      startupErrorMessageQueue.Add(message);
    }

    /// <summary>
    /// Copies the control's reported screen position onto the window's Left and Top.
    /// </summary>
    public void MatchPositionToCNCSoftware()
    {
      int x, y;
      skin.state.GetScreenPosition(out x, out y);
      Left = x;
      Top = y;
    }

    /// <summary>
    /// Sets position first, then copies the control's reported size.
    /// </summary>
    public void MatchSizeToCNCSoftware()
    {
      MatchPositionToCNCSoftware();
      int width, height;
      skin.state.GetScreenSize(out width, out height);
      Width = width;
      Height = height;
    }

    /// <summary>
    /// Creates a new CNCPipe every 500 ms until one is constructed, clearing IsSkinningActive on
    /// each failure. It never sets the flag true; SkinningConnection does that after a successful
    /// read. The call blocks for as long as the control is unreachable.
    /// </summary>
    public void ReconnectSkinning()
    {
      while (true)
      {
        skin = new CNCPipe();
        if (skin.IsConstructed())
        {
          GeneralUtils.FocusWizard();
          break;
        }
        IsSkinningActive = false;
        Thread.Sleep(500);
      }
    }

    /// <summary>
    /// Body of the watchdog thread, looping every 500 ms for the life of the process.
    /// </summary>
    public void SkinningConnection()
    {
      // Persitent Thread Loop
      ReconnectSkinning();
      while (true)
      {
        try
        {
          // test if the software is responsive
          double value;
          // Reading machine parameter 1 serves as the liveness test. Success sets
          // IsSkinningActive, which also releases the wait loop in InitializeSoftwareSkinning.
          if (skin.parameter.GetMachineParameterValue(1, out value) == CNCPipe.ReturnCode.SUCCESS)
          {
            IsSkinningActive = true;
            var temp = GeneralUtils.HasProLicense();
            // make sure the UI thread is the one updating the UI
            Dispatcher.InvokeAsync(() =>
           {
             TextBlockSkinningConnection.Text = PageText.Connected;
             TextBlockSkinningConnection.Foreground = Brushes.Green;
           }
           );
          }
          else
          {
            IsSkinningActive = false;
            Dispatcher.InvokeAsync(
                () =>
                {
                  TextBlockSkinningConnection.Text = PageText.Disconnected;
                  TextBlockSkinningConnection.Foreground = Brushes.Red;
                }
            );

            // After a failed read the old pipe is replaced, so the next pass tests a fresh
            // connection.
            ReconnectSkinning();
          }
        }
        catch (NullReferenceException) //skin.Parameter is null
        {
          ReconnectSkinning();
        }

        Thread.Sleep(500);
      }
    }

    /// <summary>
    /// Returns focus to the control software window, then shuts the whole application down.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      GeneralUtils.FocusCNC12();
      base.OnClosed(e);
      Application.Current.Shutdown();
    }

    /// <summary>
    /// Builds every group at 25 px per item row, then zeroes the rows that the hardware and machine
    /// flags exclude, and finally applies rows 1..count to each grid. For example, a non-Acorn mill
    /// that is neither Hickory nor AcornSix has 5 spindle rows: rows 2 and 5 become 0, leaving 3
    /// visible rows with spindleRect at 89.
    /// </summary>
    private void PopulateNavigator()
    {
      naviRowHeights[0, 0] = 3;
      naviRowHeights[1, 0] = 4;
      naviRowHeights[2, 0] = 5;
      naviRowHeights[3, 0] = 3;
      naviRowHeights[4, 0] = 5;
      naviRowHeights[5, 0] = 1;
      naviRowHeights[6, 0] = 1;
      naviRowHeights[7, 0] = 5;
      HiddenAndSecretNavi.Visibility = Visibility.Collapsed; // this pulls Hidden navigation menu button  upon launch

      //sets the row height of line and the spacing between each item
      for (var i = 0; i < 8; i++)
      {
        var x = 1;
        // With a count of 4, x ends at 5, so rows 1..4 get 25 and index 5 gets 10.
        for (; x < naviRowHeights[i, 0] + 1; x++) naviRowHeights[i, x] = 25;
        naviRowHeights[i, x] = 10;
      }

      if (IsHickory)
      {
        StackPanelNavigation.Children.Remove(NavDB25Connector);
        RectAdvAxisConfig.Visibility = Visibility.Hidden;
        LabelAdvAxisConfig.Visibility = Visibility.Hidden;
        // Each zero hides one menu row; the matching Label and rectangle are hidden as well, or
        // removed from the panel.
        naviRowHeights[0, 1] = 0;

        naviRowHeights[1, 7] = VertAxisRect.Height = 50;
        naviRowHeights[1, 3] = 0;
        naviRowHeights[0, 7] = primarySystemRect.Height = 38;
        if (IsLathe)
        {
          StackPanelNavigation.Children.Remove(NavATC);
        }
      }
      else if (IsAcornSix)
      {
        StackPanelNavigation.Children.Remove(NavDB25Connector);
      }
      else
      {
        LabelHardwiredMPG.Visibility = Visibility.Hidden;
        HardwiredMPGRect.Visibility = Visibility.Hidden;
        naviRowHeights[4, 3] = 0;
        naviRowHeights[4, 5] = 0;
        naviRowHeights[4, 7] = ControlPeriphVerRect.Height = 63;
        naviRowHeights[2, 2] = 0;
        naviRowHeights[2, 7] = spindleRect.Height = 89;
      }

      if (IsLathe)
      {
        naviRowHeights[1, 4] = 0;
        // Lathes drop axis row 4; a lathe on Hickory, which already lost row 3, gets a 25 px axis
        // bar instead of 50.
        naviRowHeights[1, 7] = VertAxisRect.Height = IsHickory ? 25 : 50;
      }
      else
      {
        naviRowHeights[2, 5] = 0;
        // This overrides the 89 set in the last machine branch, so Acorn boards get 63.
        naviRowHeights[2, 7] = spindleRect.Height = IsAcorn ? 63 : 89;
      }

      if (!IsRouter && !IsPlasma)
      {
        naviRowHeights[3, 3] = 0;
        naviRowHeights[3, 7] = touchdevicesRect.Height = 39;
      }

      if (IsPlasma)
      {
        LabelSpindleSetup.Visibility = Visibility.Hidden;
        LabelRigidTapping.Visibility = Visibility.Hidden;
        pwmRect.Visibility = Visibility.Hidden;
        rigidRect.Visibility = Visibility.Hidden;

        LabelPWMSetup.SetValue(Grid.RowProperty, 1);

        // Combined with row 5 zeroed by the non-lathe branch, plasma leaves only spindle row 1,
        // where the PWM label has been moved.
        naviRowHeights[2, 2] = 0;
        naviRowHeights[2, 3] = 0;
        naviRowHeights[2, 4] = 0;

        naviRowHeights[2, 7] = spindleRect.Height = 13;

        LabelTorchTouchOff.Visibility = Visibility.Visible;
        LabelTorchPreferences.Visibility = Visibility.Visible;
        LabelScribeSetup.Visibility = Visibility.Visible;
        scribeRect.Visibility = Visibility.Visible;

        LabelProbeSetup.Visibility = Visibility.Hidden;
        LabelToolTouchOff.Visibility = Visibility.Hidden;
        LabelTouchPlate.Visibility = Visibility.Hidden;

        LabelTouchTitle.Content = "Torch Setup";
        StackPanelNavigation.Children.Remove(NavATC);
      }

      // Rows past the count are left at their XAML heights.
      for (var i = 0; i < 8; i++)
        for (var j = 1; j <= naviRowHeights[i, 0]; j++)
        {
          naviGrids[i].RowDefinitions[j].Height = new GridLength(naviRowHeights[i, j]);
        }
    }

    /// <summary>
    /// A failed revision read shows a message, closes the control process launched earlier and ends
    /// the wizard.
    /// </summary>
    private void AcornBoardRevisionSetup()
    {
      try
      {
        int boardRevision;
        skin.state.GetAcornBoardRevision(out boardRevision);
        AcornBoardRevNumber = boardRevision;
      }
      catch (Exception ex)
      {
        //this triggers when we lose connection to the CNC control while changing board revs
        MessageBox.Show(Messages.CantConnect, Messages.MessageboxTitle);
        new WizardException(Messages.CantReconnect, ex);
        cncSoftware.Close();
        System.Environment.Exit(0);
      }
    }

    private void BoldOnHover(object sender, MouseEventArgs e) //onHover item bolds
    {
      ((Label)sender).FontWeight = FontWeights.Bold;
    }
    /// <summary>
    /// Only the board revision is taken from the startup options.
    /// </summary>
    private void ConfigureStartupOptions(App.StartupOptions startupOptions)
    {
      AcornBoardRevNumber = startupOptions.BoardRev;
    }

    /// <summary>
    /// Chooses the machine variant from the working directory. A path containing "cnct" is a lathe.
    /// A path containing "cncm" is a mill if cncm.exe exists anywhere below it, otherwise a router
    /// if cncr.exe exists, otherwise plasma. Any other path leaves all four flags false and
    /// cncSoftwareName null.
    /// </summary>
    private void ConfigureWizardVersion()
    {
      rootPath = Directory.GetCurrentDirectory();
      if (rootPath.Contains("cnct"))
      {
        IsLathe = true;
        IsMill = false;
        IsRouter = false;
        IsPlasma = false;
        cncSoftwareName = PageText.LatheProgramName;
        Title = PageText.LatheTitle;
      }
      else if (rootPath.Contains("cncm"))
      {
        IsLathe = false;
        IsMill = true;
        IsRouter = false;
        IsPlasma = false;
        cncSoftwareName = PageText.MillProgramName;
        Title = PageText.MillTitle;
        if (Directory.GetFiles(rootPath, "cncm.exe", SearchOption.AllDirectories).Length == 0)
        {
          IsLathe = false;
          IsMill = false;
          IsRouter = true;
          IsPlasma = false;
          cncSoftwareName = PageText.RouterProgramName;
          Title = PageText.RouterTitle;
        }
        else
        {
          // A mill keeps its settings; only a folder without cncm.exe goes on to the router and
          // plasma checks.
          return;
        }

        if (Directory.GetFiles(rootPath, "cncr.exe", SearchOption.AllDirectories).Length == 0)
        {
          IsLathe = false;
          IsMill = false;
          IsRouter = false;
          IsPlasma = true;
          cncSoftwareName = PageText.PlasmaProgramName;
          Title = PageText.PlasmaTitle;
        }
      }
    }

    private void DisplayStartupErrorMessages()
    {
      foreach (var item in startupErrorMessageQueue) MessageUtils.ShowErrorMessage(item);
    }

    /// <summary>
    /// True creates an empty lock file, disposing the stream at once so no handle stays open; false
    /// deletes it. Any I/O error is rethrown to the caller.
    /// </summary>
    private void HandleClientLockedFile(bool state)
    {
      try
      {
        if (state)
        {
          File.Create(Files.ClientLock).Dispose();
        }
        else
        {
          File.Delete(Files.ClientLock);
        }
      }
      catch (Exception)
      {
        new WizardException(Messages.CantCreateClientLock);
        throw;
      }
    }

    /// <summary>
    /// Opens the link target with the system's default handler.
    /// </summary>
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      Process.Start(e.Uri.ToString());
    }

    /// <summary>
    /// The watchdog thread starts before the control is launched, so it keeps retrying until the
    /// control accepts connections. The UI thread then polls every 250 ms. The timer raises
    /// OnTimeoutQuit on a pool thread if the wait runs past ConnectionTimeoutTime, and is stopped
    /// once connected.
    /// </summary>
    private void InitializeSoftwareSkinning()
    {
      timeout = new System.Timers.Timer();
      timeout.Elapsed += OnTimeoutQuit;
      timeout.Interval = Constants.ConnectionTimeoutTime;

      skinningConnection = new Thread(SkinningConnection)
      {
        IsBackground = true,
        Name = PageText.SkinningConnect
      };
      skinningConnection.Start();
      cncSoftware = GeneralUtils.LaunchSoftware(rootPath, cncSoftwareName);

      timeout.Start();

      while (!IsSkinningActive) Thread.Sleep(250);
      timeout.Stop();
    }

    /******************/
    /* EVENT HANDLERS */
    /******************/

    private void CollaspeClick(object sender, MouseButtonEventArgs e)
    {
      // Maps the clicked header label to its group; any other label returns without changes.
      int groupIndex = 0;

      var selected = ((Label)sender).Name;

      switch (selected)
      {
        case "primarysystemLabel":
          groupIndex = 0;
          break;
        case "axisLabel":
          groupIndex = 1;
          break;
        case "spindleLabel":
          groupIndex = 2;
          break;
        case "LabelTouchTitle":
          groupIndex = 3;
          break;
        case "controlLabel":
          groupIndex = 4;
          break;
        case "db25Label":
          groupIndex = 5;
          break;
        case "atcLabel":
          groupIndex = 6;
          break;
        case "preferencesLabel":
          groupIndex = 7;
          break;
        default:
          return;
      }


      // Uid holds the toggle state. Any value other than "SHOW" counts as collapsed, so the first
      // click on such a grid expands it. Expanding restores the stored heights, so rows zeroed for
      // this machine stay hidden.
      if (naviGrids[groupIndex].Uid == "SHOW")
      {
        for (var j = 1; j <= naviRowHeights[groupIndex, 0]; j++)
          naviGrids[groupIndex].RowDefinitions[j].Height = new GridLength(0);
        naviGrids[groupIndex].Uid = "HIDE";
      }
      else
      {
        for (var j = 1; j <= naviRowHeights[groupIndex, 0]; j++)
          naviGrids[groupIndex].RowDefinitions[j].Height = new GridLength(naviRowHeights[groupIndex, j]);
        naviGrids[groupIndex].Uid = "SHOW";
      }
    }

    /// <summary>
    /// Page selection is delegated to the navigator from the clicked label.
    /// </summary>
    private void NavigateClick(object sender, MouseButtonEventArgs e)
    {
      NavigatorMain.Navigate((Label)sender);
    }

    /// <summary>
    /// Revisions 3 and 4 keep the DB25 entry. Revision -1 shows only the update page, hiding Save
    /// and the navigation column. Any other value removes the DB25 entry. Non-Acorn machines use
    /// the revision from the startup options here.
    /// </summary>
    private void NavigatorBoardRevisionSetup()
    {
      switch (AcornBoardRevNumber)
      {
        case 3:
        case 4:
          break;
        case -1:
          FrameMain.Navigate(NavigatorMain.UpdatePage);
          saveButton.Visibility = Visibility.Collapsed;
          Column0.Width = new GridLength(0);
          return;
        default:
          StackPanelNavigation.Children.Remove(NavDB25Connector);
          break;
      }
    }

    /// <summary>
    /// The timer is stopped while the question is open so it does not fire again. Yes, or closing
    /// the box, restarts the wait; No ends the process.
    /// </summary>
    private void OnTimeoutQuit(object sender, ElapsedEventArgs e)
    {
      timeout.Stop();
      switch (MessageUtils.ShowErrorMessage(Messages.WizardHasTimedOut, MessageBoxButton.YesNo))
      {
        case MessageBoxResult.Yes:
          timeout.Start();
          break;
        case MessageBoxResult.No:
          Environment.Exit(0);
          break;
        default:
          timeout.Start();
          break;
      }
    }

    /// <summary>
    /// An error blocks saving when a normally closed probe has a tripped input but no detected
    /// input, unless protection is based on tool number. The tool touch-off case only warns, and
    /// blocks only on Cancel. Because of short-circuiting, that warning appears only when its first
    /// three conditions hold.
    /// </summary>
    private bool CheckProbeConfigurationValid()
    {
      if (plc.Definitions.IsSelected(DefinitionTypes.ProbeTripped)
          && data.Probing.ProbeInputType == InputType.NormallyClosed
          && !plc.Definitions.IsSelected(DefinitionTypes.ProbeDetected)
          && !data.Probing.ProbeProtectionBasedOnToolNumber)
      {
        MessageUtils.ShowErrorMessage(Messages.ProbeConfigError);
        return false;
      }
      if (plc.Definitions.IsSelected(DefinitionTypes.TTTripped)
          && data.ToolTouchOff.ToolTouchOffInputType == InputType.NormallyClosed
          && !plc.Definitions.IsSelected(DefinitionTypes.TTDetected)
          && MessageUtils.ShowContinueWarningMessage(Messages.TTConfigWarning) == MessageBoxResult.Cancel)
      {
          return false;
      }
      return true;
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
      // Pushes the open page's edits into data before any check reads it.
      NavigatorMain.SaveCurrentPage();
      var plcError = false;
      var spindleError = false;
      settingsChanged = true;
      // Servo machines skip the spindle and probe checks; a true spindle result blocks saving.
      if (!IsServo)
      {
        spindleError = data.SpindleSetup.CheckEncoderandRPMSensorareSeleceted();
        plcError = plc.HasErrors || !CheckProbeConfigurationValid();
      }
      if (!plcError && IsSkinningActive == true && spindleError == false)
      {
        if (MessageUtils.ShowQuestionMessage(Messages.AskSave, MessageBoxButton.YesNo) == MessageBoxResult.Yes) // ask to save
        {
          Saving savingPage = new Saving();
          FrameMain.Navigate(savingPage);
          // An empty delegate at Background priority lets the dispatcher render the Saving page
          // before the worker starts.
          Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));

          SavingBackgroundWorker = new BackgroundWorker();
          SavingBackgroundWorker.WorkerReportsProgress = true;
          // BackgroundWorker raises ProgressChanged on the UI thread that created it, so the
          // progress bar can be set directly.
          SavingBackgroundWorker.ProgressChanged += (o, j) => { savingPage.progressBar.Value = j.ProgressPercentage; };
          SavingBackgroundWorker.DoWork += new DoWorkEventHandler(SavingBackgroundWorker_DoWork);
          SavingBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SavingBackgroundWork_RunWorkerCompleted);
          SavingBackgroundWorker.RunWorkerAsync();
        }
      }
      else if (!IsSkinningActive)
      {
        MessageUtils.ShowErrorMessage(Messages.SaveSkinningDisconnected);
      }
      GeneralUtils.FocusWizard();
    }

    /// <summary>
    /// Runs on the worker thread; only a NullReferenceException from the data save is caught here,
    /// and it marks the save as failed. Any other exception ends the worker and reaches
    /// SavingBackgroundWork_RunWorkerCompleted as e.Error.
    /// Progress goes 94, 97, 100 through homing, VCP and settings.
    /// </summary>
    private void SavingBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        data.SaveToCncSoftware(plc.Configuration);
      }
      catch (NullReferenceException nullReferenceException)
      {
        mainWindow.SavingFailed = true;
        new WizardException(Messages.FailedtoSave, nullReferenceException);
      }

      if (!IsServo)
      {
        // Servo machines do not save homing.
        home.SaveConfiguration(wizardSettings.HomingFileType, data.AxisHoming.IsAutoSquaringSelected, data.AnyAxisIsHardwarePaired);
        
      }
      SavingBackgroundWorker.ReportProgress(94);

      // A custom VCP is left untouched.
      if (data.VCPConfig.CustomVCP == false)
      {
        Vcp.Vcp.Save();
      }

      SavingBackgroundWorker.ReportProgress(97);
      
      wizardSettings.Save();

      SavingBackgroundWorker.ReportProgress(100);

    }

    /// <summary>
    /// Runs on the UI thread. Any worker error marks the save failed. A changed or forced logic
    /// program with a non-custom PLC exits the control, writes the program and ends the wizard.
    /// Otherwise it reports the result; on AcornSix it still exits the control and writes the
    /// program after a successful save.
    /// </summary>
    private void SavingBackgroundWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Error != null)
      {
        mainWindow.SavingFailed = true;
        new WizardException(Messages.FailedtoSave, e.Error);
      }
      if (plc.Configuration != null && !mainWindow.SavingFailed)
      {
        // A changed or forced logic program is written only after the control has been told to
        // exit, and only when the rest of the save succeeded.
        if (plc.Configuration.HasChanged() || wizardSettings.ForcePlcWrite)
        {
          if (!wizardSettings.CustomPLC)
          {
            MessageUtils.ShowWarningMessage(IsHickory ? Messages.HickoryShutdownMessage : Messages.ShutdownWarning, MessageBoxButton.OK);
            // The force flag is cleared and stored before the write, so a forced write happens
            // once.
            if (wizardSettings.ForcePlcWrite)
            {
              wizardSettings.ForcePlcWrite = false;
              wizardSettings.Save();
            }

            skin.system.ExitSoftware();
            plc.Save();
            // AcornSix and Hickory get a restart dialog; other boards are asked to power cycle.
            // Either way the control is relaunched only on consent, after its process has closed.
            if (IsAcornSix || IsHickory)
            {
              AcornSixRestartDialog restartDialog;
              if (IsAcornSix)
                restartDialog = new AcornSixRestartDialog("AcornSix");
              else
                restartDialog = new AcornSixRestartDialog("Hickory and connected drives");
              restartDialog.SetStartingPosition(700, 300);
              restartDialog.ShowDialog();
              if (restartDialog.Result)
              {
                GeneralUtils.WaitForSoftwareToClose(cncSoftwareName);
                GeneralUtils.LaunchSoftware(rootPath, cncSoftwareName);
              }
            }
            else if (MessageUtils.ShowInfoMessage(Messages.AskForPowerCycle, MessageBoxButton.OKCancel) ==
                MessageBoxResult.OK)
            {
              GeneralUtils.WaitForSoftwareToClose(cncSoftwareName);
              GeneralUtils.LaunchSoftware(rootPath, cncSoftwareName);
            }
            // Returns so the Welcome page is not shown while the application shuts down.
            Application.Current.Shutdown();
            return;
          }
        }
      }
      if (mainWindow.SavingFailed)
      {
        MessageUtils.ShowErrorMessage(Messages.SaveFailed);
        // Reset so the next save starts without a stale failure.
        mainWindow.SavingFailed = false;
      }
      else 
      {
        if (IsAcornSix)
        {
          MessageUtils.ShowWarningMessage(Messages.ShutdownWarning, MessageBoxButton.OK);

          skin.system.ExitSoftware();
          plc.Save();
          AcornSixRestartDialog restartDialog = new AcornSixRestartDialog("AcornSix");

          restartDialog.SetStartingPosition(700, 300);
          restartDialog.ShowDialog();
          if (restartDialog.Result)
          {
            GeneralUtils.WaitForSoftwareToClose(cncSoftwareName);
            GeneralUtils.LaunchSoftware(rootPath, cncSoftwareName);
          }
          Application.Current.Shutdown();
        }
        else
        {
          MessageUtils.ShowInfoMessage(Messages.SaveComplete, MessageBoxButton.OK);
        }
      }
      // Reached after every outcome except the early shutdown above.
      FrameMain.Navigate(new Welcome());
    }

    private void UnboldAfterHover(object sender, MouseEventArgs e) // unbold after mouse leaves
    {
      ((Label)sender).FontWeight = FontWeights.Normal;
    }

    private void HeaderUnboldAfterHover(object sender, MouseEventArgs e) // unbold after mouse leaves
    {
      ((Label)sender).FontWeight = FontWeights.SemiBold;
    }

    /// <summary>
    /// The lock file is created only after Save was pressed at least once.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
      if (settingsChanged)
      {
        HandleClientLockedFile(true);
      }
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
      var element = e.OriginalSource as UIElement; //focused element
      // Enter moves focus to the next control instead of activating anything.
      var key = e.RealKey();
      if (key == Key.Return)
      {        
        element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        e.Handled = true;
      }
      // The modifier checks compare exactly, so Ctrl+Shift+P does not print.
      if (key == Key.P && Keyboard.Modifiers == ModifierKeys.Control)
      {        
        PrintFunction();
        e.Handled = true;
      }
      if (key == Key.P && Keyboard.Modifiers == ModifierKeys.Alt)
      {
        if (ParametersVisible == Visibility.Collapsed) 
        {
          ParametersVisible = Visibility.Visible;
        }
        else
        {
          ParametersVisible = Visibility.Collapsed;
        }
        // Refreshing makes the open page pick up the new ParametersVisible value.
        NavigatorMain.RefreshCurrentPage();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Waits for the Printer to build its content, then prints the resulting flow document through
    /// the chosen printer.
    /// </summary>
    private async void PrintFunction()
    {
      var printDlg = new PrintDialog();
      if (printDlg.ShowDialog().Value)
      {
        var printer = new Printer(data);
        await printer.Print(data);
        var document = printer.GetFlowDocument();
        printDlg.PrintDocument(document.DocumentPaginator, "Wizard Pages");
      }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Settings are applied and queued startup errors shown only after the window is loaded.
      wizardSettings.Apply(this);
      DisplayStartupErrorMessages();
      // The update offer is skipped for custom PLC configurations.
      if (UpdateNeeded && !wizardSettings.CustomPLC)
      {
        var update = new PlcConfigUpdate
        {
          Owner = this,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        update.ShowDialog();
        if (update.IsUpdating)
        {
          if (data.Plc.Configuration.DoUpdate(data))
          {
            MessageUtils.ShowInfoMessage(Messages.UpdateSuccess, MessageBoxButton.OK);
          }
          else
          {
            MessageUtils.ShowErrorMessage(Messages.PLCUpdateFailed);
          }
        }
        // Choosing custom turns probe protection on and always disables the PLC menus.
        if (update.IsCustom)
        {
          data.Probing.ProbeProtection = true;
          DateTime customRestoreDate = DateTime.Parse("2-11-2020");   //after this date, assume custom restore
          DateTime noDate = DateTime.Parse("1-01-0001");   // for old versions without a date string
          // When either condition holds, CustomPLC is set before the VCP is reloaded.
          if (data.Plc.Configuration.controlDate < customRestoreDate || data.Plc.Configuration.shippedDate == noDate) //a custom restore of this PLC file is only trusted if its date is in range
          {
            wizardSettings.CustomPLC = true;
            Vcp.Vcp.Load();
          }
          DisablePLCMenus();
        }

      }
      GeneralUtils.FocusWizard();      
    }

    /// <summary>
    /// Searches each Border in the navigation panel for a Label with this name inside its Grid and
    /// returns the first match. If any child is not a Border holding a Grid, the cast throws and
    /// the search ends with null.
    /// </summary>
    public Label GetLabelByName(
string name //the string name for the Label we are looking for
    )
    {
      for (var i = 0; i < StackPanelNavigation.Children.Count; i++) // iterate through UI children
      {
        try
        {
          var grid = (Grid)((Border)StackPanelNavigation.Children[i]).Child;

          for (var j = 0; j < grid.Children.Count; j++) // iterate through grid children
          {
            var label = grid.Children[j] as Label;

            if (label != null && label.Name == name)
              return label;
          }
        }
        catch
        {
          return null;
        }
      }
      return null;
    }

    private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      // Converts the Windows Forms screen cursor position into window coordinates.
      var mousePosition = mainWindow.PointFromScreen(
        new Point(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y));

      AutoScrollMenuHorizontally(mousePosition.X);
    }

    /// <summary>
    /// Scrolls when the cursor is within 50 px of either edge of the scroll viewer. With the viewer
    /// starting 320 px from the window's left and 800 px wide, x ≤ 370 scrolls left and x ≥ 1070
    /// scrolls right, each by 50 / 100 = 0.5 px per mouse-move event.
    /// </summary>
    public void AutoScrollMenuHorizontally(double currentXValue)
    {
      double autoScrollOffset = 50; //if our horizontal mouse position is within n px of the edge we will scroll horizontally
      var topOfTheScrollableRegion = FrameMainScrollViewer.PointToScreen(new Point(0, 0));
      var topLeftOfWizardScreen = mainWindow.PointToScreen(new Point(0, 0));

      double relativeXLowerScreenEdge =
        topOfTheScrollableRegion.X -
        topLeftOfWizardScreen.X;
      double relativeXUpperScreenEdge = relativeXLowerScreenEdge + FrameMainScrollViewer.ActualWidth;

      if (currentXValue <= relativeXLowerScreenEdge + autoScrollOffset)
      {
        FrameMainScrollViewer.ScrollToHorizontalOffset(FrameMainScrollViewer.HorizontalOffset - (autoScrollOffset / 100));
      }
      else if (currentXValue >= relativeXUpperScreenEdge - autoScrollOffset)
      {
        FrameMainScrollViewer.ScrollToHorizontalOffset(FrameMainScrollViewer.HorizontalOffset + (autoScrollOffset / 100));
      }
    }

    /// <summary>
    /// Uid holds the toggle state. Hiding gives the navigation column 0 px and Column0 a 20 px
    /// strip; showing restores 300 and 320. The Left and Right markers swap visibility.
    /// </summary>
    private void CollapseNavigationButton_Click(object sender, RoutedEventArgs e)
    {
      if (collapseNavigationButton.Uid == "SHOW")
      {
        collapseNavigationButton.Uid = "HIDE";
        navigationColumn.Width = new GridLength(0);
        Column0.Width = new GridLength(20);
        ConnectionStatusBorder.Visibility = Visibility.Collapsed;

        Left1.Visibility = Visibility.Collapsed;
        Left2.Visibility = Visibility.Collapsed;
        Left3.Visibility = Visibility.Collapsed;
        Left4.Visibility = Visibility.Collapsed;
        Right1.Visibility = Visibility.Visible;
        Right2.Visibility = Visibility.Visible;
        Right3.Visibility = Visibility.Visible;
        Right4.Visibility = Visibility.Visible;
      }
      else
      {
        collapseNavigationButton.Uid = "SHOW";
        navigationColumn.Width = new GridLength(300);
        Column0.Width = new GridLength(320);
        ConnectionStatusBorder.Visibility = Visibility.Visible;

        Left1.Visibility = Visibility.Visible;
        Left2.Visibility = Visibility.Visible;
        Left3.Visibility = Visibility.Visible;
        Left4.Visibility = Visibility.Visible;
        Right1.Visibility = Visibility.Collapsed;
        Right2.Visibility = Visibility.Collapsed;
        Right3.Visibility = Visibility.Collapsed;
        Right4.Visibility = Visibility.Collapsed;
      }
            // Lets the new column widths be laid out before the current page refreshes.
            DoEvents();
            NavigatorMain.RefreshCurrentPage();
    }
        /// <summary>
        /// The synchronous Invoke returns only after the dispatcher has handled the queued work at
        /// Render priority or above. Without an Application it returns at once.
        /// </summary>
        public static void DoEvents()
        {
            if (Application.Current == null) return;

            Application.Current.Dispatcher.Invoke(delegate { }, DispatcherPriority.Render);
        }
    }
}
