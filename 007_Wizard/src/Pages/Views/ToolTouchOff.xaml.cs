/*
 * Drives the wizard page for tool touch-off settings: it shows the device type, input polarity,
 * offsets and fixed-position fields, fills them from a Data object and writes them back. The
 * constructor builds the page in a set order (bindings, type list, tooltips, mill-or-lathe layout,
 * input checks, icon) and ends by calling Load. Load and Save share one rule: when the PLC defines
 * a probe-tripped input but no tool-touch-off-tripped input, the type and polarity follow the
 * probe. After values are loaded, HandleToolTouchOffPlcInput and then HandleToolTouchOffType
 * decide which controls stay editable, and the type rules run again each time the type drop-down
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication.ExtendedProtection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Wizard.Utility;
using System.Windows.Media.Effects;
using System.Diagnostics;
using System.Drawing.Text;
using System.Windows.Navigation;
using TextBox = System.Windows.Controls.TextBox;
using System.Drawing.Drawing2D;
using System.Windows.Media;
using Svg2Xaml;
using System.Reflection;

namespace Wizard.Pages.Views
{
    /// <summary>
    /// Interaction logic for ToolTouchOff.xaml
    /// </summary>
    public partial class ToolTouchOff : Page, IWizardPage
    {
        /// <summary>
        /// Set by Load and read by Save, so Save writes into whichever Data object was loaded last.
        /// </summary>
        private Data data;

        /// <summary>
        /// The position in this array is what gets stored as ToolTouchOffType and what
        /// HandleToolTouchOffType tests (0 and 4), so reordering entries changes the meaning of
        /// saved values.
        /// </summary>
        private readonly string[] comboBoxToolTouchOffTypeItems =
            {
                "Mechanical",
                "Conductive",
                "TT-1",
                "TT-2",
                "TT-4"
            };

        // Parameter visibility class instances
        private readonly ParmVisibility parmVisibility = new ParmVisibility();
        /// <summary>
        /// Separate instances let mill-only and lathe-only parameter values be shown or hidden
        /// apart from the shared ones; CheckIfLathe sets the machine flag on each.
        /// </summary>
        private readonly ParmVisibility millParmVisibility = new ParmVisibility();
        private readonly ParmVisibility latheParmVisibility = new ParmVisibility();

        /// <summary>
        /// Builds the page, then loads the given settings into it.
        /// </summary>
        public ToolTouchOff(Data data)
        {
            this.InitializeComponent();
            // Runs first so the visibility objects hold the current ParametersVisible value before
            // CheckIfLathe sets their machine flags.
            SetBindings();

            // The item list must exist before Load sets SelectedIndex, so the index points at one
            // of the five entries.
            LoadComboBoxItems();
            LoadToolTips();
            // Must run before Load so the visible layout matches the machine type when values are
            // filled in.
            CheckIfLathe();

            // Filters keystrokes for this box only; the X, Y and Z fixed positions are checked
            // instead when focus leaves them.
            TextBoxLatheXStylusSize.PreviewTextInput += Wizard.Utility.Validation.Number.ValidateTextBoxInputAsDouble;
            XInput.LostFocus += Wizard.Utility.Validation.Number.IsTextBoxTextDouble;
            YInput.LostFocus += Wizard.Utility.Validation.Number.IsTextBoxTextDouble;
            ZInput.LostFocus += Wizard.Utility.Validation.Number.IsTextBoxTextDouble;

            // GetManifestResourceStream returns null if the name does not match an embedded
            // resource, so this name must track the resource's path in the assembly.
            using (var questionStream = Assembly.GetExecutingAssembly().
                GetManifestResourceStream("Wizard.Resources.Images.more_info_question_mark.svg"))
            {
                // The stream is disposed when the using block ends, after the image has been built
                // from it.
                moreInfoIcon.Source = SvgReader.Load(questionStream);
            }

            // Called last, so list items, bindings and layout are all in place before values and
            // enable states are applied.
            Load(data);
        }

        /// <summary>
        /// Picks the mill layout or the lathe layout and hides the other machine's fields.
        /// </summary>
        private void CheckIfLathe()
        {
            // Mill, router and plasma share one layout; any other machine type gets the lathe
            // layout.
            if (MainWindow.mainWindow.IsMill || MainWindow.mainWindow.IsRouter || MainWindow.mainWindow.IsPlasma)
            {
                LathGraphicGrid.Visibility = Visibility.Collapsed;

                millParmVisibility.MillVisibility = Visibility.Visible;
                latheParmVisibility.LatheVisibility = Visibility.Collapsed;

                // Each lathe-only row is collapsed by passing its label to
                // GeneralUtils.CollapseGridRow.
                GeneralUtils.CollapseGridRow(GridMain, LabelXStylusSize);
                GeneralUtils.CollapseGridRow(GridMain, LabelZStylusSize);
                GeneralUtils.CollapseGridRow(GridMain, LabelTTSafetyClearance);
            }
            else
            {
                // The fixed touch-off position and detector-return controls are hidden one by one
                // rather than by collapsing a row.
                XTextBlock.Visibility = Visibility.Collapsed;
                YTextBlock.Visibility = Visibility.Collapsed;
                ZTextBlock.Visibility = Visibility.Collapsed;
                fixedTTTextBlock.Visibility = Visibility.Collapsed;
                XInput.Visibility = Visibility.Collapsed;
                YInput.Visibility = Visibility.Collapsed;
                ZInput.Visibility = Visibility.Collapsed;
                detectorLocationReturnPointTextBlock.Visibility = Visibility.Collapsed;
                detectorLocationReturnPointCheckbox.Visibility = Visibility.Collapsed;

                millParmVisibility.MillVisibility = Visibility.Collapsed;
                latheParmVisibility.LatheVisibility = Visibility.Visible;

                // Rows used only on mill-type machines are collapsed for the lathe.
                GeneralUtils.CollapseGridRow(GridMain, LabelSubtractToolHeight);
                GeneralUtils.CollapseGridRow(GridMain, LabelToolTouchoffHeight);
                GeneralUtils.CollapseGridRow(GridMain, LabelZReference);
                GeneralUtils.CollapseGridRow(GridMain, LabelReferenceMethod);
            }
        }

        /// <summary>
        /// Copies the saved settings into the controls; Save reverses each assignment.
        /// </summary>
        public void Load(Data data)
        {
            this.data = data;

            // True when the probe's tripped input is defined and no separate touch-off input is,
            // so the touch-off device shares the probe's input.
            if (!MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.TTTripped) &&
                MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.ProbeTripped))
            {
                // With a KP3 probe the type is fixed at index 0 ("Mechanical") and the drop-down
                // is locked.
                if (data.Probing.ProbeType == ProbeType.KP3)
                {
                    ComboBoxToolTouchOffType.SelectedIndex = 0;
                    ComboBoxToolTouchOffType.IsEnabled = false;
                }
                else
                {
                    ComboBoxToolTouchOffType.SelectedIndex = this.data.ToolTouchOff.ToolTouchOffType;
                }

                // Checked means normally open; here the probe's polarity is shown, not the stored
                // touch-off polarity.
                ComboBoxInputType.IsChecked = data.Probing.ProbeInputType == InputType.NormallyOpen;
            }
            else
            {
                // Without a shared input, type and polarity come from the stored touch-off
                // settings.
                ComboBoxToolTouchOffType.SelectedIndex = this.data.ToolTouchOff.ToolTouchOffType;
                ComboBoxInputType.IsChecked = this.data.ToolTouchOff.ToolTouchOffInputType == InputType.NormallyOpen;
            }

            ComboBoxSubToolTouchDev.IsChecked = this.data.ToolTouchOff.SubtractTTDeviceHeight;
            ComboBoxTouchProbeDevZRef.IsChecked = this.data.ToolTouchOff.UseProbeDeviceForZRef;
            // Hidden rows are still filled here because Save parses every text box whatever its
            // visibility. A hidden box left with unparseable text would be saved as 0.
            TextBoxTTSafetyClearance.Text = this.data.ToolTouchOff.TTSafetyClearance.ToString();
            TextBoxLatheXStylusSize.Text = this.data.ToolTouchOff.XStylusSize.ToString();
            TextBoxLatheZStylusSize.Text = this.data.ToolTouchOff.ZStylusSize.ToString();
            TextBoxTouchOffHeight.Text = this.data.ToolTouchOff.ToolTouchOffHeight.ToString();
            ComboBoxTTInhibit.IsChecked = this.data.ToolTouchOff.TTInhibit;
            detectorLocationReturnPointCheckbox.IsChecked = this.data.ToolTouchOff.DetectorLocationReturnPoint;
            XInput.Text = this.data.ToolTouchOff.FixedTTXPOS.ToString();
            YInput.Text = this.data.ToolTouchOff.FixedTTYPOS.ToString();
            ZInput.Text = this.data.ToolTouchOff.FixedTTZPOS.ToString();
            ComboBoxReferenceMethod.IsChecked = this.data.ToolTouchOff.ToolMeasurementReferenceMethod;
            ComboBoxTTWarning.IsChecked = this.data.Probing.ProbeWarning;
            ComboBoxProbeProtection.IsChecked = this.data.Probing.ProbeProtection;

            // The type rules run after the PLC rules, so they decide the final enabled and checked
            // state of ComboBoxInputType; a box the PLC rules disabled stays disabled.
            HandleToolTouchOffPlcInput(data);
            HandleToolTouchOffType();

        }

        /// <summary>
        /// Writes the controls back into data and returns true.
        /// </summary>
        public bool Save()
        {
            // The same shared-input test as in Load, so values shown from the probe are saved back
            // the same way.
            if (!MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.TTTripped) &&
                MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.ProbeTripped))
            {
                if (data.Probing.ProbeType == ProbeType.KP3)
                {
                    // KP3 always stores type 0, whatever the drop-down shows.
                    data.ToolTouchOff.ToolTouchOffType = 0;
                }
                else
                {
                    data.ToolTouchOff.ToolTouchOffType = ComboBoxToolTouchOffType.SelectedIndex;
                }
                // The polarity is copied from the probe; the disabled checkbox is not read.
                data.ToolTouchOff.ToolTouchOffInputType = data.Probing.ProbeInputType;
            }
            else
            {
                // A null checkbox state counts as unchecked and is stored as normally closed.
                data.ToolTouchOff.ToolTouchOffInputType = (ComboBoxInputType.IsChecked.GetValueOrDefault() ? InputType.NormallyOpen : InputType.NormallyClosed);
                data.ToolTouchOff.ToolTouchOffType = ComboBoxToolTouchOffType.SelectedIndex;
            }

            data.ToolTouchOff.SubtractTTDeviceHeight = ComboBoxSubToolTouchDev.IsChecked.Value;
            data.ToolTouchOff.UseProbeDeviceForZRef = ComboBoxTouchProbeDevZRef.IsChecked.Value;

            // double.Parse uses the current culture, the same culture ToString used in Load, so
            // "1,5" round-trips on a comma-decimal system. Empty or non-numeric text is first set to
            // 0, as the LostFocus check of XInput, YInput and ZInput does, so no parse throws part
            // way through Save. Save never returns false.
            foreach (TextBox box in new[] { TextBoxTTSafetyClearance, TextBoxLatheXStylusSize, TextBoxLatheZStylusSize, TextBoxTouchOffHeight, XInput, YInput, ZInput })
            {
                Wizard.Utility.Validation.Number.IsTextBoxTextDouble(box, null);
            }
            data.ToolTouchOff.TTSafetyClearance = double.Parse(TextBoxTTSafetyClearance.Text);
            data.ToolTouchOff.XStylusSize = double.Parse(TextBoxLatheXStylusSize.Text);
            data.ToolTouchOff.ZStylusSize = double.Parse(TextBoxLatheZStylusSize.Text);
            data.ToolTouchOff.ToolTouchOffHeight = Convert.ToDouble(TextBoxTouchOffHeight.Text);
            // A null checkbox state is saved as false.
            data.ToolTouchOff.TTInhibit = Convert.ToBoolean(ComboBoxTTInhibit.IsChecked);
            data.ToolTouchOff.FixedTTXPOS = Convert.ToDouble(XInput.Text);
            data.ToolTouchOff.FixedTTYPOS = Convert.ToDouble(YInput.Text);
            data.ToolTouchOff.FixedTTZPOS = Convert.ToDouble(ZInput.Text);
            data.ToolTouchOff.DetectorLocationReturnPoint = detectorLocationReturnPointCheckbox.IsChecked.Value;
            data.ToolTouchOff.ToolMeasurementReferenceMethod = ComboBoxReferenceMethod.IsChecked.Value;
            data.Probing.ProbeWarning = ComboBoxTTWarning.IsChecked.Value;
            data.Probing.ProbeProtection = ComboBoxProbeProtection.IsChecked.Value;
            return true;
        }


        /// <summary>
        /// Reapplies the type rules after the user picks a type, so the polarity checkbox matches
        /// the new selection.
        /// </summary>
        private void ComboBoxToolTouchOffType_DropDownClosed(object sender, EventArgs e)
        {
            HandleToolTouchOffType();
        }

        /// <summary>
        /// Shows which PLC input the touch-off uses and enables controls that depend on PLC
        /// definitions.
        /// </summary>
        private void HandleToolTouchOffPlcInput(Data data)
        {
            // The touch-off input wins over the probe input: with both defined, the text shows the
            // touch-off input's number.
            if (data.Plc.Definitions.IsSelected(DefinitionTypes.TTTripped))
            {
                TextBoxTouchOffInput.Text = "Input " + data.Plc.Definitions.FindIONumber(DefinitionTypes.TTTripped);
            }
            else if (data.Plc.Definitions.IsSelected(DefinitionTypes.ProbeTripped))
            {
                TextBoxTouchOffInput.Text = "Input " + data.Plc.Definitions.FindIONumber(DefinitionTypes.ProbeTripped);
            }
            else
            {
                TextBoxTouchOffInput.Text = string.Empty;
            }

            // The inhibit option can be changed only when a tool-touch-off-detected input is
            // defined.
            if (!data.Plc.Definitions.IsSelected(DefinitionTypes.TTDetected))
            {
                ComboBoxTTInhibit.IsEnabled = false;
            }
            else
            {
                ComboBoxTTInhibit.IsEnabled = true;
            }

            // Reads MainWindow.data rather than the passed data; polarity is locked while the
            // input is shared with the probe.
            if (!MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.TTTripped) &&
                MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.ProbeTripped))
            {
                     ComboBoxInputType.IsEnabled = false;
            }
            else
            {
                ComboBoxInputType.IsEnabled = true;
            }

        }

        /// <summary>
        /// Index 0 ("Mechanical") leaves the polarity to the user, unless the input is shared with
        /// the probe, whose polarity Save copies. Every other type forces normally open. The check
        /// for index 4 ("TT-4") must come second because it overrides that to normally closed.
        /// </summary>
        private void HandleToolTouchOffType()
        {
            if (ComboBoxToolTouchOffType.SelectedIndex != 0)
            {
                ComboBoxInputType.IsEnabled = false;
                ComboBoxInputType.IsChecked = true;
            }
            else
            {
                // This expression is the negation of the shared-input test, so for "Mechanical"
                // the checkbox is editable exactly when HandleToolTouchOffPlcInput would enable
                // it.
                ComboBoxInputType.IsEnabled = MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.TTTripped) ||
                    !MainWindow.data.Plc.Definitions.IsSelected(DefinitionTypes.ProbeTripped);
            }

            if (ComboBoxToolTouchOffType.SelectedIndex == 4)
            {
                ComboBoxInputType.IsEnabled = false;
                ComboBoxInputType.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens the link's address outside the app and marks the event handled, so the hosting
        /// page does not also navigate to it.
        /// </summary>
        private void LabelProbeSetupHyper_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Item indexes map straight to ToolTouchOffType values.
        /// </summary>
        private void LoadComboBoxItems()
        {
            ComboBoxToolTouchOffType.ItemsSource = this.comboBoxToolTouchOffTypeItems;
        }

        /// <summary>
        /// Tooltip text comes from the resource string class, not from the XAML.
        /// </summary>
        private void LoadToolTips()
        {
            TextBoxTouchOffInput.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_TouchOffInputTextBoxToolTip;
            ComboBoxInputType.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_ComboBoxInputTypeToolTip;
            ComboBoxSubToolTouchDev.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_ComboBoxSubToolTouchDevToolTip;
            TextBoxTouchOffHeight.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_TextBoxTouchOffHeightToolTip;
            ComboBoxTouchProbeDevZRef.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_ComboBoxToolTouchDevZRefToolTip;
            TextBoxLatheXStylusSize.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_LatheXStylusSizeTextBoxToolTip;
            TextBoxLatheZStylusSize.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_LatheZStylusSizeTextBoxToolTip;
            TextBoxTTSafetyClearance.ToolTip = Wizard.Resources.Strings.ToolTips.ToolTouchOff_LatheTTSafetyClearanceTextBoxToolTip;
        }

        /// <summary>
        /// Copies the current ParametersVisible setting into all three visibility objects that the
        /// parameter-value elements are bound to.
        /// </summary>
        public void Refresh()
        {
            parmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            millParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            latheParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
        }

        /// <summary>
        /// Binds each parameter-value element's Visibility to one of three sources: shared values
        /// to parmVisibility, mill-only values to millParmVisibility, lathe-only values to
        /// latheParmVisibility.
        /// </summary>
        private void SetBindings()
        {
            parmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            millParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            latheParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;

            // Each path names a property read from the ParmVisibility object set as that binding's
            // Source.
            Binding parmViewStatus = new Binding("ParameterVisibility");
            Binding millviewStatus = new Binding("MillParmVisibility");
            Binding latheViewStatus = new Binding("LatheParmVisibility");

            parmViewStatus.Source = this.parmVisibility;
            millviewStatus.Source = this.millParmVisibility;
            latheViewStatus.Source = this.latheParmVisibility;

            toolTouchOffTypeParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            inputTypeParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            subtractToolHeightParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            toolTouchOffHeightParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            setZRefParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            ttInhibitParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            ttWarningParmValue.SetBinding(VisibilityProperty, parmViewStatus);
            probeProtectionParmValue.SetBinding(VisibilityProperty, parmViewStatus);

            // These three elements belong to the fixed-position and reference-method fields that
            // only the mill layout shows.
            detectorLocationReturnPointParmValue.SetBinding(VisibilityProperty, millviewStatus);
            fixedTTParmValue.SetBinding(VisibilityProperty, millviewStatus);
            referenceMethodParmValue.SetBinding(VisibilityProperty, millviewStatus);

            // These three elements belong to the stylus-size and safety-clearance fields that only
            // the lathe layout shows.
            xStylusParmValue.SetBinding(VisibilityProperty, latheViewStatus);
            zStylusParmValue.SetBinding(VisibilityProperty, latheViewStatus);
            ttSafetyClearanceParmValue.SetBinding(VisibilityProperty, latheViewStatus);
        }
    }
}
