/*
 * Shows a window of program lines from the CNC pipe in eleven text blocks, with a border marking
 * the active line. A background thread polls Pipe every 250 ms. PipeInfo reads the lines into
 * gCodeDisplayStrings and keeps a copy of the last distinct set. After each successful read,
 * SetGCodeDisplay runs on the UI thread. It copies the lines in only when the last line differs
 * from the last text block's text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MivoLorUserControls
{
    /// <summary>
    /// Interaction logic for GCodeDisplay.xaml
    /// </summary>
    public partial class GCodeDisplay
    {
        private Brush currentGCodeOutlineColor;
        private string[] gCodeDisplayStrings;
        private string[] previousGCodeDisplayStrings;
        private Thread gCodeDisplayThread;
        private TextBlock[] gCodesTextBlockArray;

        public GCodeDisplay()
        {
            InitializeComponent();

            // Both arrays start empty rather than null so the first SequenceEqual in PipeInfo has
            // something to compare against.
            gCodeDisplayStrings = new string[] { };
            previousGCodeDisplayStrings = new string[] { };
            gCodesTextBlockArray = new[]
            { gCode1, gCode2, gCode3, gCode4, gCode5, gCode6, gCode7, gCode8, gCode9, gCode10, gCode11 };
            // The active-line border stays hidden until the first set of lines is copied in.
            BorderActiveLine.Visibility = Visibility.Hidden;
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                gCodeDisplayThread = new Thread(UpdateGCodeDisplay) { IsBackground = true };
                gCodeDisplayThread.Start();
            }
        }

        public Brush ActiveLineBorderColor
        {
            get => currentGCodeOutlineColor;
            set
            {
                currentGCodeOutlineColor = value;
                BorderActiveLine.BorderBrush = currentGCodeOutlineColor;
            }
        }

        /// <summary>
        /// The pointer to the active machine instance.
        /// </summary>
        /// <remarks>Initialized by the parent control</remarks>
        public MivoLor.CNCPipe Pipe { private get; set; }

        private void PipeInfo(out bool good_pipe_info, out bool new_info)
        {
            good_pipe_info = false;
            new_info = false;
            if (Pipe.state.GetGCodeDisplay(out gCodeDisplayStrings) == MivoLor.CNCPipe.ReturnCode.SUCCESS)
            {
                good_pipe_info = true;
                // Compared by content; the clone keeps the saved copy separate from the array just
                // read.
                if (!gCodeDisplayStrings.SequenceEqual(previousGCodeDisplayStrings))
                {
                    new_info = true;
                    previousGCodeDisplayStrings = (string[])gCodeDisplayStrings.Clone();
                }
            }
        }

        private void SetGCodeDisplay()
        {
            // Only the last entry is compared, against gCode11. The array must not be empty and
            // must hold at most 11 lines. With fewer lines, entries are written from gCode1 onward
            // and later blocks keep their old text.
            if (gCodeDisplayStrings[gCodeDisplayStrings.Length - 1] !=
                gCodesTextBlockArray[gCodesTextBlockArray.Length - 1].Text)
            {
                BorderActiveLine.Visibility = Visibility.Visible;
                for (var i = 0; i < gCodeDisplayStrings.Length; i++)
                    gCodesTextBlockArray[i].Text = gCodeDisplayStrings[i];
            }
        }

        /// <summary>
        /// This function runs a background thread that updates the gCodeDisplayStrings[] with updated text, and highlights the active gCode line.
        /// </summary>
        /// <param name="sender">The object that is calling the background thread.</param>
        private void UpdateGCodeDisplay(object sender)
        {
            while (true)
            {
                if (Pipe != null)
                    if (Pipe.IsConstructed())
                    {
                        PipeInfo(out var goodPipeInfo, out var newInfo);

                        // Runs after every successful read, not only when newInfo is set;
                        // SetGCodeDisplay's own last-line test decides whether anything changes.
                        if (goodPipeInfo)
                        {
                            Dispatcher.Invoke(
                                new Action(
                                    () =>
                                    {
                                        SetGCodeDisplay();
                                    }
                                )
                            );
                        }
                    }

                Thread.Sleep(250);
            }
        }
    }
}
