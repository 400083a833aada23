using MivoLor;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Wizard.Resources.Strings;

namespace Wizard.Utility
{
  public static class GeneralUtils
  {
    private const int SW_RESTORE = 9;

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    /// <summary>
    /// Brings the wizard's window to the front. A second copy calls this before it exits, so the
    /// copy that is already open comes forward. Safe from any thread.
    /// </summary>
    public static void FocusWizard()
    {
      FocusProcess(PageText.WizardProcessName);
    }

    /// <summary>
    /// Brings the control's window to the front, whichever of its programs is running.
    /// </summary>
    public static void FocusCNC12()
    {
      foreach (var name in new[] { PageText.MillProgramName, PageText.LatheProgramName, PageText.RouterProgramName, PageText.PlasmaProgramName })
        FocusProcess(name);
    }

    private static void FocusProcess(string processName)
    {
      foreach (var process in Process.GetProcessesByName(processName))
      {
        // A process whose window is not shown yet (this copy while it starts) has no handle.
        var handle = process.MainWindowHandle;
        if (handle == IntPtr.Zero)
          continue;
        if (IsIconic(handle))
          ShowWindow(handle, SW_RESTORE);
        SetForegroundWindow(handle);
      }
    }

    /// <summary>
    /// The count includes this process, so more than one means another copy is already running.
    /// </summary>
    public static bool IsProcessAlreadyRunning(string processName)
    {
      return Process.GetProcessesByName(processName).Length > 1;
    }

    /// <summary>
    /// Starts the control program name (without ".exe") from rootPath and returns its process. If
    /// it is already running, that process is returned instead of starting a second one.
    /// </summary>
    public static Process LaunchSoftware(string rootPath, string name)
    {
      var running = Process.GetProcessesByName(name);
      if (running.Length > 0)
        return running[0];

      var process = new Process();
      process.StartInfo.FileName = Path.Combine(rootPath, name + ".exe");
      process.StartInfo.WorkingDirectory = rootPath;
      process.StartInfo.Arguments = "--adjustfortaskbar";
      process.Start();
      return process;
    }

    /// <summary>
    /// Waits, with no limit, until no process of that name (without ".exe") is left, then one more
    /// second so the control has let go of its files and pipes.
    /// </summary>
    public static void WaitForSoftwareToClose(string name)
    {
      while (Process.GetProcessesByName(name).Length != 0)
      {
        Thread.Sleep(100);
      }

      Thread.Sleep(1000);
    }

    /// <summary>
    /// True with a Pro or Ultimate licence, as the control reports it.
    /// </summary>
    public static bool HasProLicense()
    {
      if (MainWindow.skin.system.GetUnlockVersion(out var unlocks) != CNCPipe.ReturnCode.SUCCESS)
        return false;
      switch (unlocks)
      {
        case CNCPipe.Sys.UnlockVersions.PRO_MILL:
        case CNCPipe.Sys.UnlockVersions.PRO_LATHE:
        case CNCPipe.Sys.UnlockVersions.PRO_ROUTER:
        case CNCPipe.Sys.UnlockVersions.PRO_PLASMA:
          return true;
        default:
          return HasUltimateLicense(unlocks);
      }
    }

    /// <summary>
    /// True with an Ultimate licence, as the control reports it.
    /// </summary>
    public static bool HasUltimateLicense()
    {
      return MainWindow.skin.system.GetUnlockVersion(out var unlocks) == CNCPipe.ReturnCode.SUCCESS
        && HasUltimateLicense(unlocks);
    }

    private static bool HasUltimateLicense(CNCPipe.Sys.UnlockVersions unlocks)
    {
      return unlocks == CNCPipe.Sys.UnlockVersions.ULTIMATE_MILL
        || unlocks == CNCPipe.Sys.UnlockVersions.ULTIMATE_LATHE
        || unlocks == CNCPipe.Sys.UnlockVersions.ULTIMATE_ROUTER
        || unlocks == CNCPipe.Sys.UnlockVersions.ULTIMATE_PLASMA;
    }

    /// <summary>
    /// Hides the grid row that holds element, with everything else in that row.
    /// </summary>
    public static void CollapseGridRow(Grid grid, UIElement element)
    {
      grid.RowDefinitions[Grid.GetRow(element)].Height = new GridLength(0);
    }

    /// <summary>
    /// Shows the grid row that holds element again, at the given height.
    /// </summary>
    public static void UnCollapseGridRow(Grid grid, UIElement element, GridLength height)
    {
      grid.RowDefinitions[Grid.GetRow(element)].Height = height;
    }

    /// <summary>
    /// Returns value with bit number bit (0 = lowest) set or cleared.
    /// </summary>
    public static int ModifyBit(int value, int bit, bool set)
    {
      return set ? value | (1 << bit) : value & ~(1 << bit);
    }
  }
}
