/*
 * Builds a small always-available panel from a skin file and keeps it in step with the control
 * through one CNCPipe. The constructor reads the command line, applies the options, waits for a
 * working pipe, builds the elements from the skin, hands the watch list to the pipe and starts a
 * 100 ms timer on the UI dispatcher. LoadSkin fills elements, texts and watchList together, and
 * Timer_Tick walks them each tick to set LED colours, border fills, PLC word text and group
 * visibility. Mouse handlers route presses through Press, Hold and Switch, which force PLC bits,
 * write machine parameters and change hiddenGroups.
 */
using MivoLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using VirtualControlPanel.Border;
using VirtualControlPanel.Buttons;
using Plc = MivoLor.CNCPipe.Plc;

namespace VirtualControlPanel
{
    // Interaction logic for MainWindow.xaml
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static so that code outside this instance can set and read them. Timer_Tick polls
        /// needToLoad to reapply the options, and optionsOpened keeps OptionsMenuItem_Click from
        /// opening a second options window.
        /// </summary>
        public static int machine_type;
        public static bool debug_mode;
        public static bool optionsOpened;
        public static bool needToLoad;
        public static bool autoSizeOn;

        private Options options;
        private CNCPipe pipe;
        /// <summary>
        /// Kept in skin order, and texts maps each element to the one TextBlock that LoadSkin gave
        /// it.
        /// </summary>
        private List<FrameworkElement> elements = new List<FrameworkElement>();
        private Dictionary<FrameworkElement, TextBlock> texts = new Dictionary<FrameworkElement, TextBlock>();
        /// <summary>
        /// Shared with the pipe by ref. LoadSkin adds one entry per watched element, and
        /// GetWatchList refreshes each entry's state on every tick.
        /// </summary>
        private List<Plc.IOMBit> watchList = new List<Plc.IOMBit>();
        /// <summary>
        /// The list may hold the same name more than once. Groups removes every copy when the group
        /// is added back.
        /// </summary>
        private List<string> hiddenGroups = new List<string>();

        // Arguments: machine type (0 mill, 1 lathe, 2 router, 3 plasma), then 1 or true for debug mode
        public MainWindow()
        {
            InitializeComponent();
            if (App.app.argc > 1)
                int.TryParse(App.app.argv[1], out machine_type);
            // The && keeps argv[2] from being read when there is no third argument. Only "1" or
            // "true" in any letter case turns debug mode on.
            debug_mode = App.app.argc > 2 && (App.app.argv[2] == "1" || App.app.argv[2].ToLower() == "true");
            LoadOptions();

            // Retries with no delay and no limit, so the window waits here until the control's
            // pipe can be constructed.
            do
            {
                pipe = new CNCPipe(true);
            } while (!pipe.IsConstructed());

            // Must come before SetWatchList, because LoadSkin is what fills watchList.
            LoadSkin();
            pipe.plc.SetWatchList(ref watchList);
            // Runs on this window's Dispatcher, so Timer_Tick can touch the elements directly.
            new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Normal, Timer_Tick, Dispatcher).Start();
        }

        private void LoadOptions()
        {
            // Cleared first, so one request from the options window causes one reload.
            needToLoad = false;
            options = new Options(machine_type, debug_mode);
            autoSizeOn = options.AutoSize;
            Topmost = options.KeepOnTop;
            // Without AdjustTransparency the window is fully opaque.
            Opacity = options.AdjustTransparency ? options.Transparency / 100 : 1;
            SizeToContent = autoSizeOn ? SizeToContent.WidthAndHeight : SizeToContent.Manual;
            // The saved size and position apply only to a manually sized window; an auto-sized one
            // takes its size from its content.
            if (!autoSizeOn)
            {
                Height = options.Height;
                Width = options.Width;
                Left = options.Left;
                Top = options.Top;
            }
        }

        // The skin's root holds a background colour and one button, border or viewbox element per control. Each
        // attribute sets the same-named property or field (Led.Data reaches into a named part); Text is the shown text.
        private void LoadSkin()
        {
            XmlDocument skin = new XmlDocument();
            skin.Load(@"resources\vcp\skins\" + options.SkinFile + ".vcp");
            // OfType skips comments and text nodes, so only element children become controls.
            foreach (XmlElement node in skin.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (node.Name == "background")
                {
                    // The background element's text is any string BrushConverter accepts, such as
                    // a named colour or a hex colour. It becomes no control.
                    Background = (Brush)new BrushConverter().ConvertFromInvariantString(node.InnerText);
                    continue;
                }
                // Every element gets one TextBlock. Any element name other than button or border
                // becomes a VCPViewBox.
                TextBlock text = new TextBlock();
                FrameworkElement element;
                if (node.Name == "button")
                {
                    VcpButton button = new VcpButton();
                    button.contentGrid.Children.Add(text);
                    button.ButtonMain.Click += (s, e) => Press(button);
                    element = button;
                }
                else if (node.Name == "border")
                {
                    VCPBorder border = new VCPBorder();
                    border.contentGrid.Children.Add(text);
                    element = border;
                }
                else
                {
                    element = new VCPViewBox { Child = text };
                }
                // Set before the attributes are read, so a skin attribute can still override the
                // alignment.
                element.HorizontalAlignment = HorizontalAlignment.Left;
                element.VerticalAlignment = VerticalAlignment.Top;
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    // Text goes to the TextBlock. Every other attribute is set on the element by
                    // reflection.
                    if (attribute.Name == "Text")
                        text.Text = attribute.Value;
                    else
                        Set(element, attribute.Name, attribute.Value);
                }

                if (element is VcpButton vcpButton)
                {
                    // Hooked up after the attributes, so the background MouseEvents keeps as the
                    // button's own look is the skin's one. When a button uses both, Input wins
                    // over Memory.
                    MouseEvents(vcpButton);
                    if (vcpButton.UsesInput || vcpButton.UsesMemory)
                        watchList.Add(new Plc.IOMBit { type = vcpButton.UsesInput ? Plc.BitType.Input : Plc.BitType.Memory, number = vcpButton.OutputNum, vcpButton = vcpButton });
                }
                if (element is VCPBorder vcpBorder)
                {
                    vcpBorder.BorderMain.Background = vcpBorder.fill_color;
                    // Only a border with an on or off colour is watched. iOM indexes the array (0
                    // Output, 1 Input, 2 Memory) to pick the bit type.
                    vcpBorder.color_on_off_set = vcpBorder.color_on != null || vcpBorder.color_off != null;
                    if (vcpBorder.color_on_off_set)
                        watchList.Add(new Plc.IOMBit { type = new[] { Plc.BitType.Output, Plc.BitType.Input, Plc.BitType.Memory }[(int)vcpBorder.iOM], number = vcpBorder.IONum, vcpButton = vcpBorder });
                }
                panel.Children.Add(element);
                elements.Add(element);
                texts[element] = text;
            }
        }

        /// <summary>
        /// With a dotted name, the part before the first dot names a field, public or not, and the
        /// rest is set on that field's value, so "Led.Data" sets Data on the object in field Led.
        /// Otherwise a public property is preferred over a public field. A List&lt;string&gt; is
        /// split on commas without trimming, so "a, b" gives "a" and " b". Other types go through
        /// their TypeDescriptor converter in the invariant culture.
        /// </summary>
        private static void Set(object target, string name, string text)
        {
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                object part = target.GetType().GetField(name.Substring(0, dot), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
                Set(part, name.Substring(dot + 1), text);
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name);
            FieldInfo field = target.GetType().GetField(name);
            Type type = property != null ? property.PropertyType : field.FieldType;
            object value = type == typeof(List<string>) ? text.Split(',').ToList() : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            if (property != null)
                property.SetValue(target, value);
            else
                field.SetValue(target, value);
        }

        private void SkinEvent(VcpButton button, int state)
        {
            // State 1 is sent on press and 0 on release, and only for buttons marked IsSkinEvent.
            if (button.IsSkinEvent)
                pipe.plc.SetSkinEventState(button.SkinEventNum, state);
        }

        // Press and release send the skin event and hold a held switch. Hover and press show the button's hover and
        // pressed look; the skin's own look comes back on leave and release.
        private void MouseEvents(VcpButton button)
        {
            // Captured once, after the skin's attributes are applied, so leaving or releasing the
            // button restores the skin's colour.
            Brush own = button.ButtonBackground;
            Action<Brush, double> look = (background, opacity) => { button.ButtonBackground = background; button.Opacity = opacity; };
            button.ButtonMain.MouseEnter += (s, e) => look(button.HoverColor, button.HoverOpacity);
            button.ButtonMain.MouseLeave += (s, e) => look(own, 1);
            // The Preview events are used because a WPF Button marks the ordinary mouse-down as
            // handled. Release runs before Click, so a held switch is already off when Press runs.
            button.ButtonMain.PreviewMouseLeftButtonDown += (s, e) => { SkinEvent(button, 1); Hold(button, true); look(button.PressedColor, button.PressedOpacity); };
            button.ButtonMain.PreviewMouseLeftButtonUp += (s, e) => { SkinEvent(button, 0); Hold(button, false); look(own, 1); };
        }

        private void Press(VcpButton button)
        {
            // The actions are independent, so one button may run a macro, open a program and
            // toggle a switch on the same click.
            if (button.IsRunMacro)
                pipe.job.RunCommand(button.LineToRun, Environment.CurrentDirectory);
            if (button.IsAPPOpener)
                Process.Start(button.AppName);
            // Anything other than true counts as off, so the first click turns the switch on.
            if (button.IsSwitch && button.SwitchIsClick)
                Switch(button, button.SwitchState != true);
            // The groups are applied on every click, whatever the switch state.
            Groups(button.IndiscriminantAddGroups, button.IndiscriminantRemoveGroups);
        }

        // A switch that isn't a click switch is on while it is held
        private void Hold(VcpButton button, bool held)
        {
            if (button.IsSwitch && !button.SwitchIsClick)
                Switch(button, held);
        }

        private void Switch(VcpButton button, bool on)
        {
            button.SwitchState = on;
            // Turning off releases the force (NotForced) instead of forcing the bit off.
            Plc.ForceState force = on ? Plc.ForceState.ForcedOn : Plc.ForceState.NotForced;
            // The parameter is skipped if it can't be read. With ParamUseBit, ParamValue is a bit
            // index: ParamValue 3 gives bit 8, so a value of 5 becomes 13 when on and 5 & ~8 = 5
            // when off. Without it, ParamValue itself is written when on and 0 when off.
            if (button.SwitchIsParam && pipe.parameter.GetMachineParameterValue(button.ParamNum, out double value) == CNCPipe.ReturnCode.SUCCESS)
            {
                int bit = 1 << button.ParamValue;
                if (button.ParamUseBit)
                    pipe.parameter.SetMachineParameter(button.ParamNum, on ? (int)value | bit : (int)value & ~bit);
                else
                    pipe.parameter.SetMachineParameter(button.ParamNum, on ? button.ParamValue : 0);
            }
            if (button.SwitchIsPLCOutput)
                pipe.plc.SetIoForceState(button.SwitchTriggerNumber, Plc.BitType.Output, force);
            if (button.SwitchIsPLCMemory)
                pipe.plc.SetIoForceState(button.SwitchTriggerNumber, Plc.BitType.Memory, force);
            if (button.SwitchIsPLCInput)
                pipe.plc.SetInputForceState(button.SwitchTriggerNumber, force);
            // The add and remove lists are chosen by the new state.
            Groups(on ? button.SwitchOnAddGroups : button.SwitchOffAddGroups, on ? button.SwitchOnRemoveGroups : button.SwitchOffRemoveGroups);
        }

        // An added group is shown, a removed one hidden
        private void Groups(List<string> add, List<string> remove)
        {
            hiddenGroups.RemoveAll(add.Contains);
            hiddenGroups.AddRange(remove);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (needToLoad)
                LoadOptions();
            // Read once per tick as a bitmask. Bit OutputNum - 1 belongs to a button, so OutputNum
            // 3 is lit when leds & 4 is set.
            ulong leds = pipe.plc.GetVcpLedStates();
            pipe.plc.GetWatchList(ref watchList);
            foreach (FrameworkElement element in elements)
            {
                string group = null;
                string word = null;
                if (element is VcpButton button)
                {
                    group = button.Group;
                    if (button.HasLed)
                    {
                        // Input and memory buttons take their state from the watch list, and the
                        // others take it from the LED mask.
                        bool lit = (button.UsesInput || button.UsesMemory) ? Watched(button) : ((leds >> (button.OutputNum - 1)) & 1) == 1;
                        // Flipped inverts the LED: an unlit, flipped button shows color_on.
                        button.LedColor = lit != button.Flipped ? button.color_on : button.color_off;
                    }
                    word = Word(button.IsPlcWord, button.IsPlcDoubleWord, button.IsPlcFloatWord, button.IsPlcDoubleFloatWord, button.PlcWordNumber, button.Significant, button.IsPercentage);
                }
                else if (element is VCPBorder border)
                {
                    group = border.Group;
                    if (border.color_on_off_set)
                        border.BorderMain.Background = Watched(border) != border.Flipped ? border.color_on : border.color_off;
                    word = Word(border.IsPlcWord, border.IsPlcDoubleWord, border.IsPlcFloatWord, border.IsPlcDoubleFloatWord, border.PlcWordNumber, border.Significant, border.IsPercentage);
                }
                else
                {
                    group = ((VCPViewBox)element).Group;
                }
                // Word returns null for an element that shows no PLC word, so the skin's text
                // stays.
                if (word != null)
                    texts[element].Text = word;
                // Recomputed every tick. Collapsed also frees the element's space in the panel.
                element.Visibility = hiddenGroups.Contains(group) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private bool Watched(object element)
        {
            // Matches by reference the entry that LoadSkin added. LoadSkin adds an entry under the
            // same conditions Timer_Tick checks before calling this.
            return watchList.First(bit => bit.vcpButton == element).state == Plc.IOState.IO_LOGICAL_1;
        }

        /// <summary>
        /// The first true flag wins, in the order word, double word, float, double float.
        /// </summary>
        private string Word(bool isWord, bool isDoubleWord, bool isFloatWord, bool isDoubleFloatWord, int number, int significant, bool isPercentage)
        {
            double value;
            if (isWord)
            {
                pipe.plc.GetWordValue(number, out int word);
                value = word;
            }
            else if (isDoubleWord)
            {
                pipe.plc.GetDoubleWordValue(number, out long word);
                value = word;
            }
            else if (isFloatWord)
            {
                pipe.plc.GetFloatWordValue(number, out float word);
                value = word;
            }
            else if (isDoubleFloatWord)
                pipe.plc.GetDoubleFloatWordValue(number, out value);
            else
                return null;
            // "F" plus significant fixes the number of decimals. For example, 50 with significant
            // 1 and isPercentage gives "50.0%". The text uses the current culture.
            return value.ToString("F" + significant) + (isPercentage ? "%" : "");
        }

        private void OptionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Without this check, each click would open another options window.
            if (optionsOpened)
                return;
            optionsOpened = true;
            // Owned by this window, so it stays above the panel. It is non-modal, so the panel
            // keeps updating.
            new OptionsWindow(false) { Owner = this }.Show();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the panel by pressing any part of it that a control does not
            // handle.
            DragMove();
        }

        // Keep the size and place for the next start unless the panel sizes itself
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!autoSizeOn)
            {
                // The values are stored as current-culture strings and saved before the window
                // closes.
                options.OptionCollection[Options.Option.Height].Value = ActualHeight.ToString();
                options.OptionCollection[Options.Option.Width].Value = ActualWidth.ToString();
                options.OptionCollection[Options.Option.Left].Value = Left.ToString();
                options.OptionCollection[Options.Option.Top].Value = Top.ToString();
                options.Save();
            }
            base.OnClosing(e);
        }
    }
}
