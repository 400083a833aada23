/*
 * Displays the current job name, tool and height offset numbers, feedrate with its override, and
 * spindle speed read from a CNCPipe. A background thread started by the constructor polls every 50
 * ms once Pipe is set and constructed. PipeInfo reads seven values into fields, tracks which
 * changed against the previous_ copies, and reports the snapshot good only when all seven reads
 * succeed. When the snapshot is good and something changed, the four Set methods run on the UI
 * thread through Dispatcher.Invoke and copy the fields into the text blocks and progress bar.
 */
using MivoLor;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using System.Windows.Controls;

namespace MivoLorUserControls
{
    /// <summary>
    /// Interaction logic for StatusWindow.xaml
    /// </summary>
    public partial class StatusWindow : UserControl
    {
        /// <summary>
        /// Nothing is polled or shown until this is assigned and the pipe reports constructed.
        /// </summary>
        public CNCPipe Pipe { get; set; }

        private Thread status_window_thread;

        /// <summary>
        /// Latest values, written by PipeInfo on the polling thread and read by the Set methods on
        /// the UI thread while Invoke holds the poller.
        /// </summary>
        private string job_name;
        private int tool_number;
        private int h_number;
        private double feedrate;
        private int feedrate_override;
        private double feedrate_max;
        private double spindle_speed;

        /// <summary>
        /// Values last seen by PipeInfo. Each is updated as soon as its own read succeeds and
        /// differs, whatever the other reads do. They start at null and zero, so a first read of a
        /// non-null name or non-zero number counts as new.
        /// </summary>
        private string previous_job_name;
        private int previous_tool_number;
        private int previous_h_number;
        private double previous_feedrate;
        private int previous_feedrate_override;
        private double previous_feedrate_max;
        private double previous_spindle_speed;

        public StatusWindow()
        {
            InitializeComponent();

            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                status_window_thread = new Thread(UpdateStatusWindow)
                {
                    IsBackground = true
                };
                status_window_thread.Start();
            }
        }

        /// <summary>
        /// Takes an object so it fits the parameterized thread start delegate; Start is called
        /// without an argument, so sender is null.
        /// </summary>
        private void UpdateStatusWindow(object sender)
        {
            while (true)
            {
                if (Pipe == null)
                {
                    continue;
                }
                if (!Pipe.IsConstructed())
                {
                    continue;
                }
                PipeInfo(out var good_pipe_info, out var new_info);
                if (good_pipe_info && new_info)
                {
                    Dispatcher.Invoke(() =>
                    {
                        SetCurrentJobName();
                        SetCurrentTool();
                        SetFeedrate();
                        SetSpindleSpeed();
                    });
                }
                Thread.Sleep(50);
            }
        }

        private void PipeInfo(out bool good_pipe_info, out bool new_info)
        {
            // good_pipe_info needs all seven reads to succeed, so a single failing call stops the
            // UI update for that cycle even when other values changed.
            int successes = 0;

            good_pipe_info = false;
            new_info = false;

            if (Pipe.state.GetJobNameCurrent(out job_name) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if (job_name != previous_job_name)
                {
                    new_info = true;
                    previous_job_name = job_name;
                }
            }

            if (Pipe.tool.GetToolNumber(out tool_number) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if(tool_number != previous_tool_number)
                {
                    new_info = true;
                    previous_tool_number = tool_number;
                }
            }

            if (Pipe.tool.GetCurrentHeightOffsetNumber(out h_number) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if(h_number != previous_h_number)
                {
                    new_info = true;
                    previous_h_number = h_number;
                }
            }

            if (Pipe.state.GetFeedrate(out feedrate) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if(feedrate != previous_feedrate)
                {
                    new_info = true;
                    previous_feedrate = feedrate;
                }
            }

            if (Pipe.state.GetFeedrateOverride(out feedrate_override) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if(feedrate_override != previous_feedrate_override)
                {
                    new_info = true;
                    previous_feedrate_override = feedrate_override;
                }
            }

            // The machine parameter read here becomes the progress bar's maximum in SetFeedrate.
            if (Pipe.parameter.GetMachineParameterValue(39, out feedrate_max) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if (feedrate_max != previous_feedrate_max)
                {
                    new_info = true;
                    previous_feedrate_max = feedrate_max;
                }
            }

            if (Pipe.state.GetSpindleSpeed(out spindle_speed) == CNCPipe.ReturnCode.SUCCESS)
            {
                successes += 1;
                if(spindle_speed != previous_spindle_speed)
                {
                    new_info = true;
                    previous_spindle_speed = spindle_speed;
                }
            }

            if(successes == 7)
            {
                good_pipe_info = true;
            }
        }

        private void SetCurrentJobName()
        {
            TextBlockJobName.Text = job_name;
        }

        private void SetCurrentTool()
        {
            // Example: tool 5 with height offset 5 shows as "T5 H5".
            TextblockTool.Text = "T" + tool_number + " H" + h_number;
        }

        private void SetFeedrate()
        {
            // One decimal place, so a feedrate of 12.34 shows as "12.3 ipm".
            textblockFeedrate.Text = feedrate.ToString("0.0") + " ipm";
            textblockFeedrateOverride.Text = feedrate_override + "%";
            // The bar's maximum comes from the machine parameter, while its value is the override
            // percentage.
            ProgressBarFeedrate.Maximum = feedrate_max;
            ProgressBarFeedrate.Value = feedrate_override;
        }

        private void SetSpindleSpeed()
        {
            textblockSpindleSpeed.Text = spindle_speed.ToString("0.0") + " A";
        }
    }
}
