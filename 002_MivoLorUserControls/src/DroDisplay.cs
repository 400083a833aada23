/*
 * Displays a digital readout of up to eight axes, each with name, position and load bar, under a
 * title for the coordinate system and units. GetPipeInfo loops on a background thread, calling
 * PipeInfo to read the DRO strings, active work coordinate system and units from Pipe. It
 * publishes the axis strings into dataHolder under key 0 only when all three reads succeed. A
 * DispatcherTimer ticking every 16 ms runs UpdateUI on the UI thread. UpdateUI lays out the axis
 * rows from that snapshot, then rewrites the title and units from the fields the background thread
 * last stored.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using static MivoLor.CNCPipe.Dro;
using static MivoLor.CNCPipe.State;
using static MivoLor.CNCPipe.Wcs;

namespace MivoLorUserControls
{
    /// <summary>
    /// Interaction logic for DroDisplay.xaml
    /// </summary>
    public partial class DroDisplay
    {
        private const string distToGoDroTitle = "Dist to Go";
        private const string droUnitsTitleImperial = "Current Position (Inches)";
        private const string droUnitsTitleMetric = "Current Position (mm)";
        private const string errorText = "Error";
        private const string machineDroTitle = "Machine";
        /// <summary>
        /// Handoff between the polling thread and the UI timer: only key 0 is used, and each fully
        /// successful poll replaces its array.
        /// </summary>
        private readonly ConcurrentDictionary<int, Tuple<string, string, string>[]> dataHolder =
            new ConcurrentDictionary<int, Tuple<string, string, string>[]>();

        /// <summary>
        /// These three arrays are index-aligned: entry i holds the controls for axis i, whose value
        /// row is grid row 2i+1 and load-bar row is 2i+2.
        /// </summary>
        private ProgressBar[] axesLoadBarArray;
        private TextBlock[] axesNameArray;
        private TextBlock[] axesValueArray;

        private Brush backgroundColor;
        private Brush borderColor;

        private Brush droTitleColor;
        private Tuple<string, string, string>[] droStrings;
        private Thread pipeInfoThread;
        private Tuple<string, string, string>[] previousDroStrings;

        private DroCoordinates previousDroType;
        private UnitsOfMeasure previousUnits;
        private WCS previousWcsNumber;
        private WCS WcsNumber;
        private UnitsOfMeasure units;
        private DispatcherTimer updateUITimer;

        /// <summary>
        /// The constructor for the DRO Display.
        /// </summary>
        public DroDisplay()
        {
            InitializeComponent();
            // DroType defaults to DRO_LOCAL, and the control arrays, thread and timer exist only
            // outside the designer; the load-bar colour setters iterate axesLoadBarArray, so they
            // rely on this branch having run.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                DroType = DroCoordinates.DRO_LOCAL;
                axesLoadBarArray = new[] { axis1_load, axis2_load, axis3_load, axis4_load, axis5_load, axis6_load, axis7_load, axis8_load };
                axesNameArray = new[] { axis1_name, axis2_name, axis3_name, axis4_name, axis5_name, axis6_name, axis7_name, axis8_name };
                axesValueArray = new[]
                { axis1_value, axis2_value, axis3_value, axis4_value, axis5_value, axis6_value, axis7_value, axis8_value };
                pipeInfoThread = new Thread(GetPipeInfo) { IsBackground = true };
                // 16 ms gives about 60 refreshes a second; DispatcherTimer ticks on the UI thread,
                // so UpdateUI may set control properties directly.
                updateUITimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 16) };
                updateUITimer.Tick += UpdateUI;
                pipeInfoThread.Start();
                updateUITimer.Start();
            }
        }

        /// <summary>
        /// The color of the text block title.
        /// </summary>
        public Brush DroTitleColor
        {
            get => droTitleColor;
            set
            {
                droTitleColor = value;
                droName.Foreground = droTitleColor;
                droUnits.Foreground = droTitleColor;
            }
        }

        public DroCoordinates DroType { get; set; }

        /// <summary>
        /// The color of the load bar background.
        /// </summary>
        public Brush LoadBarBackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;

                foreach (var progressBar in axesLoadBarArray)
                    progressBar.Background = backgroundColor;
            }
        }

        /// <summary>
        /// The color of the outline to the load bar.
        /// </summary>
        public Brush LoadBarBorderColor
        {
            get => borderColor;
            set
            {
                borderColor = value;

                foreach (var progressBar in axesLoadBarArray)
                    progressBar.BorderBrush = borderColor;
            }
        }

        /// <summary>
        /// The pointer to the active machine instance.
        /// </summary>
        /// <remarks>Initialized by the parent control</remarks>
        public MivoLor.CNCPipe Pipe { private get; set; }

        private void CollapseLoadBars(bool doCollapse)
        {
            // Height is an absolute pixel value here: 0 hides a load-bar row, and 1 leaves a
            // one-pixel row rather than the star sizing SetActiveAxes uses.
            var collapseHeight = doCollapse ? 0 : 1;

            // Covers rows 2, 4, up to 16, the load-bar row of each of the eight axes.
            for (var i = 2; i < 17; i += 2)
                DroGrid.RowDefinitions[i].Height = new System.Windows.GridLength(collapseHeight);
        }

        /// <summary>
        /// This function runs a background thread that updates the information coming in from the pipe.
        /// </summary>
        /// <param name="sender">The object that is calling the background thread.</param>
        private void GetPipeInfo(object sender)
        {
            while (true)
            {
                // Waits 500 ms between checks while Pipe is missing or not constructed; once it
                // is, PipeInfo is called repeatedly with no pause between reads.
                if (Pipe == null || !Pipe.IsConstructed())
                {
                    Thread.Sleep(500);
                }
                else
                {
                    PipeInfo(out var goodPipeInfo, out var newInfo);
                }
            }
        }

        private void PipeInfo(out bool goodPipeInfo, out bool newInfo)
        {
            // Counts how many of the three reads returned SUCCESS; a partial set still updates the
            // previous-value fields but publishes nothing to dataHolder.
            var successes = 0;
            goodPipeInfo = false;
            newInfo = false;

            if (Pipe.dro.GetDro(DroType, out droStrings) == MivoLor.CNCPipe.ReturnCode.SUCCESS)
            {
                successes++;
                // SequenceEqual uses Tuple equality, which compares the three strings by value, so
                // only a real change in some axis sets newInfo. The clone keeps previousDroStrings
                // as its own array, separate from the one droStrings refers to.
                if (previousDroStrings == null || !droStrings.SequenceEqual(previousDroStrings))
                {
                    newInfo = true;
                    previousDroStrings = (Tuple<string, string, string>[])droStrings.Clone();
                }
            }
            
            if (Pipe.wcs.GetActiveWcs(out WcsNumber) == MivoLor.CNCPipe.ReturnCode.SUCCESS)
            {
                successes++;
                if (WcsNumber != previousWcsNumber)
                {
                    newInfo = true;
                    previousWcsNumber = WcsNumber;
                }
            }

            if (Pipe.state.GetUnitsOfMeasureDro(out units) == MivoLor.CNCPipe.ReturnCode.SUCCESS)
            {
                successes++;
                if (units != previousUnits)
                {
                    newInfo = true;
                    previousUnits = units;
                }
            }

            if (successes == 3)
            {
                goodPipeInfo = true;
                dataHolder[0] = droStrings;
            }
        }

        private void SetActiveAxes()
        {
            // Nothing changes until a first full poll has filled key 0. Each present axis gets its
            // text and load, with its rows restored to 3* and 1* heights; a missing axis has both
            // rows set to zero. Example: with three axes, rows 1 to 6 are sized and rows 7 to 16
            // collapse.
            if (dataHolder.TryGetValue(0, out var localData))
                for (var i = 0; i < 8; i++)
                    if (localData.Count() >= i + 1)
                    {
                        axesNameArray[i].Text = localData[i].Item1;
                        axesValueArray[i].Text = localData[i].Item2;
                        // Item3 is the load as text, parsed with the current culture; 90 or more
                        // turns the bar red, anything lower green.
                        axesLoadBarArray[i].Value = Convert.ToDouble(localData[i].Item3);
                        axesLoadBarArray[i].Foreground = axesLoadBarArray[i].Value >= 90 ? Brushes.Red : Brushes.Green;

                        DroGrid.RowDefinitions[(2 * i) + 1].Height = new System.Windows.GridLength(3, System.Windows.GridUnitType.Star);
                        DroGrid.RowDefinitions[(2 * i) + 2].Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                    }
                    else
                    {
                        DroGrid.RowDefinitions[(2 * i) + 1].Height = new System.Windows.GridLength(0);
                        DroGrid.RowDefinitions[(2 * i) + 2].Height = new System.Windows.GridLength(0);
                    }
        }

        private void SetDroTitle()
        {
            // The enum name is split on '_' and needs at least two parts, since index 1 is read
            // below. For a name like X_1 the local title becomes "X #1 (G54)", because 1 plus 3
            // gives G54 and 6 gives G59. A number of 7 or more, or a non-numeric second part, gets
            // no G5x suffix.
            var droTitleStrings = WcsNumber.ToString().Split('_');
            
            switch (DroType)
            {
                case DroCoordinates.DRO_LOCAL:
                {
                    if (int.TryParse(droTitleStrings[1], out var wcs) && wcs < 7)
                        droName.Text = $"{droTitleStrings[0]} #{droTitleStrings[1]} (G5{wcs + 3})";
                    else
                        droName.Text = $"{droTitleStrings[0]} #{droTitleStrings[1]}";

                    break;
                }
                case DroCoordinates.DRO_MACHINE:
                {
                    droName.Text = machineDroTitle;

                    break;
                }
                case DroCoordinates.DRO_DISTANCE_TO_GO:
                {
                    droName.Text = distToGoDroTitle;
                    // Distance-to-go shows no units: the units text is cleared, its title column
                    // shrunk to zero width and the load bars collapsed. UpdateUI skips SetDroUnits
                    // in this mode so the cleared text stays.
                    droUnits.Text = string.Empty;
                    DroTitleGrid.ColumnDefinitions[1].Width = new System.Windows.GridLength(0);
                    CollapseLoadBars(true);
                    break;
                }
                default:
                {
                    droName.Text = errorText;
                    break;
                }
            }

            previousDroType = DroType;
        }

        private void SetDroUnits()
        {
            switch (units)
            {
                case UnitsOfMeasure.INCH_UNITS:
                {
                    droUnits.Text = droUnitsTitleImperial;
                    break;
                }
                case UnitsOfMeasure.METRIC_UNITS:
                {
                    droUnits.Text = droUnitsTitleMetric;
                    break;
                }
                default:
                {
                    droUnits.Text = errorText;
                    break;
                }
            }

            previousUnits = units;
        }

        private void UpdateUI(object sender, EventArgs e)
        {
            // SetDroTitle must follow SetActiveAxes: SetActiveAxes restores each present axis's
            // load-bar row to 1* on every tick. In distance-to-go mode SetDroTitle then collapses
            // those rows again, which keeps the bars hidden.
            SetActiveAxes();
            SetDroTitle();
            if (DroType != DroCoordinates.DRO_DISTANCE_TO_GO)
                SetDroUnits();
        }
    }
}
