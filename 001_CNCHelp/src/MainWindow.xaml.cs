/*
 * Builds a help window listing keyboard shortcuts and notes for the menu named by the first
 * command-line argument. The constructor ends a duplicate process, reads the menu number and loads
 * the colour profile. It then fills two observable collections bound through DataContext:
 * menu-specific entries first, then the generic list. The colour profile must exist before either
 * list is filled because every item takes its brush from it. A missing or unparsable argument
 * falls back to MAIN, and menus without a case add nothing specific.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CNCHelp
{
    /// <summary>
    /// The integer argument is cast by declaration position, so 0 is ABS and 3 is AUTO_DIG;
    /// inserting or reordering members shifts every later value.
    /// </summary>
    public enum MenuID
    {
        ABS,
        APPLICATION_START,
        ARTIC_HEAD,
        AUTO_DIG,
        BACKUP_FILES,
        BLOCK,
        BOUNDARY_DIG,
        CAM_DIGITIZE,
        CHAMBER_DIG,
        CONTROL,
        CREATE_REPORT,
        CSR,
        CSR_MANUAL,
        CUSTOMIZE_PRESETS,
        DIG_TO_CAD,
        DIG_TO_STL,
        DIGITIZE_PROBING,
        DRAG,
        DRIVE,
        DXF_ENGRAVE,
        EDIT_G_CODE,
        ENCODER,
        ERRORS,
        EXPORT,
        FEED,
        FILE_OPS,
        FIND_CENTER,
        FIND_HOME,
        GRAPH_JOB,
        GRID_DIGITIZE,
        IMPORT_EXPORT,
        INC,
        INTERCON,
        INTERCON_MENU,
        JOG,
        LASER,
        LASH,
        LICENSE_AND_OPTIONS,
        LOAD_COMP,
        LOAD_JOB,
        LOGS,
        M_COMP,
        MACHINE,
        MACHINE_CONFIG,
        MAIN,
        MILL_TOOL_LIB,
        MILL_WRITE,
        MOTOR,
        OFFSET_LIB,
        ORIGIN,
        PARAMETERS,
        PART,
        PARTIAL,
        PATCH_MANAGER,
        PID,
        PID_CONFIG,
        PLOT,
        PROBE,
        PROBE_ANGLE,
        PROBE_CENTER_OF_BORE,
        PROBE_CENTER_OF_BOSS,
        PROBE_CENTER_OF_SLOT,
        PROBE_CENTER_OF_WEB,
        PROBE_INSIDE_CORNER,
        PROBE_JOG,
        HOME_JOG,
        PROBE_SINGLE_AXIS,
        PROBE_OUTSIDE_CORNER,
        RADIAL_DIGITIZE,
        RANGES,
        RESTORE_FILES,
        RESTORE_REPORT,
        RETURN,
        RUN_JOB_OPTIONS,
        RUN_MDI_JOB,
        RUN_PROGRAM,
        SCALES,
        SCRIPT,
        SEARCH,
        SET_HOME,
        SET_LEVEL,
        SET_PARMS,
        SETUP,
        SHUT_DOWN,
        SMOOTHING_SETUP,
        STATS,
        TILT_TABLE_CONFIG,
        TOGGLES_AND_PAN,
        TOOL,
        TOOL_LIFE,
        UNSPECIFIED,
        USER_MAINT,
        UTILITY_CONFIG,
        WALL_FOLLOWING,
        WCS_TABLE,
        WORK_ENVELOPE,
        ROUTER_MANUAL_PART,
        ROUTER_LASER_PART,
        TOUCH_PLATE,
        CSR_TOUCH_PLATE,
        CSR_PROBE,
        CSR_MANUAL_TEACH,
        CSR_LASER_TEACH,
        ROTARY_PART_ZERO,
    };

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Items appear in the order added, so specific hot keys come before the generic ones.
        /// </summary>
        public ObservableCollection<TextItem> HotKeys { get; set; } = new ObservableCollection<TextItem>();
        public ObservableCollection<TextItem> Notes { get; set; } = new ObservableCollection<TextItem>();

        /// <summary>
        /// Stays MAIN when no argument is given or it cannot be parsed.
        /// </summary>
        MenuID currentMenu = MenuID.MAIN;
        /// <summary>
        /// Created in the constructor; the background and every text item's brush come from it.
        /// </summary>
        Colors ColorProfile;

        public MainWindow()
        {

            InitializeComponent();

            // Runs before the lists are filled so a duplicate instance ends without doing that
            // work.
            CheckForSecondInstance();
            GetCurrentCNCMenu();
            ColorProfile = new Colors();
            Background = ColorProfile.BackgroundColor;
            // Setting DataContext to the window lets the XAML bind to HotKeys and Notes; items
            // added afterwards still show because the collections raise change notifications.
            DataContext = this;
            AddSpecificHotKeys();
            AddGenericHotKeys();
        }

        private void CheckForSecondInstance()
        {
            var currentProc = Process.GetCurrentProcess();
            var appName = System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            // Processes are matched by the entry assembly's file name; the count includes this
            // process, so more than one means another copy is running.
            var processes = Process.GetProcessesByName(appName);

            if (processes.Count() > 1)
            {
                // Kill ends this process, so the instance that was already running is the one that
                // stays.
                currentProc.Kill();
            }
        }

        /// <summary>
        /// Appends the shortcuts listed for every menu, after any specific ones; the leading tab
        /// indents each entry.
        /// </summary>
        private void AddGenericHotKeys()
        {
            HotKeys.Add(new TextItem { Text = "\tCtrl E = PLC Detective", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt D = Toggle DRO between Machine CS and Work CS", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tCtrl D = Toggle DRO between Current Position and Distance To Go", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt J = Keyboard Jogging", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt K = Display ATC Bin", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tCtrl C = Copy", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tCtrl X = Cut", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tCtrl V = Paste", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt P = Display PID Values", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tCtrl Q = Launch Probe Cycles History", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt T = Display Temperature", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt V = Display Version", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 1 = Change to WCS 1", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 2 = Change to WCS 2 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 3 = Change to WCS 3 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 4 = Change to WCS 4 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 5 = Change to WCS 5 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 6 = Change to WCS 6 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 7 = Change to WCS 7 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 8 = Change to WCS 8 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 9 = Change to WCS 9 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt 0 = Change to WCS 10 (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt - = Change to previous WCS (License Required)", TextColor = ColorProfile.HotKeyColor });
            HotKeys.Add(new TextItem { Text = "\tAlt + = Change to next WCS (License Required)", TextColor = ColorProfile.HotKeyColor });
        }

        private void GetCurrentCNCMenu()
        {

            // argc counts the executable path, so a value above one means a menu argument exists.
            if (App.app.argc > 1)
            {
                try
                {
                    // Convert.ToInt32 throws on non-numeric text, which the catch swallows; a
                    // number with no enum member, such as 500, casts without error and simply
                    // matches no case below.
                    currentMenu = (MenuID)Convert.ToInt32(App.app.argv[1]);
                }
                catch
                {
                    // Keep this catch empty. No need to error handle if failure to get menu.
                }
            }

        }

        /// <summary>
        /// Adds entries only for the listed menus; OFFSET_LIB and ORIGIN share one note, and every
        /// other menu adds nothing here.
        /// </summary>
        private void AddSpecificHotKeys()
        {
            switch (currentMenu)
            {
                case MenuID.MAIN:
                    HotKeys.Add(new TextItem { Text = "\tAlt I = PLC Diagnostics", TextColor = ColorProfile.HotKeyColor });
                    break;
                case MenuID.ROUTER_MANUAL_PART:
                {
                    HotKeys.Add(new TextItem { Text = "\tSpace Bar = Toggle Choices", TextColor = ColorProfile.HotKeyColor });
                    HotKeys.Add(new TextItem { Text = "\tArrow Keys = Move Selection", TextColor = ColorProfile.HotKeyColor });
                    HotKeys.Add(new TextItem { Text = "\tShift F9 = Set XY", TextColor = ColorProfile.HotKeyColor });
                    HotKeys.Add(new TextItem { Text = "\tShift F10 = Set All", TextColor = ColorProfile.HotKeyColor });
                    break;
                }
                case MenuID.OFFSET_LIB:
                case MenuID.ORIGIN:
                    // The doubled backslash yields one literal backslash in the displayed text.
                    Notes.Add(new TextItem { Text = "Parameter 70 controls the Increment\\Decrement Amount", TextColor = ColorProfile.HotKeyColor });
                    break;
            }
        }
    }
}
