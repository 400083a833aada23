/*
 * Shows a scrolling list of controller messages in a WPF list box. A background thread started by
 * the constructor polls the Pipe's message window every 250 ms. It compares the returned array
 * with the copy saved at the last update, and only when they differ does it marshal
 * SetCurrentMessages onto the UI thread. The first update adds every message; later ones work out
 * which trailing messages are new, append them while trimming the list, and color the newest entry
 * by its text. The messages and previous_messages arrays are shared by the polling thread and the
 * UI thread, and Dispatcher.Invoke holds the poller until the UI work is done.
 */
using MivoLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;

namespace MivoLorUserControls
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : UserControl
    {
        /// <summary>
        /// Only code outside this class can read it back; the polling thread skips all work until
        /// it is assigned and reports constructed.
        /// </summary>
        public CNCPipe Pipe { private get; set; }

        private const string cnc12GreenMessageHex = "#FF007600";
        private const string cnc12RedMessageHex = "#FFD00000";
        private const string resetClearedText = "Reset Cleared";
        private const string resetInitiatedText = "Reset Initiated";

        private SolidColorBrush greenBrush;
        private string[] messages;
        private string[] previous_messages;
        private SolidColorBrush redBrush;
        private Thread message_window_thread;

        /// <summary>
        /// Cleared by the polling thread after the first successful UI update, so only that update
        /// loads the whole list at once and without highlighting.
        /// </summary>
        private bool isFirstTimeInit = true;

        public MessageWindow()
        {
            InitializeComponent();
            greenBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(cnc12GreenMessageHex);
            redBrush = (SolidColorBrush)new BrushConverter().ConvertFrom(cnc12RedMessageHex);
            messages = new string[0];
            previous_messages = new string[0];

            // In the designer no polling thread is started; because it is a background thread, it
            // does not keep the process alive at exit.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                message_window_thread = new Thread(UpdateMessageWindow)
                {
                    IsBackground = true
                };
                message_window_thread.Start();
            }
        }

        private void PipeInfo(out bool good_pipe_info, out bool new_info)
        {
            good_pipe_info = false;
            new_info = false;

            // The out parameter replaces the messages field, and only a SUCCESS result counts as
            // good; SequenceEqual then compares it element by element with the snapshot of the
            // last shown list.
            if (Pipe.message_window.GetMessages(out messages) == CNCPipe.ReturnCode.SUCCESS)
            {
                good_pipe_info = true;

                if (!messages.SequenceEqual(previous_messages))
                {
                    new_info = true;
                }
            }
        }

        private void SetCurrentMessages()
        {
            //This will add all messages the first time we initialize the listboxMessages
            if (isFirstTimeInit)
            {
                for (int i = 0; i < messages.Length; i++)
                {
                    TextBlock messageBlock = new TextBlock
                    {
                        Text = messages[i]
                    };
                    listboxMessages.Items.Add(messageBlock);
                }
            }
            else
            {
                //Put each message that arrived since the last poll into the existing listboxMessages, oldest first
                int newCount = 0;
                // Finds the smallest count of trailing new messages for which the rest of the
                // current list matches the tail of the previous one. Example: previous [A,B,C],
                // current [B,C,D]. With 0, [B,C,D] is checked against [A,B,C] and fails; with 1,
                // [B,C] matches [B,C], so only D is added. With no overlap the loop stops at
                // messages.Length and every message is treated as new.
                while (newCount < messages.Length && !messages.Take(messages.Length - newCount).SequenceEqual(previous_messages.Skip(previous_messages.Length - messages.Length + newCount)))
                    newCount++;

                for (int i = messages.Length - newCount; i < messages.Length; i++)
                {
                    // Once the list holds 11 entries, the oldest is dropped before each addition,
                    // so the count returns to 11 after the insert.
                    while (listboxMessages.Items.Count == 11)
                    {
                        listboxMessages.Items.Remove(listboxMessages.Items[0]);
                    }

                    TextBlock messageBlock = new TextBlock
                    {
                        Text = messages[i]
                    };
                    listboxMessages.Items.Insert(listboxMessages.Items.Count, messageBlock);
                    // Keeps the newest entry visible after each append.
                    listboxMessages.ScrollIntoView(messageBlock);

                    SetMessageBackgroundColor(messageBlock);
                }
            }

            // Clone keeps a separate array, so the next poll compares against the list exactly as
            // it was shown now.
            previous_messages = (string[])messages.Clone();
        }

        /// <summary>
        /// Resets the entry just before the newly added one to plain colors, so among messages
        /// added one by one only the latest keeps a highlight. It then uses green for text
        /// containing the reset-cleared phrase, red for the reset-initiated phrase, and otherwise
        /// no background.
        /// </summary>
        private void SetMessageBackgroundColor(TextBlock message)
        {
            (listboxMessages.Items[listboxMessages.Items.Count - 2] as TextBlock).Background = Brushes.Transparent;
            (listboxMessages.Items[listboxMessages.Items.Count - 2] as TextBlock).Foreground = listboxMessages.Foreground;

            if (message.Text.Contains(resetClearedText))
            {
                message.Background = greenBrush;
                message.Foreground = Brushes.White;
                return;
            }
            if (message.Text.Contains(resetInitiatedText))
            {
                message.Background = redBrush;
                message.Foreground = Brushes.White;
                return;
            }
            message.Background = Brushes.Transparent;
        }

        private void UpdateMessageWindow()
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
                        SetCurrentMessages();
                    });
                    // Set only after Invoke returns, since Invoke waits for the UI thread to
                    // finish SetCurrentMessages.
                    isFirstTimeInit = false;
                }
                Thread.Sleep(250);
            }
        }
    }
}
