using System.Windows;
using System.Windows.Media;

namespace ColorPicker
{
    /// <summary>
    /// Modal dialog around an RgbColorPicker. OK closes it with DialogResult true, Cancel with
    /// false; the chosen colour is colorPicker.SelectedColor.
    /// </summary>
    public partial class ColorDialog : Window
    {
        public ColorDialog(string startingHexcode)
        {
            InitializeComponent();
            SetStartingHexcode(startingHexcode);
        }

        /// <summary>
        /// The hex comes without '#', as the profiles store it.
        /// </summary>
        public void SetStartingHexcode(string hexcode)
        {
            colorPicker.SelectedColor = (Color)ColorConverter.ConvertFromString("#" + hexcode);
        }

        public void SetStartingPosition(double left, double top)
        {
            this.Left = left;
            this.Top = top;
        }

        public void SetDimensions(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
