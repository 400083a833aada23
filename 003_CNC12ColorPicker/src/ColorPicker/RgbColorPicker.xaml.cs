using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorPicker
{
    /// <summary>
    /// Red, green and blue sliders (0-255) with a preview of the colour they make.
    /// </summary>
    public partial class RgbColorPicker : UserControl
    {
        private Color selectedColor = Colors.Black;
        private bool settingSliders;

        public RgbColorPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always opaque, so its ToString is #FFRRGGBB.
        /// </summary>
        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = Color.FromRgb(value.R, value.G, value.B);

                // The sliders follow the new colour without writing back into it.
                settingSliders = true;
                redSlider.Value = selectedColor.R;
                greenSlider.Value = selectedColor.G;
                blueSlider.Value = selectedColor.B;
                settingSliders = false;

                preview.Background = new SolidColorBrush(selectedColor);
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (settingSliders)
                return;

            SelectedColor = Color.FromRgb((byte)redSlider.Value, (byte)greenSlider.Value, (byte)blueSlider.Value);
        }
    }
}
