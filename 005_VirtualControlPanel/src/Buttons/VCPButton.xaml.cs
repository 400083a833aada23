/*
 * Holds the settings of a button control: hover and press looks, LED display, PLC word flags,
 * switch targets and lists of group names. Most of them are plain stored values with no logic
 * here. Only ButtonBackground, LedColor and HasLed touch the visual tree. They pass through to the
 * named elements ButtonMain, Led and contentGrid, so they work only after InitializeComponent has
 * run in the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VirtualControlPanel.Buttons
{
    public partial class VcpButton : UserControl
    {
        public enum LedState
        {
            OFF = 0,
            ON = 1
        }

        public Brush color_off;
        public Brush color_on;
        public bool m_has_glow_text;
        /// <summary>
        /// Backing field for HasLed. Only HandleLed writes it, so the getter reports the last value
        /// passed there, and false until then.
        /// </summary>
        private bool _hasLed;
        private double _hover_opacity;
        private double _pressed_opacity;
        private Brush _hover_color;
        private Brush _pressed_color;
        public bool swap_on_click;

        public double HoverOpacity
        {
            get { return _hover_opacity; }
            set { _hover_opacity = value; }
        }
        public double PressedOpacity
        {
            get { return _pressed_opacity; }
            set { _pressed_opacity = value; }
        }
        public Brush HoverColor
        {
            get { return _hover_color; }
            set { _hover_color = value; }
        }
        public Brush PressedColor
        {
            get { return _pressed_color; }
            set { _pressed_color = value; }
        }
        public bool HasLedImage { get; set; }
        public bool HasImage { get; set; }
        public bool Flipped { get; set; }
        public bool HasOffLed { get; set; }
        public bool HasOnLed { get; set; }
        public bool IsAPPOpener { get; set; }
        public bool IsSkinEvent { get; set; }
        public bool IsPlcWord { get; set; }
        public bool IsPlcFloatWord { get; set; }
        public bool IsPlcDoubleWord { get; set; }
        public bool IsPlcDoubleFloatWord { get; set; }

        /// <summary>
        /// Reads and writes ButtonMain's own Background, so no separate copy is kept and a change
        /// made on the element shows here.
        /// </summary>
        public Brush ButtonBackground
        {
            get { return ButtonMain.Background; }
            set { ButtonMain.Background = value; }
        }
        /// <summary>
        /// The setter goes through HandleLed so the stored flag and the LED's visibility change
        /// together. The getter returns only the stored flag.
        /// </summary>
        public bool HasLed
        {
            get
            {
                return _hasLed;
            }
            set
            {
                HandleLed(value);
            }
        }
        /// <summary>
        /// Reads and writes the Led element's Fill directly.
        /// </summary>
        public Brush LedColor
        {
            get { return Led.Fill; }
            set { Led.Fill = value; }
        }
        public int OutputNum { get; set; }
        public int SkinEventNum { get; set; }
        public bool UsesInput { get; set; }
        public bool UsesMemory { get; set; }
        public string AppName { get; set; }
        public bool State { get; set; }
        public int PlcWordNumber { get; set; }
        public int Significant { get; set; }
        public bool IsPercentage { get; set; }
        public bool IsRunMacro { get; set; }
        public string LineToRun { get; set; }
        public string Group { get; set; }

        public bool IsSwitch { get; set; }

        public bool SwitchIsPLCOutput { get; set; }

        public bool SwitchIsPLCInput { get; set; }

        public bool SwitchIsPLCMemory { get; set; }

        public bool SwitchIsParam { get; set; }

        /// <summary>
        /// Its initializer makes this default to true, while the other switch flags start false.
        /// </summary>
        public bool ParamUseBit { get; set; } = true;

        public int ParamNum { get; set; }

        public int ParamValue { get; set; }

        public int SwitchTriggerNumber { get; set; }

        /// <summary>
        /// Also defaults to true through its initializer.
        /// </summary>
        public bool SwitchIsClick { get; set; } = true;

        public bool SwitchHasImage { get; set; }

        public int SwitchImageOnIndex { get; set; }

        public int SwitchImageOffIndex { get; set; }

        /// <summary>
        /// Being nullable, it has a third state, null, besides true and false. It starts null
        /// because no constructor assigns it.
        /// </summary>
        public bool?  SwitchState { get; set; }

        /// <summary>
        /// Each group list starts as an empty list rather than null, so callers can enumerate it or
        /// add to it right after construction.
        /// </summary>
        public List<string> SwitchOnRemoveGroups { get; set; } = new List<string>();

        public List<string> SwitchOnAddGroups { get; set; } = new List<string>();

        public List<string> SwitchOffRemoveGroups { get; set; } = new List<string>();

        public List<string> SwitchOffAddGroups { get; set; } = new List<string>();

        public List<string> IndiscriminantRemoveGroups { get; set; } = new List<string>();

        public List<string> IndiscriminantAddGroups { get; set; } = new List<string>();


        public VcpButton()
        {
            // Builds the named elements. HasLed, ButtonBackground and LedColor dereference those
            // elements, so none of them may be used before this call.
            InitializeComponent();

            // Starting looks are 0.75 opacity when pressed and 1 on hover, with a white hover
            // brush and a black pressed brush.
            PressedOpacity = 0.75;
            HoverOpacity = 1;
            HoverColor = new SolidColorBrush(Colors.White);
            PressedColor = new SolidColorBrush(Colors.Black);
            IsAPPOpener = false;
            IsSkinEvent = false;
            IsRunMacro = false;

            // Making the control its own DataContext lets bindings in the markup resolve against
            // these properties.
            DataContext = this;
            State = false;
        }
        /// <summary>
        /// Stores the flag, shows or hides the first child of contentGrid, and returns the stored
        /// flag. Hidden keeps the child's layout space, so the grid does not reflow. It acts on
        /// whatever element sits at index 0, so reordering the grid's children changes what this
        /// toggles.
        /// </summary>
        public bool HandleLed(bool showLed)
        {
            _hasLed = showLed;

            if (_hasLed)
                contentGrid.Children[0].Visibility = Visibility.Visible;
            else
                contentGrid.Children[0].Visibility = Visibility.Hidden;
            return _hasLed;
        }
    }
}
