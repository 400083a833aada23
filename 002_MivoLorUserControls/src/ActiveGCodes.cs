/*
 * Shows the machine's active G and M codes in a row of text blocks, refreshed from the CNC pipe. A
 * background thread started by the constructor polls Pipe every 50 ms through PipeInfo, which
 * stores the returned array in active_g_codes and remembers it in previous_active_g_codes. When a
 * read succeeds and the array differs, SetActiveGCodes runs on the UI thread. It copies the
 * strings into the text blocks and dims groups that show their listed code.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MivoLorUserControls
{
    /// <summary>
    /// Interaction logic for ActiveGCodes.xaml
    /// </summary>
    public partial class ActiveGCodes
    {
        /// <summary>
        /// Latest array from the pipe; SetActiveGCodes reads it by fixed index 0 to 16, so it must
        /// hold at least 17 entries.
        /// </summary>
        private string[] active_g_codes;
        private readonly Thread background_thread;
        private string[] previous_active_g_codes;

        public ActiveGCodes()
        {
            InitializeComponent();
            // In the designer no polling thread is created, so background_thread stays null there.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                background_thread = new Thread(UpdateActiveGCodes) { IsBackground = true };
                background_thread.Start();
            }
        }

        /// <summary>
        /// The color of the inactive g codes.
        /// </summary>
        public Brush InactiveGCodeColor { get; set; }

        /// <summary>
        /// The color of the active g codes.
        /// </summary>
        public Brush ActiveGCodeColor { get; set; }

        /// <summary>
        /// The pointer to the active machine instance.
        /// </summary>
        /// <remarks>Initialized by the parent control</remarks>
        public MivoLor.CNCPipe Pipe { private get; set; }

        /// <summary>
        /// Sets good_pipe_info when GetActiveGCodes returns SUCCESS, and new_info when the array
        /// differs from the previous one. The != test compares references, not contents, so a
        /// different array instance holding the same strings still counts as new.
        /// </summary>
        private void PipeInfo(out bool good_pipe_info, out bool new_info)
        {
            good_pipe_info = false;
            new_info = false;
            if (Pipe.state.GetActiveGCodes(out active_g_codes) == MivoLor.CNCPipe.ReturnCode.SUCCESS)
            {
                good_pipe_info = true;
                if (active_g_codes != previous_active_g_codes)
                {
                    new_info = true;
                    previous_active_g_codes = active_g_codes;
                }
            }
        }

        private void SetActiveGCodes()
        {
            text_block_group_a.Text = active_g_codes[0];
            text_block_group_c.Text = active_g_codes[1];
            text_block_group_d.Text = active_g_codes[2];
            text_block_group_e.Text = active_g_codes[3];
            text_block_group_f.Text = active_g_codes[4];
            text_block_group_g.Text = active_g_codes[5];
            text_block_group_h.Text = active_g_codes[6];
            text_block_group_i.Text = active_g_codes[7];
            text_block_group_k.Text = active_g_codes[8];
            text_block_group_m.Text = active_g_codes[9];
            text_block_group_n.Text = active_g_codes[10];
            text_block_group_o.Text = active_g_codes[11];
            text_block_group_feed.Text = active_g_codes[12];
            text_block_group_spindle.Text = active_g_codes[13];
            text_block_group_m5.Text = active_g_codes[14];
            text_block_group_m9.Text = active_g_codes[15];
            text_block_group_m11.Text = active_g_codes[16];
            
            // Only these ten groups change colour: a group showing the code listed for it is drawn
            // in InactiveGCodeColor, and any other value goes back to the control's own
            // Foreground. Groups a, c, h, i, k, feed and spindle keep whatever foreground they
            // already have.
            text_block_group_d.Foreground = text_block_group_d.Text == "G40" ? InactiveGCodeColor : Foreground;
            text_block_group_e.Foreground = text_block_group_e.Text == "G49" ? InactiveGCodeColor : Foreground;
            text_block_group_f.Foreground = text_block_group_f.Text == "G64" ? InactiveGCodeColor : Foreground;
            text_block_group_g.Foreground = text_block_group_g.Text == "G80" ? InactiveGCodeColor : Foreground;
            text_block_group_m.Foreground = text_block_group_m.Text == "G50" ? InactiveGCodeColor : Foreground;
            text_block_group_n.Foreground = text_block_group_n.Text == "G69" ? InactiveGCodeColor : Foreground;
            text_block_group_o.Foreground = text_block_group_o.Text == "G23" ? InactiveGCodeColor : Foreground;
            text_block_group_m5.Foreground = text_block_group_m5.Text == "M5" ? InactiveGCodeColor : Foreground;
            text_block_group_m9.Foreground = text_block_group_m9.Text == "M9" ? InactiveGCodeColor : Foreground;
            text_block_group_m11.Foreground = text_block_group_m11.Text == "M11" ? InactiveGCodeColor : Foreground;
        }

        /// <summary>
        /// This function runs a background thread that updates the active g codes information.
        /// </summary>
        /// <param name="sender">The object that is calling the background thread.</param>
        private void UpdateActiveGCodes(object sender)
        {
            while (true)
            {
                // Pipe is checked on every pass, so the parent may assign it after construction;
                // while it is null or not constructed the thread only sleeps.
                if (Pipe != null)
                    if (Pipe.IsConstructed())
                    {
                        PipeInfo(out var goodPipeInfo, out var newInfo);

                        if (goodPipeInfo && newInfo)
                        {
                            // WPF controls can only be touched on their owning thread, so the
                            // update goes through the Dispatcher; Invoke blocks this thread until
                            // the UI has applied it.
                            Dispatcher.Invoke(
                                new Action(
                                    () =>
                                    {
                                        SetActiveGCodes();
                                    }
                                )
                            );
                        }
                    }

                // Gives about 20 polls a second, whether or not the read succeeded.
                Thread.Sleep(50);
            }
        }
    }
}
