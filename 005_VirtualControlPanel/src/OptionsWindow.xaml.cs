/*
 * Displays and edits the program's options, stored in an Options object built from MainWindow's
 * machine type and debug mode. Load fills the controls from that object, and the click handlers
 * keep the transparency slider and the two sizing checkboxes consistent. Closing the window copies
 * the controls back with Save, stores them with data.Save, and then sets two MainWindow flags.
 */
using MivoLor;
using System;
using System.Windows;
using System.Windows.Controls;

namespace VirtualControlPanel
{
    // Interaction logic for OptionsWindow.xaml
    public partial class OptionsWindow : Window
    {
        public OptionsWindow(bool starting)
        {
            InitializeComponent();
            // When starting is true, no Options object is built and Load is skipped, so the
            // controls keep their XAML state and the static data keeps whatever an earlier
            // instance set.
            if (starting == false)
            {
                data = new Options(MainWindow.machine_type,MainWindow.debug_mode);
                Load();
            }
        }
        /// <summary>
        /// Static, so every OptionsWindow shares it and it outlives each window.
        /// </summary>
        private static Options data;
        //Save on clicking X
        protected override void OnClosed(EventArgs e)
        {
            // The controls must be copied into data before data.Save runs, or the stored values
            // would be the ones Load read.
            Save();//Save in class itself
            data.Save();//Save in class to be saved
            MainWindow.optionsOpened = false;
            MainWindow.needToLoad = true;
            base.OnClosed(e);
        }
        public void Save()
        {
            
            // Each option is kept as text, so the nullable checkbox state becomes "True" or
            // "False".
            data.OptionCollection[Options.Option.KeepOnTop].Value = KeepJPOnTopCheckbox.IsChecked.ToString();
            data.OptionCollection[Options.Option.DisableSnap].Value = DisableWindowsSnapCheckbox.IsChecked.ToString();
            data.OptionCollection[Options.Option.AdjustTransparency].Value = TransparencyCheckbox.IsChecked.ToString();
            data.OptionCollection[Options.Option.Transparency].Value = TransparencySlider.Value.ToString();
            data.OptionCollection[Options.Option.AutoSize].Value = AutoSizeAndPositionCheckbox.IsChecked.ToString();
            MainWindow.autoSizeOn = AutoSizeAndPositionCheckbox.IsChecked.Value;

        }
        public void Load()
        {
            //Load with settings
            KeepJPOnTopCheckbox.IsChecked = data.KeepOnTop;
            DisableWindowsSnapCheckbox.IsChecked = data.DisableSnap;
            TransparencyCheckbox.IsChecked = data.AdjustTransparency;
            TransparencySlider.Value = data.Transparency;
            // Convert.ToInt32 turns the stored size and position into whole numbers for display.
            currentHeightValueTextblock.Text = Convert.ToInt32(data.Height).ToString();
            currentWidthValueTextblock.Text = Convert.ToInt32(data.Width).ToString();
            currentDistanceFromTopValueTextblock.Text = Convert.ToInt32(data.Top).ToString();
            currentDistanceFromLeftValueTextblock.Text = Convert.ToInt32(data.Left).ToString();
            // Only one sizing checkbox is set here; the other keeps its XAML state.
            if(data.AutoSize == true)
            {
                AutoSizeAndPositionCheckbox.IsChecked = true;
            }
            else
            {
                AdjustSizeAndStartUpCheckbox.IsChecked = true;
            }
            if (Convert.ToBoolean(TransparencyCheckbox.IsChecked))
            {
                TransparencySlider.IsEnabled = true;
            }
            else
            {
                TransparencySlider.IsEnabled = false;
                // With transparency off, the slider is forced to 100 whatever value was stored, so
                // a later Save writes 100.
                TransparencySlider.Value = 100;
            }
        }
        private void TransparencyCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(TransparencyCheckbox.IsChecked))
            {
                TransparencySlider.IsEnabled = true;
            }
            else
            {
                TransparencySlider.IsEnabled = false;
                TransparencySlider.Value = 100;
            }
        }

        private void AdjustSizeAndStartUpCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(AdjustSizeAndStartUpCheckbox.IsChecked))
            {
                AutoSizeAndPositionCheckbox.IsChecked = false;
            }
            //Ensure one of them is selected at all times
            if(!Convert.ToBoolean(AdjustSizeAndStartUpCheckbox.IsChecked) && !Convert.ToBoolean(AutoSizeAndPositionCheckbox.IsChecked))
            {
                // For example, checking this box clears AutoSize; unchecking it again leaves both
                // clear, so AutoSize is checked once more.
                AutoSizeAndPositionCheckbox.IsChecked = true;
            }
        }

        private void AutoSizeAndPositionCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(AutoSizeAndPositionCheckbox.IsChecked))
            {
                AdjustSizeAndStartUpCheckbox.IsChecked = false;
            }
            //Ensure one of them is selected at all times
            if (!Convert.ToBoolean(AdjustSizeAndStartUpCheckbox.IsChecked) && !Convert.ToBoolean(AutoSizeAndPositionCheckbox.IsChecked))
            {
                // Unchecking AutoSize while the other box is clear checks it again at once, so it
                // can only be cleared by checking the other box.
                AutoSizeAndPositionCheckbox.IsChecked = true;
            }
        }
    }
}
