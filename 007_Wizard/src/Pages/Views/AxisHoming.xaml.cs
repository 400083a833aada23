/*
 * Runs the wizard page where the user picks a homing method, each axis's homing direction and
 * sequence, software or hardware pairing of axes 4 and 5, and auto-squaring. The constructor wires
 * the page up and calls Load, which copies the shared Data and MainWindow.wizardSettings into the
 * controls; Save copies them back and packs the pairing choices into bit fields. Click and
 * drop-down handlers keep the controls consistent: a slaved axis copies its master's direction and
 * sequence, software and hardware pairing exclude each other, and the homing type decides which
 * rows are shown or editable. UpdatePairingSlaveAndMasterInputLocations looks up the selected PLC
 * inputs that act as the master and slave home switches and shows them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Navigation;
using Wizard.Utility;
using Wizard.Resources.Strings;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace Wizard.Pages.Views
{
    /// <summary>
    /// Interaction logic for AxisHoming.xaml
    /// </summary>
    public partial class AxisHoming : Page, IWizardPage
    {
        /// <summary>
        /// Relative path handed to Process.Start in LaunchEditParkMacro, so it resolves against the
        /// process's working directory rather than a fixed root.
        /// </summary>
        private const string parkMacroLocation = @".\system\park.mac";

        /// <summary>
        /// The item order is meaningful: Save casts SelectedIndex straight to Direction,
        /// SetupHomingDirections indexes this array with (int)Direction, and
        /// UpdatePairingSlaveAndMasterInputLocations compares the index with a boundary's
        /// (int)Direction. Reordering these strings changes what is saved.
        /// </summary>
        private readonly string[] homingDirectionComboBoxItems = { "-(M91)", "+(M92)", "In Place" };
        /// <summary>
        /// Assigned by Load. Save, the drop-down handlers and the mirroring helpers all read it, so
        /// Load has to run before any of them.
        /// </summary>
        private Data data;
        /// <summary>
        /// Set only in Load, from the loaded SlaveAxisPairingValue. AssignDefaultHomingOrder reads
        /// it to decide whether axis 4 gets a default sequence of 4. Later changes to axis4SlaveBox
        /// do not update it.
        /// </summary>
        private bool isFourthAxisEnabled;
        /// <summary>
        /// True only while Load sets limitAllSwitch from saved data. LimitAllSwitch_Checked checks
        /// it so the warning box appears for a user click but not when a saved value is restored.
        /// </summary>
        private bool isProgrammaticChange = false;

        /// <summary>
        /// parmVisibility drives every parameter label. acornParmVisibility hides the axis 5 and
        /// auto-square labels on IsAcorn, and hickoryParmVisibility hides the hardware pairing
        /// label on IsHickory.
        /// </summary>
        private readonly ParmVisibility parmVisibility = new ParmVisibility();

        private readonly ParmVisibility acornParmVisibility = new ParmVisibility();

        private readonly ParmVisibility hickoryParmVisibility = new ParmVisibility();


        /// <summary>
        /// UpdateAxesHoming writes one of these three notes into infoTextBlock: the software note
        /// for software pairing, the hardware note for hardware pairing, and the greyed-out note
        /// when pairing is unused or the homing type rules it out.
        /// </summary>
        private readonly string softwareNote = "Note: When Auto Squaring is selected, the Auto Square Homing Sequence defaults to:\n1: Z axis, 2: non paired Axis, 3: Paired Axes.";
        private readonly string hardwareNote = "Note: When Auto Squaring is selected, the Auto Square Homing Sequence follows the sequence selected in the Homing and Travel Menu.";
        private readonly string greyedOutNote = "Note: Select \"Automatic Homing\" in the Homing and Travel menu to enable Auto Homing";

        /// <summary>
        /// A selected index equals the master axis number (0 for none). Save packs that number into
        /// SlaveAxisPairingValue, and the mirroring and reconciliation code relies on the same
        /// equality.
        /// </summary>
        private readonly string[] axis4SlaveComboBoxItems = { "No Software Pairing", "Axis 4 paired to Axis 1", "Axis 4 paired to Axis 2", "Axis 4 paired to Axis 3" };
        /// <summary>
        /// Used instead of the full list on plasma machines, so axis 4 can only be paired to axis 1
        /// or 2 there.
        /// </summary>
        private readonly string[] axis4SlaveComboBoxPlasmaItems = { "No Software Pairing", "Axis 4 paired to Axis 1", "Axis 4 paired to Axis 2" };
        /// <summary>
        /// Index 4 pairs axis 5 to axis 4. Axis5SlaveBox_DropDownClosed then clears and disables
        /// axis 4's own pairing, so axis 4 cannot itself be a slave while it acts as a master.
        /// </summary>
        private readonly string[] axis5SlaveComboBoxItems = { "No Software Pairing", "Axis 5 paired to Axis 1", "Axis 5 paired to Axis 2", "Axis 5 paired to Axis 3", "Axis 5 paired to Axis 4" };
        /// <summary>
        /// The index is compared with Axis.AxisNumber in Save. In Load it is rebuilt from the
        /// position of the first hardware-paired axis in data.Axes.
        /// </summary>
        private readonly string[] hardwarePairedComboBoxItems = { "No Hardware Pairing", "Axis 1", "Axis 2", "Axis 3", "Axis 4" };

        /// <summary>
        /// Setup order matters. Item sources and machine-type visibility must be in place before
        /// Load assigns SelectedIndex and Visibility values, and the checks after Load override
        /// some of the values Load restored.
        /// </summary>
        public AxisHoming(Data data)
        {
            InitializeComponent();

            // Bindings come first, so the visibility sources already feed the labels when
            // SetupForMachineType and the IsHickory block below set MillVisibility.
            SetBindings();

            // Load sets SelectedIndex and SelectedValue on these boxes, so their ItemsSource must
            // exist first or the selections would have nothing to match.
            SetupComboBoxes();
            SetEventHandlers();

            // SetupForMachineType sets acornParmVisibility.MillVisibility and collapses controls
            // before Load, so Load's later Visibility changes for axes 4 and 5 land on top of the
            // machine-type layout.
            SetupForMachineType();

            Load(data);
            // Refreshes data's home/limit table once the page's data reference is in place.
            this.data.UpdateHomeLimitTable();

            // Counts the selected PLC definitions whose function is a HomeLimit. Any nonzero count
            // locks the ignore-limit option off below.
            var selectedHomeLimits = MainWindow.plc.Definitions.Selected.Where(definition => definition.Function is Wizard.Plc.Function.HomeLimit).Count();

            // With shared home/limit inputs, ignoring limit switches during homing is not offered.
            // This overrides the IgnoreLimitSwitchesDuringHoming value Load just put in the
            // checkbox, and Save will then write false.
            if (selectedHomeLimits > 0)
            {
                ComboBoxIgnoreLimitSwitch.IsChecked = false;
                ComboBoxIgnoreLimitSwitch.IsEnabled = false;
                limitSwitchGrid.IsEnabled = false;
                limitSwitchFootnote.Text = PageText.IgnoreLimitSwitchDisabled;
            }
            else
            {
                limitSwitchFootnote.Text = PageText.IgnoreLimitSwitchNormal;
            }

            // Lathes get no paired-axes homing section at all.
            if (MainWindow.mainWindow.IsLathe)
            {
                pairedAxesHomingGrid.Visibility = Visibility.Collapsed;
            }

            // On Hickory the hardware pairing row is hidden and its parameter label's source is
            // collapsed; on other machines that label follows ParameterVisibility through the
            // binding.
            if (MainWindow.mainWindow.IsHickory)
            {
                hickoryParmVisibility.MillVisibility = Visibility.Collapsed;
                hardwarePairedTextBlock.Visibility = Visibility.Collapsed;
                hardwarePairedComboBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                hickoryParmVisibility.MillVisibility = Visibility.Visible;
            }

            // ClearPath hard-stop homing does not use paired-axes homing, so that section starts
            // greyed out. GreyPairedAxesHoming(true) also selects "no auto squaring".
            if (MainWindow.wizardSettings.HomingFileType == HomeFileType.ClearPathHardStop)
            {
                GreyPairedAxesHoming(true);
            }

            // With no software pairing, UpdateAxesHoming either greys the section (no hardware
            // pairing either) or shows the hardware-pairing note and inputs.
            if (axis4SlaveBox.SelectedIndex == 0 && axis5SlaveBox.SelectedIndex == 0)
            {
                UpdateAxesHoming();
            }

            // Software and hardware pairing exclude each other: a loaded hardware pairing locks
            // both slave boxes, and a loaded software pairing locks the hardware box.
            if (hardwarePairedComboBox.SelectedIndex != 0)
            {
                axis4SlaveBox.IsEnabled = false;
                axis5SlaveBox.IsEnabled = false;
            }
            else if ((axis4SlaveBox.SelectedIndex != 0 || axis5SlaveBox.SelectedIndex != 0))
            {
                hardwarePairedComboBox.IsEnabled = false;
            }

            // Replays the slave-box handlers for the loaded selections, so the axis 4 relabel, the
            // licence check, the reverse checkbox enablement and the switch-input boxes all match
            // saved data. Neither handler reads sender or e, so passing null is fine.
            Axis4SlaveBox_DropDownClosed(null, null);
            Axis5SlaveBox_DropDownClosed(null, null);
        }

        /// <summary>
        /// Copies saved settings into the controls. It also disables options whose PLC definitions
        /// are not selected and hides rows the homing type does not use. Beyond its call from the
        /// constructor it can be called again with another Data instance.
        /// </summary>
        public void Load(Data data)
        {
            this.data = data;
            // Makes data the binding source for the XAML bindings on this page.
            DataContext = this.data;

            isProgrammaticChange = true;
            limitAllSwitch.IsChecked = data.AxisHoming.LimitAllSwitchState;
            isProgrammaticChange = false;

            // Without a selected LimitAll definition the switch is both disabled and cleared,
            // whatever was saved. Save then stores false.
            if (!MainWindow.plc.Definitions.IsSelected(DefinitionTypes.LimitAll))
            {
                limitAllSwitch.IsEnabled = false;
                limitAllSwitch.IsChecked = false;
            }

            // EnableLimitAllIsHomeAll reads limitAllSwitch.IsChecked, so it has to run after the
            // switch state is final. It may clear the value just restored here.
            limitAllAsHomeAllCheckBox.IsChecked = data.AxisHoming.LimitAllIsHomeAll;
            EnableLimitAllIsHomeAll();

            ComboBoxIgnoreLimitSwitch.IsChecked = MainWindow.wizardSettings.IgnoreLimitSwitchesDuringHoming;

            // For ClearPath, absolute-encoder or "no homing", per-axis direction and sequence rows
            // are collapsed. For the first two, homingGrid's rows are collapsed as well.
            if (MainWindow.wizardSettings.HomingFileType == HomeFileType.ClearPathHardStop
                || MainWindow.wizardSettings.HomingFileType == HomeFileType.AbsoluteEncoder
                || data.AxisHoming.NoHomeUsed)
            {
                for (int i = 0; i < GridHomeDir.Children.Count; i++)
                {
                    GeneralUtils.CollapseGridRow(GridHomeDir, GridHomeDir.Children[i]);
                }

                for (int i = 0; i < GridHomeSeq.Children.Count; i++)
                {
                    GeneralUtils.CollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i]);
                }

                if (MainWindow.wizardSettings.HomingFileType == HomeFileType.ClearPathHardStop || MainWindow.wizardSettings.HomingFileType == HomeFileType.AbsoluteEncoder)
                {
                    for (int i = 0; i < homingGrid.Children.Count; i++)
                    {
                        GeneralUtils.CollapseGridRow(homingGrid, homingGrid.Children[i]);
                    }
                }

                // No-homing also checks its radio and disables the parking section through
                // ConfigHomingPage(true).
                if (data.AxisHoming.NoHomeUsed)
                {
                    RadioNoHome.IsChecked = true;
                    ConfigHomingPage(true);
                }
            }

            // Hidden by default; only the auto-squaring branches below show it.
            infoTextBlock.Visibility = Visibility.Collapsed;

            if (MainWindow.mainWindow.IsAcorn)
            {

                // SetupForMachineType hides axis 5 pairing on IsAcorn, but Save still packs a loaded
                // axis 5 pairing, so only axis 4's bits 0–1 tell whether axis 4 is a slave.
                isFourthAxisEnabled = ((data.AxisHoming.SlaveAxisPairingValue & 3) == 0) ? true : false;
            }
            else
            {
                // Decodes the value Save packs. Axis 4's master is in bits 0–1, so axis 4 is a
                // slave exactly when one of them is set, whatever the axis 5 bits hold. Examples:
                // 2 and 35 give false; 0, 32 and 64 give true.
                if ((data.AxisHoming.SlaveAxisPairingValue & 3) != 0)
                {
                    isFourthAxisEnabled = false;
                }
                else
                {
                    isFourthAxisEnabled = true;
                }
            }

            // When axis 4 is paired and is the auto-squared axis (MasterAxisPairingValue 4, as
            // Save writes it), axis 4's direction and sequence are hidden, and so are the sequence
            // boxes of axes 1–3, and the info note is shown. Hidden still reserves the layout
            // space, unlike Collapsed.
            if (data.AxisHoming.Is4thAxisPairingEnabled == true && data.AxisHoming.IsAutoSquaringSelected == true && data.AxisHoming.MasterAxisPairingValue == 4)
            {
                LabelAxis4HomeDirection.Visibility = Visibility.Hidden;
                ComboBoxAxis4HomeDirection.Visibility = Visibility.Hidden;
                LabelAxis4HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis4HomeSequence.Visibility = Visibility.Hidden;
                infoTextBlock.Visibility = Visibility.Visible;

                LabelAxis1HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis1HomeSequence.Visibility = Visibility.Hidden;
                LabelAxis2HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis2HomeSequence.Visibility = Visibility.Hidden;
                LabelAxis3HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis3HomeSequence.Visibility = Visibility.Hidden;
            }
            else if (data.AxisHoming.Is5thAxisPairingEnabled == true && data.AxisHoming.IsAutoSquaringSelected == true && data.AxisHoming.MasterAxisPairingValue == 5)
            {
                LabelAxis5HomeDirection.Visibility = Visibility.Hidden;
                ComboBoxAxis5HomeDirection.Visibility = Visibility.Hidden;
                LabelAxis5HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis5HomeSequence.Visibility = Visibility.Hidden;
                infoTextBlock.Visibility = Visibility.Visible;

                LabelAxis1HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis1HomeSequence.Visibility = Visibility.Hidden;
                LabelAxis2HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis2HomeSequence.Visibility = Visibility.Hidden;
                LabelAxis3HomeSequence.Visibility = Visibility.Hidden;
                TextBoxAxis3HomeSequence.Visibility = Visibility.Hidden;
            }

            // Directions are restored before MirrorFourthAxisWithAxis and MirrorFifthAxisWithAxis
            // copy a master's direction into the slave boxes; the reverse order would copy the
            // default selection instead.
            SetupHomingDirections();
            SetupHomingType();

            // Runs after SetupHomingType has checked a radio, because the enablement depends on
            // which homing type is selected.
            FigureOutDisables();

            // Besides copying the direction, these calls pair data.Axis4 and data.Axis5 with their
            // stored masters through Axis.PairWithAxis.
            MirrorFourthAxisWithAxis(data.AxisHoming.FourthAxisPairedTo);
            MirrorFifthAxisWithAxis(data.AxisHoming.FifthAxisPairedTo);

            // The stored pairing may be negative, so its magnitude is used as the index. Example:
            // -2 selects "Axis 4 paired to Axis 2". Setting SelectedIndex in code raises no
            // DropDownClosed, which is why the constructor replays those handlers itself.
            axis4SlaveBox.SelectedIndex = Math.Abs(data.AxisHoming.FourthAxisPairedTo);
            axis5SlaveBox.SelectedIndex = Math.Abs(data.AxisHoming.FifthAxisPairedTo);

            // Hardware pairing is restored only when neither axis is software-paired. The first
            // hardware-paired axis at position i in data.Axes gives index i + 1; for example, the
            // third entry gives "Axis 3". Save compares AxisNumber instead, so both agree only
            // while data.Axes is ordered by axis number.
            if (axis4SlaveBox.SelectedIndex == 0 && axis5SlaveBox.SelectedIndex == 0)
            {
                int selectedAxisToPairHardware = 0;
                for (int i  = 0; i < data.Axes.Count; i++)
                {
                    if (data.Axes[i].HardwarePaired)
                    {
                        selectedAxisToPairHardware = i + 1;
                        break;
                    }
                }
                hardwarePairedComboBox.SelectedIndex = selectedAxisToPairHardware;
            }
            else
            {
                hardwarePairedComboBox.SelectedIndex = 0;
            }

            ComboBoxAxis4SlaveReverse.IsChecked = data.AxisHoming.FourthAxisDirectionReversed;
            ComboBoxAxis5SlaveReverse.IsChecked = data.AxisHoming.FifthAxisDirectionReversed;
            TextBoxSlaveAxisAlignment.Text = data.AxisHoming.Distance.ToString();


            // The radio pair reflects the saved flag. The axis-choice checkbox is enabled only
            // with auto-squaring on.
            if (data.AxisHoming.IsAutoSquaringSelected == true)
            {
                AutoSquaringRB.IsChecked = true;
            }
            else
            {
                NoAutoSquaringRB.IsChecked = true;
            }

            if (data.AxisHoming.IsAutoSquaringSelected == true)
            {
                AxisToAutoSquareComboBox.IsEnabled = true;
            }
            else
            {
                AxisToAutoSquareComboBox.IsEnabled = false;
            }

            // Checked means axis 4 is the squared axis. Any other stored value, including 5 or 0,
            // leaves it unchecked, and Save then writes 5.
            AxisToAutoSquareComboBox.IsChecked = (data.AxisHoming.MasterAxisPairingValue == 4) ? true : false;
        }

        /// <summary>
        /// Writes the control state back into data and MainWindow.wizardSettings. It always returns
        /// true; a number box whose text is not a number is saved as 0.
        /// </summary>
        public bool Save()
        {
            // Index 0, 1, 2 of homingDirectionComboBoxItems becomes Direction value 0, 1, 2, the
            // same mapping SetupHomingDirections reads back.
            data.Axis1.HomingDirection = (Direction)ComboBoxAxis1HomeDirection.SelectedIndex;
            data.Axis2.HomingDirection = (Direction)ComboBoxAxis2HomeDirection.SelectedIndex;
            data.Axis3.HomingDirection = (Direction)ComboBoxAxis3HomeDirection.SelectedIndex;
            data.Axis4.HomingDirection = (Direction)ComboBoxAxis4HomeDirection.SelectedIndex;
            data.Axis5.HomingDirection = (Direction)ComboBoxAxis5HomeDirection.SelectedIndex;
            data.Axis6.HomingDirection = (Direction)ComboBoxAxis6HomeDirection.SelectedIndex;

            // Text that is not a number, an emptied box included, becomes 0 first, as
            // ValidateTextBoxInput does for the alignment box when it loses focus, so the
            // conversions below do not throw part way through Save.
            foreach (TextBox box in new[] { TextBoxAxis1HomeSequence, TextBoxAxis2HomeSequence, TextBoxAxis3HomeSequence, TextBoxAxis4HomeSequence, TextBoxAxis5HomeSequence, TextBoxAxis6HomeSequence, TextBoxSlaveAxisAlignment })
            {
                ValidateTextBoxInput(box, null);
            }
            data.Axis1.HomePriority = Convert.ToInt32(TextBoxAxis1HomeSequence.Text);
            data.Axis2.HomePriority = Convert.ToInt32(TextBoxAxis2HomeSequence.Text);
            data.Axis3.HomePriority = Convert.ToInt32(TextBoxAxis3HomeSequence.Text);
            data.Axis4.HomePriority = Convert.ToInt32(TextBoxAxis4HomeSequence.Text);
            data.Axis5.HomePriority = Convert.ToInt32(TextBoxAxis5HomeSequence.Text);
            data.Axis6.HomePriority = Convert.ToInt32(TextBoxAxis6HomeSequence.Text);

            // Cleared first and set again only if the no-home radio is checked. In that case
            // HomingFileType keeps whatever value it had before.
            data.AxisHoming.NoHomeUsed = false;

            data.AxisHoming.LimitAllSwitchState = limitAllSwitch.IsChecked.GetValueOrDefault();

            MainWindow.wizardSettings.IgnoreLimitSwitchesDuringHoming = ComboBoxIgnoreLimitSwitch.IsChecked.GetValueOrDefault();

            // The first checked radio in this chain decides the homing type. Exactly one is
            // expected to be checked, because they form a radio group.
            if (RadioClearpath.IsChecked.GetValueOrDefault() == true)
            {
                MainWindow.wizardSettings.HomingFileType = HomeFileType.ClearPathHardStop;
            }
            else if (RadioAbsoluteEncoder.IsChecked.GetValueOrDefault() == true)
            {
                MainWindow.wizardSettings.HomingFileType = HomeFileType.AbsoluteEncoder;
            }
            else if (RadioAuto.IsChecked == true)
            {
                MainWindow.wizardSettings.HomingFileType = HomeFileType.Automatic;
            }
            else if (RadioSimple.IsChecked == true)
            {
                MainWindow.wizardSettings.HomingFileType = HomeFileType.Simple;
            }
            else if (RadioCreate.IsChecked == true)
            {
                MainWindow.wizardSettings.HomingFileType = HomeFileType.Custom;
            }
            else if (RadioRefMark.IsChecked == true)
            {
                MainWindow.wizardSettings.HomingFileType = HomeFileType.RefMark_HS;
            }
            else if (RadioNoHome.IsChecked.GetValueOrDefault() == true)
            {
                data.AxisHoming.NoHomeUsed = true;
            }

            int slaveAxisPairingValue;

            // Re-pairs data.Axis4 and data.Axis5 with the currently selected masters and copies
            // those masters' directions before anything else is stored.
            MirrorFourthAxisWithAxis(axis4SlaveBox.SelectedIndex);
            MirrorFifthAxisWithAxis(axis5SlaveBox.SelectedIndex);

            data.AxisHoming.LimitAllIsHomeAll = limitAllAsHomeAllCheckBox.IsChecked.Value;
            data.AxisHoming.Distance = Convert.ToDouble(TextBoxSlaveAxisAlignment.Text);
            data.AxisHoming.IsAutoSquaringSelected = AutoSquaringRB.IsChecked.Value;
            data.AxisHoming.Is4thAxisPairingEnabled = axis4SlaveBox.SelectedIndex != 0;
            data.AxisHoming.Is5thAxisPairingEnabled = axis5SlaveBox.SelectedIndex != 0;

            // Assuming ModifyBit sets the numbered bit, axis 4's master goes in bits 0–1 (1→1,
            // 2→2, 3→3) and axis 5's in bits 4–6 (1→16, 2→32, 3→48, 4→64). Example: axis 4 paired
            // to axis 2 and axis 5 paired to axis 3 gives 2 + 48 = 50. Load decodes the axis 4
            // part with & 3.
            slaveAxisPairingValue = 0;

            switch (axis4SlaveBox.SelectedIndex)
            {
                case 1:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 0, true);
                    data.AxisHoming.FourthAxisPairedTo = 1;
                    break;
                case 2:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 1, true);
                    data.AxisHoming.FourthAxisPairedTo = 2;
                    break;
                case 3:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 0, true);
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 1, true);
                    data.AxisHoming.FourthAxisPairedTo = 3;
                    break;
                default:
                    data.AxisHoming.FourthAxisPairedTo = 0;
                    break;
            }

            // Works on the same slaveAxisPairingValue as the axis 4 switch, so the axis 5 bits are added
            // to the axis 4 bits rather than replacing them.
            switch (axis5SlaveBox.SelectedIndex)
            {
                case 1:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 4, true);
                    data.AxisHoming.FifthAxisPairedTo = 1;
                    break;
                case 2:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 5, true);
                    data.AxisHoming.FifthAxisPairedTo = 2;
                    break;
                case 3:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 4, true);
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 5, true);
                    data.AxisHoming.FifthAxisPairedTo = 3;
                    break;
                case 4:
                    slaveAxisPairingValue = GeneralUtils.ModifyBit(slaveAxisPairingValue, 6, true);
                    data.AxisHoming.FifthAxisPairedTo = 4;
                    break;
                default:
                    data.AxisHoming.FifthAxisPairedTo = 0;
                    break;
            }

            data.AxisHoming.SlaveAxisPairingValue = slaveAxisPairingValue;

            // Stored before the AxisReversed derivation below, which reads
            // FourthAxisDirectionReversed and FifthAxisDirectionReversed.
            if (ComboBoxAxis4SlaveReverse.IsChecked.Value)
            {
                data.AxisHoming.FourthAxisDirectionReversed = true;
            }
            else
            {
                data.AxisHoming.FourthAxisDirectionReversed = false;
            }

            if (ComboBoxAxis5SlaveReverse.IsChecked.Value)
            {
                data.AxisHoming.FifthAxisDirectionReversed = true;
            }
            else
            {
                data.AxisHoming.FifthAxisDirectionReversed = false;
            }

            // Axis 5 is recorded as the squared axis whenever the checkbox is off, even when no
            // axis is paired.
            if (AxisToAutoSquareComboBox.IsChecked.Value)
            {
                data.AxisHoming.MasterAxisPairingValue = 4;
            }
            else
            {
                data.AxisHoming.MasterAxisPairingValue = 5;
            }

            // Refreshes the switch-input boxes and MainWindow.data.AxisHoming.MasterInput and
            // SlaveInput from the final selections.
            UpdatePairingSlaveAndMasterInputLocations();

            // A slaved axis 4 takes its master's AxisReversed, inverted when the reverse checkbox
            // is set. Example: axis 1 reversed with "reverse" checked gives axis 4 not reversed.
            // With no software pairing (index 0), Axis4.AxisReversed keeps its value.
            switch(axis4SlaveBox.SelectedIndex)
            {
                case 1:
                    if (data.AxisHoming.FourthAxisDirectionReversed == true)
                    {
                        if (data.Axis1.AxisReversed)
                        {
                            data.Axis4.AxisReversed = false;
                        }
                        else
                        {
                            data.Axis4.AxisReversed = true;
                        }
                    }
                    else
                    {
                        data.Axis4.AxisReversed = data.Axis1.AxisReversed;
                    }
                    break;
                case 2:
                    if (data.AxisHoming.FourthAxisDirectionReversed == true)
                    {
                        if (data.Axis2.AxisReversed)
                        {
                            data.Axis4.AxisReversed = false;
                        }
                        else
                        {
                            data.Axis4.AxisReversed = true;
                        }
                    }
                    else
                    {
                        data.Axis4.AxisReversed = data.Axis2.AxisReversed;
                    }
                    break;
                case 3:
                    if (data.AxisHoming.FourthAxisDirectionReversed == true)
                    {
                        if (data.Axis3.AxisReversed)
                        {
                            data.Axis4.AxisReversed = false;
                        }
                        else
                        {
                            data.Axis4.AxisReversed = true;
                        }
                    }
                    else
                    {
                        data.Axis4.AxisReversed = data.Axis3.AxisReversed;
                    }
                    break;
            }

            // Axis 5's reversal is derived only on IsAcornSix or IsHickory machines; on others
            // Axis5.AxisReversed is not touched here. Case 4 reads Axis4.AxisReversed, which the
            // switch above may just have changed.
            if (MainWindow.mainWindow.IsAcornSix || MainWindow.mainWindow.IsHickory)
            {
                switch(axis5SlaveBox.SelectedIndex)
                {
                    case 1:
                        if (data.AxisHoming.FifthAxisDirectionReversed == true)
                        {
                            if (data.Axis1.AxisReversed)
                            {
                                data.Axis5.AxisReversed = false;
                            }
                            else
                            {
                                data.Axis5.AxisReversed = true;
                            }
                        }
                        else
                        {
                            data.Axis5.AxisReversed = data.Axis1.AxisReversed;
                        }
                        break;
                    case 2:
                        if (data.AxisHoming.FifthAxisDirectionReversed == true)
                        {
                            if (data.Axis2.AxisReversed)
                            {
                                data.Axis5.AxisReversed = false;
                            }
                            else
                            {
                                data.Axis5.AxisReversed = true;
                            }
                        }
                        else
                        {
                            data.Axis5.AxisReversed = data.Axis2.AxisReversed;
                        }
                        break;
                    case 3:
                        if (data.AxisHoming.FifthAxisDirectionReversed == true)
                        {
                            if (data.Axis3.AxisReversed)
                            {
                                data.Axis5.AxisReversed = false;
                            }
                            else
                            {
                                data.Axis5.AxisReversed = true;
                            }
                        }
                        else
                        {
                            data.Axis5.AxisReversed = data.Axis3.AxisReversed;
                        }
                        break;
                    case 4:
                        if (data.AxisHoming.FifthAxisDirectionReversed == true)
                        {
                            if (data.Axis4.AxisReversed)
                            {
                                data.Axis5.AxisReversed = false;
                            }
                            else
                            {
                                data.Axis5.AxisReversed = true;
                            }
                        }
                        else
                        {
                            data.Axis5.AxisReversed = data.Axis4.AxisReversed;
                        }
                        break;
                }
            }

            // Every axis's flag is recomputed, so choosing another axis or "No Hardware Pairing"
            // clears the old one. Index 0 matches only an axis whose AxisNumber is 0.
            for(int i = 0; i < data.Axes.Count; i++)
            {
                data.Axes[i].HardwarePaired = hardwarePairedComboBox.SelectedIndex == data.Axes[i].AxisNumber;
            }

            return true;
        }

        /// <summary>
        /// Fills in default sequence numbers and directions when a homing type is chosen. On mill,
        /// router and plasma, axes 3, 2 and 1 home in that order (sequence 1, 2, 3); on lathe, axes
        /// 1, 2 and 3 home in order. Axis 4 gets 4 only when Load found it unpaired. Other machine
        /// types only re-mirror axis 4 from the stored pairing.
        /// </summary>
        private void AssignDefaultHomingOrder()
        {
            if (MainWindow.mainWindow.IsMill || MainWindow.mainWindow.IsRouter || MainWindow.mainWindow.IsPlasma)
            {
                // Setting Text raises AxisHomeSequence_TextChanged, so a slaved axis 4 or 5 picks
                // up its master's new default sequence at once.
                TextBoxAxis1HomeSequence.Text = "3";
                TextBoxAxis2HomeSequence.Text = "2";
                TextBoxAxis3HomeSequence.Text = "1";

                if (isFourthAxisEnabled)
                {
                    TextBoxAxis4HomeSequence.Text = "4";
                }

                // Axes labelled 'N' keep their direction. Axis 1 defaults to index 0 ("-(M91)"),
                // and axes 2 and 3 to index 1 ("+(M92)"). Changing SelectedIndex in code raises no
                // DropDownClosed, so slaved direction boxes are not updated from these defaults.
                if (data.Axis1.Label != 'N')
                {
                    ComboBoxAxis1HomeDirection.SelectedIndex = 0;
                }

                if (data.Axis2.Label != 'N')
                {
                    ComboBoxAxis2HomeDirection.SelectedIndex = 1;
                }

                if (data.Axis3.Label != 'N')
                {
                    ComboBoxAxis3HomeDirection.SelectedIndex = 1;
                }
            }

            else if (MainWindow.mainWindow.IsLathe)
            {
                TextBoxAxis1HomeSequence.Text = "1";
                TextBoxAxis2HomeSequence.Text = "2";
                TextBoxAxis3HomeSequence.Text = "3";

                if (isFourthAxisEnabled)
                {
                    TextBoxAxis4HomeSequence.Text = "4";
                }

            }

            else
            {
                MirrorFourthAxisWithAxis(data.AxisHoming.FourthAxisPairedTo);
            }
        }

        /// <summary>
        /// Warns only when auto-squaring is on and the homing type is neither automatic nor custom.
        /// ClearPath gets its own message; any other type, reference-mark or simple, gets the
        /// simple-homing message. It then greys the pairing section, which also switches
        /// auto-squaring off.
        /// </summary>
        private void CheckForAutoSquaring()
        {

            if (!(RadioAuto.IsChecked.GetValueOrDefault() || RadioCreate.IsChecked == true))
            {
                if (AutoSquaringRB.IsChecked == true)
                {
                    if (RadioClearpath.IsChecked.GetValueOrDefault() == true)
                    {
                        Utility.MessageUtils.ShowWarningMessage(Messages.ClearPathHomeAutoSquaringWarning);
                    }
                    else
                    {
                        Utility.MessageUtils.ShowWarningMessage(Messages.SimpleHomeAutoSquaringWarning);
                    }
                    GreyPairedAxesHoming(true);
                }
            }
        }

        /// <summary>
        /// Each homing-type click runs the same sequence: enable or disable parking, reject
        /// auto-squaring where unsupported, set which direction and sequence boxes are editable,
        /// and apply default order. For custom homing the pairing section is re-enabled only if
        /// some pairing is chosen, and the direction and sequence rows come back at auto height.
        /// </summary>
        private void RadioCreate_Click(object sender, RoutedEventArgs e)
        {
            ConfigHomingPage(false);
            CheckForAutoSquaring();
            FigureOutDisables();
            AssignDefaultHomingOrder();
            if (axis4SlaveBox.SelectedIndex != 0 || axis5SlaveBox.SelectedIndex != 0 || hardwarePairedComboBox.SelectedIndex != 0)
            {
                GreyPairedAxesHoming(false);
            }

            for (int i = 0; i < GridHomeDir.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(GridHomeDir, GridHomeDir.Children[i], GridLength.Auto);
            }

            for (int i = 0; i < GridHomeSeq.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i], GridLength.Auto);
            }
        }

        /// <summary>
        /// Same as custom homing, except that the switch-input boxes are also refreshed when
        /// pairing is in use.
        /// </summary>
        private void RadioAuto_Click(object sender, RoutedEventArgs e)
        {
            ConfigHomingPage(false);
            CheckForAutoSquaring();
            FigureOutDisables();
            AssignDefaultHomingOrder();
            if (axis4SlaveBox.SelectedIndex != 0 || axis5SlaveBox.SelectedIndex != 0 || hardwarePairedComboBox.SelectedIndex != 0) 
            {
                GreyPairedAxesHoming(false);
                UpdatePairingSlaveAndMasterInputLocations();
            }

            for (int i = 0; i < GridHomeDir.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(GridHomeDir, GridHomeDir.Children[i], GridLength.Auto);
            }

            for (int i = 0; i < GridHomeSeq.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i], GridLength.Auto);
            }
        }

        /// <summary>
        /// Simple homing always greys pairing and collapses the direction and sequence rows,
        /// because this homing type does not use them.
        /// </summary>
        private void RadioSimple_Click(object sender, RoutedEventArgs e)
        {
            ConfigHomingPage(false);
            CheckForAutoSquaring();

            FigureOutDisables();
            AssignDefaultHomingOrder();
            GreyPairedAxesHoming(true);

            for (int i = 0; i < GridHomeDir.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(GridHomeDir, GridHomeDir.Children[i]);
            }

            for (int i = 0; i < GridHomeSeq.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i]);
            }
        }

        /// <summary>
        /// As simple homing, but homingGrid's rows are collapsed too, the same layout Load produces
        /// for a saved ClearPath type.
        /// </summary>
        private void RadioClearpath_Click(object sender, RoutedEventArgs e)
        {
            ConfigHomingPage(false);
            CheckForAutoSquaring();
            FigureOutDisables();
            AssignDefaultHomingOrder();
            GreyPairedAxesHoming(true);

            for (int i = 0; i < GridHomeDir.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(GridHomeDir, GridHomeDir.Children[i]);
            }

            for (int i = 0; i < GridHomeSeq.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i]);
            }

            for (int i = 0; i < homingGrid.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(homingGrid, homingGrid.Children[i]);
            }
        }

        /// <summary>
        /// Brings back the homingGrid rows that RadioClearpath_Click and Load collapse, at auto
        /// height.
        /// </summary>
        private void RadioClearpath_Changed(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < homingGrid.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(homingGrid, homingGrid.Children[i], GridLength.Auto);
            }
        }

        /// <summary>
        /// Disables parking and collapses the direction and sequence rows. Unlike the other
        /// homing-type clicks, it leaves the pairing section and box enablement as they were.
        /// </summary>
        private void RadioNoHome_Click(object sender, RoutedEventArgs e)
        {
            ConfigHomingPage(true);
            for (int i = 0; i < GridHomeDir.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(GridHomeDir, GridHomeDir.Children[i]);
            }

            for (int i = 0; i < GridHomeSeq.Children.Count; i++)
            {
                GeneralUtils.CollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i]);
            }
        }

        private void RadioRefMark_Click(object sender, RoutedEventArgs e)
        {
            ConfigHomingPage(false);
            CheckForAutoSquaring();
            FigureOutDisables();
            AssignDefaultHomingOrder();
            if (axis4SlaveBox.SelectedIndex != 0 || axis5SlaveBox.SelectedIndex != 0 || hardwarePairedComboBox.SelectedIndex != 0)
            {
                GreyPairedAxesHoming(false);
            }

            for (int i = 0; i < GridHomeDir.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(GridHomeDir, GridHomeDir.Children[i], GridLength.Auto);
            }

            for (int i = 0; i < GridHomeSeq.Children.Count; i++)
            {
                GeneralUtils.UnCollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i], GridLength.Auto);
            }
        }

        /// <summary>
        /// True disables the parking section; only the no-home choice passes true.
        /// </summary>
        private void ConfigHomingPage(bool disable)
        {
            if (disable)
            {
                parkingGrid.IsEnabled = false;
            }
            else
            {
                parkingGrid.IsEnabled = true;
            }
        }

        /// <summary>
        /// The value controls axes 1, 2, 3 and 6 only. Axes 4 and 5 are editable whenever they are
        /// not slaved, whatever value is, because a slaved axis copies its master's settings.
        /// </summary>
        private void EnableHomeBoxes(bool value)
        {
            ComboBoxAxis1HomeDirection.IsEnabled = value;
            ComboBoxAxis2HomeDirection.IsEnabled = value;
            ComboBoxAxis3HomeDirection.IsEnabled = value;
            ComboBoxAxis4HomeDirection.IsEnabled = axis4SlaveBox.SelectedIndex == 0;
            ComboBoxAxis5HomeDirection.IsEnabled = axis5SlaveBox.SelectedIndex == 0;
            ComboBoxAxis6HomeDirection.IsEnabled = value;

            TextBoxAxis1HomeSequence.IsEnabled = value;
            TextBoxAxis2HomeSequence.IsEnabled = value;
            TextBoxAxis3HomeSequence.IsEnabled = value;
            TextBoxAxis4HomeSequence.IsEnabled = axis4SlaveBox.SelectedIndex == 0;
            TextBoxAxis5HomeSequence.IsEnabled = axis5SlaveBox.SelectedIndex == 0;
            TextBoxAxis6HomeSequence.IsEnabled = value;
        }

        /// <summary>
        /// Direction and sequence are editable only for automatic, reference-mark and custom
        /// homing.
        /// </summary>
        private void FigureOutDisables()
        {
            bool value;

            value = (RadioAuto.IsChecked == true || RadioRefMark.IsChecked == true || RadioCreate.IsChecked == true);

            EnableHomeBoxes(value);
        }

        /// <summary>
        /// Opens the park macro through the shell. If the start fails, a message names the system
        /// directory under MainWindow.rootPath.
        /// </summary>
        private void LaunchEditParkMacro(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(parkMacroLocation);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Messages.FailedOpenPark + " " + MainWindow.rootPath + "\\system directory.", Messages.MessageboxTitle);
                new WizardException(Messages.ParkNotOpening, ex);
            }
        }

        /// <summary>
        /// Copies the master's direction into axis 4's box for masters 1–3 and pairs data.Axis4
        /// with the axis whose AxisNumber matches. A negative value skips the direction copy but
        /// still pairs by magnitude: -2 pairs with axis 2 and leaves the direction alone. Zero does
        /// nothing.
        /// </summary>
        private void MirrorFourthAxisWithAxis(int axis)
        {
            if (axis == 1)
            {
                ComboBoxAxis4HomeDirection.SelectedItem = ComboBoxAxis1HomeDirection.SelectedItem;
            }

            else if (axis == 2)
            {
                ComboBoxAxis4HomeDirection.SelectedItem = ComboBoxAxis2HomeDirection.SelectedItem;
            }

            else if (axis == 3)
            {
                ComboBoxAxis4HomeDirection.SelectedItem = ComboBoxAxis3HomeDirection.SelectedItem;
            }

            axis = Math.Abs(axis);

            if (axis != 0)
            {
                Axis master = data.Axes.Find(x => x.AxisNumber == axis);

                data.Axis4.PairWithAxis(master);
            }
        }
        /// <summary>
        /// Axis 5 version, which also accepts axis 4 as master.
        /// </summary>
        private void MirrorFifthAxisWithAxis(int axis)
        {
            if (axis == 1)
            {
                ComboBoxAxis5HomeDirection.SelectedItem = ComboBoxAxis1HomeDirection.SelectedItem;
            }

            else if (axis == 2)
            {
                ComboBoxAxis5HomeDirection.SelectedItem = ComboBoxAxis2HomeDirection.SelectedItem;
            }

            else if (axis == 3)
            {
                ComboBoxAxis5HomeDirection.SelectedItem = ComboBoxAxis3HomeDirection.SelectedItem;
            }

            else if (axis == 4)
            {
                ComboBoxAxis5HomeDirection.SelectedItem = ComboBoxAxis4HomeDirection.SelectedItem;
            }

            axis = Math.Abs(axis);

            if (axis != 0)
            {
                Axis master = data.Axes.Find(x => x.AxisNumber == axis);

                data.Axis5.PairWithAxis(master);
            }
        }

        /// <summary>
        /// Each sequence box gets integer validation first and then mirroring, so a slave receives
        /// the text after validation has run on it.
        /// </summary>
        private void SetEventHandlers()
        {
            ButtonEditParkMac.Click += new RoutedEventHandler(LaunchEditParkMacro);
            TextBoxAxis1HomeSequence.TextChanged += Utility.Validation.Number.ValidateTextBoxInputAsInteger;
            TextBoxAxis1HomeSequence.TextChanged += AxisHomeSequence_TextChanged;
            TextBoxAxis2HomeSequence.TextChanged += Utility.Validation.Number.ValidateTextBoxInputAsInteger;
            TextBoxAxis2HomeSequence.TextChanged += new TextChangedEventHandler(AxisHomeSequence_TextChanged);
            TextBoxAxis3HomeSequence.TextChanged += Utility.Validation.Number.ValidateTextBoxInputAsInteger;
            TextBoxAxis3HomeSequence.TextChanged += new TextChangedEventHandler(AxisHomeSequence_TextChanged);
            TextBoxAxis4HomeSequence.TextChanged += Utility.Validation.Number.ValidateTextBoxInputAsInteger;
            TextBoxAxis4HomeSequence.TextChanged += new TextChangedEventHandler(AxisHomeSequence_TextChanged);
            TextBoxAxis5HomeSequence.TextChanged += Utility.Validation.Number.ValidateTextBoxInputAsInteger;
            TextBoxAxis5HomeSequence.TextChanged += new TextChangedEventHandler(AxisHomeSequence_TextChanged);
            TextBoxAxis6HomeSequence.TextChanged += Utility.Validation.Number.ValidateTextBoxInputAsInteger;
            TextBoxAxis6HomeSequence.TextChanged += new TextChangedEventHandler(AxisHomeSequence_TextChanged);
            ComboBoxAxis1HomeDirection.DropDownClosed += new EventHandler(AxisHomeDirection_DropDownClosed);
            ComboBoxAxis2HomeDirection.DropDownClosed += new EventHandler(AxisHomeDirection_DropDownClosed);
            ComboBoxAxis3HomeDirection.DropDownClosed += new EventHandler(AxisHomeDirection_DropDownClosed);
            ComboBoxAxis4HomeDirection.DropDownClosed += new EventHandler(AxisHomeDirection_DropDownClosed);
            ComboBoxAxis5HomeDirection.DropDownClosed += new EventHandler(AxisHomeDirection_DropDownClosed);
            ComboBoxAxis6HomeDirection.DropDownClosed += new EventHandler(AxisHomeDirection_DropDownClosed);
        }

        /// <summary>
        /// Copies the changed master's direction to any axis 4 or 5 slaved to it, then refreshes
        /// the switch inputs, because the master's direction picks which limit input is used.
        /// Setting SelectedIndex raises no further DropDownClosed, so a change to axis 1 reaches
        /// only its direct slaves.
        /// </summary>
        private void AxisHomeDirection_DropDownClosed(object sender, EventArgs e)
        {
            if (sender == ComboBoxAxis1HomeDirection)
            {
                if (axis4SlaveBox.SelectedIndex == 1)
                {
                    ComboBoxAxis4HomeDirection.SelectedIndex = ComboBoxAxis1HomeDirection.SelectedIndex;
                }
                if (axis5SlaveBox.SelectedIndex == 1)
                {
                    ComboBoxAxis5HomeDirection.SelectedIndex = ComboBoxAxis1HomeDirection.SelectedIndex;
                }
            }
            else if (sender == ComboBoxAxis2HomeDirection)
            {
                if (axis4SlaveBox.SelectedIndex == 2)
                {
                    ComboBoxAxis4HomeDirection.SelectedIndex = ComboBoxAxis2HomeDirection.SelectedIndex;
                }
                if (axis5SlaveBox.SelectedIndex == 2)
                {
                    ComboBoxAxis5HomeDirection.SelectedIndex = ComboBoxAxis2HomeDirection.SelectedIndex;
                }
            }
            else if (sender == ComboBoxAxis3HomeDirection)
            {
                if (axis4SlaveBox.SelectedIndex == 3)
                {
                    ComboBoxAxis4HomeDirection.SelectedIndex = ComboBoxAxis3HomeDirection.SelectedIndex;
                }
                if (axis5SlaveBox.SelectedIndex == 3)
                {
                    ComboBoxAxis5HomeDirection.SelectedIndex = ComboBoxAxis3HomeDirection.SelectedIndex;
                }
            }
            else if (sender == ComboBoxAxis4HomeDirection)
            {
                if (axis5SlaveBox.SelectedIndex == 4)
                {
                    ComboBoxAxis5HomeDirection.SelectedIndex = ComboBoxAxis4HomeDirection.SelectedIndex;
                }
            }

            UpdatePairingSlaveAndMasterInputLocations();
        }

        /// <summary>
        /// Copies a master's sequence text to its slaves. Setting Text raises TextChanged again, so
        /// changes chain: if axis 5 is paired to axis 4, a new axis 4 value, whether typed or
        /// copied from axis 4's master, reaches axis 5 as well.
        /// </summary>
        private void AxisHomeSequence_TextChanged(object sender, RoutedEventArgs e)
        {
            if (sender == TextBoxAxis1HomeSequence)
            {

                if (axis4SlaveBox.SelectedIndex == 1)
                {
                    TextBoxAxis4HomeSequence.Text = TextBoxAxis1HomeSequence.Text;
                }
                if (axis5SlaveBox.SelectedIndex == 1)
                {
                    TextBoxAxis5HomeSequence.Text = TextBoxAxis1HomeSequence.Text;
                }
            }

            else if (sender == TextBoxAxis2HomeSequence)
            {
                if (axis4SlaveBox.SelectedIndex == 2)
                {
                    TextBoxAxis4HomeSequence.Text = TextBoxAxis2HomeSequence.Text;
                }
                if (axis5SlaveBox.SelectedIndex == 2)
                {
                    TextBoxAxis5HomeSequence.Text = TextBoxAxis2HomeSequence.Text;
                }
            }

            else if (sender == TextBoxAxis3HomeSequence)
            {
                if (axis4SlaveBox.SelectedIndex == 3)
                {
                    TextBoxAxis4HomeSequence.Text = TextBoxAxis3HomeSequence.Text;
                }
                if (axis5SlaveBox.SelectedIndex == 3)
                {
                    TextBoxAxis5HomeSequence.Text = TextBoxAxis3HomeSequence.Text;
                }
            }

            else if (sender == TextBoxAxis4HomeSequence)
            {
                if (axis5SlaveBox.SelectedIndex == 4)
                {
                    TextBoxAxis5HomeSequence.Text = TextBoxAxis4HomeSequence.Text;
                }
            }
        }

        /// <summary>
        /// All six direction boxes share one items array and start on index 0. Machine types
        /// outside the listed ones keep the custom-homing radio content defined in XAML.
        /// </summary>
        private void SetupComboBoxes()
        {
            ComboBoxAxis1HomeDirection.ItemsSource = homingDirectionComboBoxItems;
            ComboBoxAxis1HomeDirection.SelectedItem = homingDirectionComboBoxItems[0];

            ComboBoxAxis2HomeDirection.ItemsSource = homingDirectionComboBoxItems;
            ComboBoxAxis2HomeDirection.SelectedItem = homingDirectionComboBoxItems[0];

            ComboBoxAxis3HomeDirection.ItemsSource = homingDirectionComboBoxItems;
            ComboBoxAxis3HomeDirection.SelectedItem = homingDirectionComboBoxItems[0];

            ComboBoxAxis4HomeDirection.ItemsSource = homingDirectionComboBoxItems;
            ComboBoxAxis4HomeDirection.SelectedItem = homingDirectionComboBoxItems[0];

            ComboBoxAxis5HomeDirection.ItemsSource = homingDirectionComboBoxItems;
            ComboBoxAxis5HomeDirection.SelectedItem = homingDirectionComboBoxItems[0];

            ComboBoxAxis6HomeDirection.ItemsSource = homingDirectionComboBoxItems;
            ComboBoxAxis6HomeDirection.SelectedItem = homingDirectionComboBoxItems[0];

            if (MainWindow.mainWindow.IsMill || MainWindow.mainWindow.IsRouter || MainWindow.mainWindow.IsPlasma)
            {
                RadioCreate.Content = PageText.CreateOwnMill;
            }
            else if (MainWindow.mainWindow.IsLathe)
            {
                RadioCreate.Content = PageText.CreateOwnLathe;
            }


            axis5SlaveBox.ItemsSource = axis5SlaveComboBoxItems;
            hardwarePairedComboBox.ItemsSource = hardwarePairedComboBoxItems;
            if (MainWindow.mainWindow.IsPlasma)
            {
                axis4SlaveBox.ItemsSource = axis4SlaveComboBoxPlasmaItems;
            }
            else
            {
                axis4SlaveBox.ItemsSource = axis4SlaveComboBoxItems;
            }
        }


        /// <summary>
        /// Each stored Direction selects the string at the same index, so a stored value must lie
        /// between 0 and 2. SelectedValue with no SelectedValuePath matches the item itself.
        /// </summary>
        private void SetupHomingDirections()
        {
            ComboBoxAxis1HomeDirection.SelectedValue = homingDirectionComboBoxItems[(int)data.Axis1.HomingDirection];
            ComboBoxAxis2HomeDirection.SelectedValue = homingDirectionComboBoxItems[(int)data.Axis2.HomingDirection];
            ComboBoxAxis3HomeDirection.SelectedValue = homingDirectionComboBoxItems[(int)data.Axis3.HomingDirection];
            ComboBoxAxis4HomeDirection.SelectedValue = homingDirectionComboBoxItems[(int)data.Axis4.HomingDirection];
            ComboBoxAxis5HomeDirection.SelectedValue = homingDirectionComboBoxItems[(int)data.Axis5.HomingDirection];
            ComboBoxAxis6HomeDirection.SelectedValue = homingDirectionComboBoxItems[(int)data.Axis6.HomingDirection];
        }

        /// <summary>
        /// Checks the radio for the saved homing type. Simple homing also collapses the direction
        /// and sequence rows and returns early. Load handles the ClearPath, absolute-encoder and
        /// no-home layouts itself, and a type not listed leaves the radios as they were.
        /// </summary>
        private void SetupHomingType()
        {
            if (MainWindow.wizardSettings.HomingFileType == HomeFileType.AbsoluteEncoder)
            {
                RadioAbsoluteEncoder.IsChecked = true;
            }

            else if (MainWindow.wizardSettings.HomingFileType == HomeFileType.Simple)
            {
                RadioSimple.IsChecked = true;

                for (int i = 0; i < GridHomeDir.Children.Count; i++)
                {
                    GeneralUtils.CollapseGridRow(GridHomeDir, GridHomeDir.Children[i]);
                }

                for (int i = 0; i < GridHomeSeq.Children.Count; i++)
                {
                    GeneralUtils.CollapseGridRow(GridHomeSeq, GridHomeSeq.Children[i]);
                }

                return;
            }

            else if (MainWindow.wizardSettings.HomingFileType == HomeFileType.Automatic)
            {
                RadioAuto.IsChecked = true;
            }

            else if (MainWindow.wizardSettings.HomingFileType == HomeFileType.ClearPathHardStop)
            {
                RadioClearpath.IsChecked = true;
            }

            else if (MainWindow.wizardSettings.HomingFileType == HomeFileType.Custom)
            {
                RadioCreate.IsChecked = true;
            }

            else if (MainWindow.wizardSettings.HomingFileType == HomeFileType.RefMark_HS)
            {
                RadioRefMark.IsChecked = true;
            }
        }

        /// <summary>
        /// Hides what a machine type cannot use. Acorn loses the axis 5 and 6 columns, axis 5
        /// pairing and the choice of squared axis; every other type loses the limit-switch grid.
        /// Hickory drops ClearPath homing, and every other type drops the absolute-encoder and
        /// reference-mark types.
        /// </summary>
        private void SetupForMachineType()
        {


            // Setting columns 5 and 6 to zero width along with collapsing their controls keeps
            // that space from staying in homingGrid.
            if (MainWindow.mainWindow.IsAcorn)
            {
                LabelAxis5HomeDirection.Visibility = Visibility.Collapsed;
                LabelAxis6HomeDirection.Visibility = Visibility.Collapsed;
                ComboBoxAxis5HomeDirection.Visibility = Visibility.Collapsed;
                ComboBoxAxis6HomeDirection.Visibility = Visibility.Collapsed;
                LabelAxis5HomeSequence.Visibility = Visibility.Collapsed;
                LabelAxis6HomeSequence.Visibility = Visibility.Collapsed;
                TextBoxAxis5HomeSequence.Visibility = Visibility.Collapsed;
                TextBoxAxis6HomeSequence.Visibility = Visibility.Collapsed;
                homingGrid.ColumnDefinitions[5].Width = new GridLength(0);
                homingGrid.ColumnDefinitions[6].Width = new GridLength(0);
                axis5SlaveBox.Visibility = Visibility.Collapsed;
                axis5SlaveTextBlock.Visibility = Visibility.Collapsed;
                TextBlockAxis5SlaveReverse.Visibility = Visibility.Collapsed;
                ComboBoxAxis5SlaveReverse.Visibility = Visibility.Collapsed;
                AxisToAutoSquareText.Visibility = Visibility.Collapsed;
                AxisToAutoSquareComboBox.Visibility = Visibility.Collapsed;
                acornParmVisibility.MillVisibility = System.Windows.Visibility.Collapsed;
                axis4SlaveParmValue.Text = "(P507,\nP967)";
            }
            else
            {
                acornParmVisibility.MillVisibility = System.Windows.Visibility.Visible;
                axis4SlaveParmValue.Text = "(P064)";
                limitSwitchGrid.Visibility = Visibility.Collapsed;
            }

            if (MainWindow.mainWindow.IsHickory)
            {
                RadioClearpath.Visibility = Visibility.Collapsed;
            }
            else
            {
                RadioAbsoluteEncoder.Visibility = Visibility.Collapsed;
                RadioRefMark.Visibility = Visibility.Collapsed;
            }

            // On lathes the two reverse parameter labels show the configuration file name instead
            // of a parameter number.
            if (MainWindow.mainWindow.IsLathe)
            {
                axis4SlaveReverseParmValue.Text = "(cnctcfg.xml)";
                axis5SlaveReverseParmValue.Text = "(cnctcfg.xml)";
            };
        }

        /// <summary>
        /// Called from outside the page to push the current ParametersVisible setting into the
        /// three binding sources that SetBindings attached to the parameter labels.
        /// </summary>
        public void Refresh()
        {
            parmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            acornParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            hickoryParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
        }

        /// <summary>
        /// General labels bind to ParameterVisibility. The Acorn- and Hickory-specific labels bind
        /// to MillParmVisibility on their own sources, which this page feeds through
        /// ParameterVisibility here and MillVisibility elsewhere.
        /// </summary>
        private void SetBindings()
        {
            parmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            acornParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;
            hickoryParmVisibility.ParameterVisibility = MainWindow.mainWindow.ParametersVisible;

            Binding parmBinding = new Binding("ParameterVisibility");
            Binding acornParmBinding = new Binding("MillParmVisibility");
            Binding hickoryParmBinding = new Binding("MillParmVisibility");

            parmBinding.Source = parmVisibility;
            acornParmBinding.Source = acornParmVisibility;
            hickoryParmBinding.Source = hickoryParmVisibility;

            homingTypeParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            radioNoHomeParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            machineParkParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            axis4SlaveParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            axis4SlaveReverseParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            axesSquaringParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            slaveAxisAlignmentParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            footnoteParmValue.SetBinding(TextBlock.VisibilityProperty, parmBinding);
            hardwarePairedParmValue.SetBinding(TextBlock.VisibilityProperty, hickoryParmBinding);
            axisToAutoSquareParmValue.SetBinding(TextBlock.VisibilityProperty, acornParmBinding);
            axis5SlaveParmValue.SetBinding(TextBlock.VisibilityProperty, acornParmBinding);
            axis5SlaveReverseParmValue.SetBinding(TextBlock.VisibilityProperty, acornParmBinding);
        }

        /// <summary>
        /// Opens the hyperlink in the shell's default handler and marks the event handled, so the
        /// hosting frame does not navigate to it.
        /// </summary>
        private void URI_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void LimitAllSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (!isProgrammaticChange)
            {
                MessageBox.Show("WARNING! This will prevent the function of the limits prior to homing the machine. It will be possible to move the machine past the limits prior to homing!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// "Limit all as home all" is offered only when no HomeAll definition is selected and the
        /// limit-all switch is on; otherwise it is disabled and cleared.
        /// </summary>
        private void EnableLimitAllIsHomeAll()
        {
            if (MainWindow.plc.Definitions.IsSelected(DefinitionTypes.HomeAll) || !limitAllSwitch.IsChecked.Value)
            {
                limitAllAsHomeAllCheckBox.IsEnabled = false;
                limitAllAsHomeAllCheckBox.IsChecked = false;
            }
            else
            {
                limitAllAsHomeAllCheckBox.IsEnabled = true;
            }
        }

        private void LimitAllSwitch_Clicked(object sender, RoutedEventArgs e)
        {
            EnableLimitAllIsHomeAll();
        }

        /// <summary>
        /// Replaces any text that is not a valid number with "0". Save calls it with a null
        /// RoutedEventArgs, which it does not read.
        /// </summary>
        private void ValidateTextBoxInput(object sender, RoutedEventArgs e)
        {
            if (!Utility.Validation.Number.IsTextBoxInputValid(sender as TextBox))
            {
                (sender as TextBox).Text = "0";
            }
        }

        /// <summary>
        /// Refuses auto-squaring for simple and ClearPath homing by reverting to no auto-squaring,
        /// then lays out the pairing section again.
        /// </summary>
        private void ComboBoxAxesSquaring_DropDownClosed(object sender, RoutedEventArgs e)
        {
            if (AutoSquaringRB.IsChecked == true)
            {
                if (RadioSimple.IsChecked == true)
                {
                    Utility.MessageUtils.ShowWarningMessage(Messages.SimpleHomeAutoSquaringWarning);
                    NoAutoSquaringRB.IsChecked = true;
                }
                else if (RadioClearpath.IsChecked == true)
                {
                    Utility.MessageUtils.ShowWarningMessage(Messages.ClearPathHomeAutoSquaringWarning);
                    NoAutoSquaringRB.IsChecked = true;
                }
            }
            UpdateAxesHoming();
        }

        /// <summary>
        /// A hardware pairing resets both software slave boxes to none and locks them. Setting
        /// their SelectedIndex raises none of their handlers, so their reverse checkboxes stay as
        /// they were.
        /// </summary>
        private void HardwarePairedComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (hardwarePairedComboBox.SelectedIndex != 0)
            {
                axis4SlaveBox.SelectedIndex = 0;
                axis5SlaveBox.SelectedIndex = 0;
                axis4SlaveBox.IsEnabled = false;
                axis5SlaveBox.IsEnabled = false;
            }
            else
            {
                axis4SlaveBox.IsEnabled = true;
                axis5SlaveBox.IsEnabled = true;
            }
            UpdateAxesHoming();
        }

        /// <summary>
        /// The squared axis decides whether axis 4 or axis 5 supplies the slave switch input.
        /// </summary>
        private void AxisToAutoSquareComboBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdatePairingSlaveAndMasterInputLocations();
        }

        /// <summary>
        /// Except on Hickory, a slaved axis 4 is relabelled 'N' with a notice. Without a pro
        /// licence, pairing is undone unless the machine is plasma. A kept pairing locks hardware
        /// pairing, copies the master's direction and clears axis 5 if it names the same master;
        /// axis 4 becomes the squared axis when axis 5 is unpaired.
        /// </summary>
        private void Axis4SlaveBox_DropDownClosed(object sender, EventArgs e)
        {
            if (data.Axis4.Label != 'N' && axis4SlaveBox.SelectedIndex != 0 && !MainWindow.mainWindow.IsHickory)
            {
                data.Axis4.Label = 'N';
                MessageBox.Show(Messages.Axis4LabelN,
                                          Messages.MessageboxTitle);
            }

            if (!Utility.GeneralUtils.HasProLicense() && axis4SlaveBox.SelectedIndex != 0 && !MainWindow.mainWindow.IsPlasma)
            {
                Utility.MessageUtils.ShowErrorMessage(Messages.AxisPairingProLicense);
                axis4SlaveBox.SelectedIndex = 0;
            }

            // Runs before the reconciliation below, so it reads axis 5's selection before a
            // conflicting pairing is cleared.
            UpdatePairingSlaveAndMasterInputLocations();
            if (axis4SlaveBox.SelectedIndex != 0)
            {
                hardwarePairedComboBox.IsEnabled = false;
                hardwarePairedComboBox.SelectedIndex = 0;
                ComboBoxAxis4SlaveReverse.IsEnabled = true;
                UpdateAxesHoming();
                MirrorFourthAxisWithAxis(axis4SlaveBox.SelectedIndex);

                if (!ReconcilationAxisSelections(axis4SlaveBox.SelectedIndex, axis5SlaveBox.SelectedIndex))
                {
                    axis5SlaveBox.SelectedIndex = 0;
                }

                if (axis5SlaveBox.SelectedIndex == 0)
                {
                    AxisToAutoSquareComboBox.IsChecked = true;
                }
            }
            else
            {
                ComboBoxAxis4SlaveReverse.IsEnabled = false;
                // Hardware pairing becomes available again only once both slave boxes are at none.
                if (axis5SlaveBox.SelectedIndex == 0)
                {
                    hardwarePairedComboBox.IsEnabled = true;
                    UpdateAxesHoming();
                }
            }

            // Re-evaluates whether axis 4's direction and sequence boxes are editable, since that
            // depends on whether axis 4 is slaved.
            FigureOutDisables();
        }

        /// <summary>
        /// Axis 5 counterpart of Axis4SlaveBox_DropDownClosed, with no relabelling step. Pairing
        /// axis 5 to axis 4 clears, unchecks and locks axis 4's pairing and reverse box, so axis 4
        /// cannot be both master and slave. Axis 5 becomes the squared axis when axis 4 ends up
        /// unpaired.
        /// </summary>
        private void Axis5SlaveBox_DropDownClosed(object sender, EventArgs e)
        {
            if (!Utility.GeneralUtils.HasProLicense() && axis5SlaveBox.SelectedIndex != 0 && !MainWindow.mainWindow.IsPlasma)
            {
                Utility.MessageUtils.ShowErrorMessage(Messages.AxisPairingProLicense);
                axis5SlaveBox.SelectedIndex = 0;
            }

            UpdatePairingSlaveAndMasterInputLocations();

            if (axis5SlaveBox.SelectedIndex != 0)
            {
                hardwarePairedComboBox.IsEnabled = false;
                hardwarePairedComboBox.SelectedIndex = 0;
                ComboBoxAxis5SlaveReverse.IsEnabled = true;
                UpdateAxesHoming();
                MirrorFifthAxisWithAxis(axis5SlaveBox.SelectedIndex);

                if (!ReconcilationAxisSelections(axis5SlaveBox.SelectedIndex, axis4SlaveBox.SelectedIndex))
                {
                    axis4SlaveBox.SelectedIndex = 0;
                }
                if (axis5SlaveBox.SelectedIndex == 4)
                {
                    axis4SlaveBox.SelectedIndex = 0;
                    axis4SlaveBox.IsEnabled = false;
                    ComboBoxAxis4SlaveReverse.IsChecked = false;
                    ComboBoxAxis4SlaveReverse.IsEnabled = false;
                }
                else
                {
                    axis4SlaveBox.IsEnabled = true;
                    ComboBoxAxis4SlaveReverse.IsEnabled = true;
                }
                if (axis4SlaveBox.SelectedIndex == 0)
                {
                    AxisToAutoSquareComboBox.IsChecked = false;
                }
            }
            else
            {
                ComboBoxAxis5SlaveReverse.IsEnabled = false;
                if (axis4SlaveBox.SelectedIndex == 0)
                {
                    hardwarePairedComboBox.IsEnabled = true;
                    UpdateAxesHoming();
                }
            }

            FigureOutDisables();
        }

        /// <summary>
        /// Finds and shows the PLC inputs for the master and slave home switches and stores them in
        /// MainWindow.data.AxisHoming. The squared axis's slave-box index is the master axis
        /// number. With no pairing of either kind, all three boxes are blanked and nothing is
        /// stored.
        /// </summary>
        public void UpdatePairingSlaveAndMasterInputLocations()
        {
            int masterAxis;
            bool isAxis4Squared = AxisToAutoSquareComboBox.IsChecked ?? false;

            if (isAxis4Squared)
            {
                masterAxis = axis4SlaveBox.SelectedIndex;
            }
            else
            {
                masterAxis = axis5SlaveBox.SelectedIndex;
            }
            if (masterAxis == 0 && hardwarePairedComboBox.SelectedIndex == 0)
            {
                TextBoxMasterAxisHomeSwitchInput.Text = "";
                TextBoxSlaveAxisHomeSwitchInput.Text = "";
                TextBoxHardwareAxisHomeSwitchInput.Text = "";
            }
            else
            {
                int homeDirection = -1;
                int masterInput = 0; // both of these can be zero
                int slaveInput = 0; // both of these can be zero
                int relayOutput = 0;
                bool isAutoSquareRelaySelected = MainWindow.plc.Definitions.IsSelected(DefinitionTypes.AutoSquareRelay);

                // A hardware pairing takes over the master axis; the slave input still comes from
                // axis 4 or 5 according to the squared-axis checkbox.
                if (hardwarePairedComboBox.SelectedIndex != 0)
                {
                    masterAxis = hardwarePairedComboBox.SelectedIndex;
                }

                // homeDirection is an index into homingDirectionComboBoxItems, and it is compared
                // with (int)Boundary.Direction below. It stays -1 if masterAxis is outside 1–6,
                // and then no Limit input can match.
                switch (masterAxis)
                {
                    case 1:
                        homeDirection = ComboBoxAxis1HomeDirection.SelectedIndex;
                        break;
                    case 2:
                        homeDirection = ComboBoxAxis2HomeDirection.SelectedIndex;
                        break;
                    case 3:
                        homeDirection = ComboBoxAxis3HomeDirection.SelectedIndex;
                        break;
                    case 4:
                        homeDirection = ComboBoxAxis4HomeDirection.SelectedIndex;
                        break;
                    case 5:
                        homeDirection = ComboBoxAxis5HomeDirection.SelectedIndex;
                        break;
                    case 6:
                        homeDirection = ComboBoxAxis6HomeDirection.SelectedIndex;
                        break;
                }

                // Three passes fill the inputs. Limits must match the axis and the home direction,
                // while home-limits and homes match on the axis alone. Later passes override
                // earlier ones, and within a pass the last match wins. Example: master axis 1
                // homing at index 0, a limit for axis 1 direction 0 on input 7 and one for axis 4
                // on input 9 give master 7 and slave 9; a Home definition for axis 1 on input 12
                // then makes master 12.
                List<Wizard.Plc.Definition> limits = MainWindow.data.Plc.Definitions.All.FindAll(x => x.Function is Wizard.Plc.Function.Limit && x.IsSelected);

                List<Wizard.Plc.Definition> homeLimits = MainWindow.data.Plc.Definitions.All.FindAll(x => x.Function is Wizard.Plc.Function.HomeLimit && x.IsSelected);

                List<Wizard.Plc.Definition> homes = MainWindow.data.Plc.Definitions.All.FindAll(x => x.Function is Wizard.Plc.Function.Home && x.IsSelected);

                foreach (Wizard.Plc.Definition definition in limits)
                {
                    Wizard.Plc.Function.Boundary boundary = definition.Function as Wizard.Plc.Function.Boundary;
                    int direction = (int)boundary.Direction;
                    int axis = boundary.Axis;

                    if ((axis == masterAxis) && (direction == homeDirection))
                    {
                        masterInput = definition.IONumber;
                    }

                    if ((isAxis4Squared == true) && (axis == 4) && (direction == homeDirection))
                    {
                        slaveInput = definition.IONumber;
                    }

                    if ((isAxis4Squared == false) && (axis == 5) && (direction == homeDirection))
                    {
                        slaveInput = definition.IONumber;
                    }
                }
                foreach (Wizard.Plc.Definition definition in homeLimits)
                {
                    Wizard.Plc.Function.Boundary boundary = definition.Function as Wizard.Plc.Function.Boundary;


                    if (boundary.Axis == masterAxis)
                    {
                        masterInput = definition.IONumber;
                    }

                    if ((isAxis4Squared == true) && (boundary.Axis == 4))
                    {
                        slaveInput = definition.IONumber;
                    }

                    if ((isAxis4Squared == false) && (boundary.Axis == 5))
                    {
                        slaveInput = definition.IONumber;
                    }
                }

                foreach (Wizard.Plc.Definition definition in homes)
                {
                    Wizard.Plc.Function.Boundary boundary = definition.Function as Wizard.Plc.Function.Boundary;


                    if (boundary.Axis == masterAxis)
                    {
                        masterInput = definition.IONumber;
                    }

                    if ((isAxis4Squared == true) && (boundary.Axis == 4))
                    {
                        slaveInput = definition.IONumber;
                    }

                    if ((isAxis4Squared == false) && (boundary.Axis == 5))
                    {
                        slaveInput = definition.IONumber;
                    }
                }

                // A selected HomeAll input replaces any per-axis master input, and a selected
                // SlavedHomeInput replaces the slave input.
                if (MainWindow.plc.Definitions.IsSelected(DefinitionTypes.HomeAll))
                {
                    masterInput = MainWindow.plc.Definitions.FindIONumber(DefinitionTypes.HomeAll);
                }

                if (MainWindow.plc.Definitions.IsSelected("SlavedHomeInput"))
                {
                    slaveInput = MainWindow.plc.Definitions.FindIONumber("SlavedHomeInput");
                }


                if (masterInput != 0)
                {
                    SetTextBoxesForInput(MainWindow.plc.Definitions.GetInputDisplayName_NoBob(masterInput), masterInput, AxesPairingType.Master);
                }
                else
                {
                    SetTextBoxesForInput("", masterInput, AxesPairingType.NoMaster);
                }

                MainWindow.data.AxisHoming.MasterInput = masterInput;

                if (slaveInput != 0)
                {
                    SetTextBoxesForInput(MainWindow.plc.Definitions.GetInputDisplayName_NoBob(slaveInput), slaveInput, AxesPairingType.Slave);
                    MainWindow.data.AxisHoming.SlaveInput = slaveInput;
                }
                else
                {
                    SetTextBoxesForInput("", slaveInput, AxesPairingType.NoSlave);
                    MainWindow.data.AxisHoming.SlaveInput = slaveInput;
                }

                // The relay output is shown only with an AutoSquareRelay definition selected;
                // otherwise the hardware box is blanked.
                if (isAutoSquareRelaySelected)
                {
                    relayOutput = MainWindow.plc.Definitions.FindIONumber(DefinitionTypes.AutoSquareRelay);
                    SetTextBoxesForInput("AutoSquareRelayForHardPair", relayOutput, AxesPairingType.Hardware);
                }
                else
                {
                    TextBoxHardwareAxisHomeSwitchInput.Text = "";
                }
            }
        }

        /// <summary>
        /// Lays out the pairing section for the current choice. With no pairing, or with simple or
        /// ClearPath homing, the boxes are blanked, auto-squaring is forced off and the section
        /// greyed. Hardware pairing enables it but not the squared-axis choice. Software pairing
        /// enables the alignment distance only with auto-squaring and hides the hardware output
        /// box.
        /// </summary>
        private void UpdateAxesHoming()
        {
            // Shown by default on non-lathe, non-Hickory machines; the software-pairing branch
            // below hides it again.
            if (!MainWindow.mainWindow.IsLathe)
            {
                if (!MainWindow.mainWindow.IsHickory)
                {
                    HardwareAxisPLCText.Visibility = Visibility.Visible;
                    HardwareAxisPLCBorder.Visibility = Visibility.Visible;
                }
            }

            if (((axis4SlaveBox.SelectedIndex == 0 && axis5SlaveBox.SelectedIndex == 0) && hardwarePairedComboBox.SelectedIndex == 0) || (RadioSimple.IsChecked == true || RadioClearpath.IsChecked == true))
            {
                TextBoxMasterAxisHomeSwitchInput.Text = "";
                TextBoxSlaveAxisHomeSwitchInput.Text = "";
                TextBoxHardwareAxisHomeSwitchInput.Text = "";
                NoAutoSquaringRB.IsChecked = true;
                GreyPairedAxesHoming(true);
                infoTextBlock.Text = greyedOutNote;
            }
            else
            {
                if (hardwarePairedComboBox.SelectedIndex != 0)
                {

                    UpdatePairingSlaveAndMasterInputLocations();
                    GreyPairedAxesHoming(false);
                    AxisToAutoSquareComboBox.IsEnabled = false;
                    infoTextBlock.Text = hardwareNote;
                }
                else
                {
                    UpdatePairingSlaveAndMasterInputLocations();
                    GreyPairedAxesHoming(false);
                    TextBoxHardwareAxisHomeSwitchInput.Text = "";

                    if (AutoSquaringRB.IsChecked == true)
                    {
                        TextBoxSlaveAxisAlignment.IsEnabled = true;
                    }
                    else
                    {
                        TextBoxSlaveAxisAlignment.IsEnabled = false;
                    }

                    infoTextBlock.Text = softwareNote;
                    HardwareAxisPLCText.Visibility = Visibility.Collapsed;
                    HardwareAxisPLCBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns false when both slave axes name the same master from 1 to 4, so the caller
        /// clears the other box. Examples: (2, 2) gives false, while (2, 3) and (0, 0) give true; 0
        /// never conflicts.
        /// </summary>
        private bool ReconcilationAxisSelections(int callingAxisPairedTo, int otherAxisPairedTo)
        {
            switch (callingAxisPairedTo)
            {
                case 1:
                    if (otherAxisPairedTo == 1)
                    {
                        return false;
                    }
                    break;
                case 2:
                    if (otherAxisPairedTo == 2)
                    {
                        return false;
                    }
                    break;
                case 3:
                    if (otherAxisPairedTo == 3)
                    {
                        return false;
                    }
                    break;
                case 4:
                    if (otherAxisPairedTo == 4)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Writes one switch box in the form "name, Input n*", or "name, Outputn*" for the hardware
        /// relay. The No* cases blank their box, BothNone blanks master and slave, and any other
        /// value changes nothing.
        /// </summary>
        public void SetTextBoxesForInput(string inputName, int inputNum, AxesPairingType masterOrSlave)
        {
            switch (masterOrSlave)
            {
                case AxesPairingType.Master:
                    TextBoxMasterAxisHomeSwitchInput.Text = inputName + ", Input " + inputNum.ToString() + "*";
                    break;
                case AxesPairingType.Slave:
                    TextBoxSlaveAxisHomeSwitchInput.Text = $"{inputName}, Input {inputNum}*";
                    break;
                case AxesPairingType.Hardware:
                    TextBoxHardwareAxisHomeSwitchInput.Text = inputName + ", Output" + inputNum.ToString() + "*";
                    break;
                case AxesPairingType.NoSlave:
                    TextBoxSlaveAxisHomeSwitchInput.Text = string.Empty;
                    break;
                case AxesPairingType.NoMaster:
                    TextBoxMasterAxisHomeSwitchInput.Text = string.Empty;
                    break;
                case AxesPairingType.BothNone:
                    TextBoxMasterAxisHomeSwitchInput.Text = string.Empty;
                    TextBoxSlaveAxisHomeSwitchInput.Text = string.Empty;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// True greys the section and false enables it, since option is inverted first. Greying
        /// also turns the borders gray and selects no auto-squaring, so every greying call drops
        /// auto-squaring; enabling restores black borders but leaves the squaring choice alone.
        /// </summary>
        private void GreyPairedAxesHoming(bool option)
        {
            option = !option;

            PairedAxisHeader.IsEnabled = option;
            PairedAxisSquaringText.IsEnabled = option;
            NoAutoSquaringRB.IsEnabled = option;
            AutoSquaringRB.IsEnabled = option;
            axesSquaringParmValue.IsEnabled = option;
            AxisToAutoSquareText.IsEnabled = option;
            AxisToAutoSquareComboBox.IsEnabled = option;
            axisToAutoSquareParmValue.IsEnabled = option;
            SquaringDistanceText.IsEnabled = option;
            TextBoxSlaveAxisAlignment.IsEnabled = option;
            slaveAxisAlignmentParmValue.IsEnabled = option;
            MasterAxisPLCText.IsEnabled = option;
            MasterPLCBorder.IsEnabled = option;
            SlaveAxisPLCText.IsEnabled = option;
            SlavePLCBorder.IsEnabled = option;
            IOConfigText.IsEnabled = option;
            infoTextBlock.IsEnabled = option;
            LabelPairedAxesHyper.IsEnabled = option;
            HardwareAxisPLCText.IsEnabled = option;
            HardwareAxisPLCBorder.IsEnabled = option;

            if (!option)
            {
                HardwareAxisPLCBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
                SlavePLCBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
                MasterPLCBorder.BorderBrush = new SolidColorBrush(Colors.Gray);
                NoAutoSquaringRB.IsChecked = true;
            }
            else
            {
                HardwareAxisPLCBorder.BorderBrush = new SolidColorBrush(Colors.Black);
                SlavePLCBorder.BorderBrush = new SolidColorBrush(Colors.Black);
                MasterPLCBorder.BorderBrush = new SolidColorBrush(Colors.Black);
            }
        }
    }
}
