/*
 * Holds settings for a bordered control: an I/O number and kind, flags for a PLC word format, on
 * and off brushes and a group name. Its only behavior is in the constructor, which makes the
 * control its own DataContext so the markup binds to these properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VirtualControlPanel.Border
{
    public partial class VCPBorder : UserControl
    {
        /// <summary>
        /// Output, Input and Memory take the values 0, 1 and 2.
        /// </summary>
        public enum IOM
        {
            Output = 0,
            Input,
            Memory,
        }
        public enum LedState
        {
            OFF = 0,
            ON = 1
        }

        public Brush color_off;
        public Brush color_on;
        public Brush fill_color;
        /// <summary>
        /// The constructor sets this to false, and nothing in this class sets it to true.
        /// </summary>
        public bool color_on_off_set;

        public int IONum { get; set; }
        public IOM iOM { get; set; }

        public bool Flipped { get; set; }
        public bool IsPlcWord { get; set; }
        public bool IsPlcDoubleWord { get; set; }
        public bool IsPlcFloatWord { get; set; }
        public bool IsPlcDoubleFloatWord { get; set; }
        public int Significant { get; set; }
        public int PlcWordNumber { get; set; }
        public bool IsPercentage { get; set; }
        public string Group { get; set; }

        public VCPBorder()
        {
            InitializeComponent();
            DataContext = this;
            color_on_off_set = false;
            Flipped = false;
        }
    }
}
