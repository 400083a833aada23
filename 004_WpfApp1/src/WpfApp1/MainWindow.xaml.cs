/*
 * Reads probe cycle records from a line-based text file into a data grid, builds a copyable string
 * from the chosen fields of one selected record, and rewrites the file from the grid's list when
 * the window closes. The constructor calls LoadProbeCycles and binds the resulting list as the
 * grid's ItemsSource. Window_Closing then walks that same list and calls PrintCycle, which writes
 * each record in the block layout that LoadProbeCycles parses. Selection and checkbox handlers
 * feed UpdateLabelStringValue, and Button_Click copies its result. m_is_closing and
 * m_showing_msg_box stop the focus-loss handler from closing the window at the wrong moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.ComponentModel;

namespace WpfApp1
{
/// <summary>
/// Which of the optional text fields are filled depends on the Cycle text. The loader passes null
/// for fields that kind of cycle does not use.
/// </summary>
internal class ProbeCycle
{
    public System.DateTime Date { get; }
    public string Cycle { get; }
    public string Description { get; set; }
    /// <summary>
    /// The values are kept as the raw text lines from the file and are never parsed as numbers, so
    /// they are written back unchanged.
    /// </summary>
    public string XPos;
    public string YPos;
    public string ZPos;
    public string Angle;
    public string Diameter;

    /// <summary>
    /// The parameter order puts diameter before angle, which is not the field order. Callers pass
    /// arguments by position, so reordering the parameters would silently swap the two values.
    /// </summary>
    public ProbeCycle(System.DateTime date_time,
                      string cycle,
                      string description,
                      string x_position,
                      string y_position,
                      string z_position,
                      string diameter,
                      string angle)
    {
        Date        = date_time;
        Cycle       = cycle;
        Description = description;
        XPos        = x_position;
        YPos        = y_position;
        ZPos        = z_position;
        Angle       = angle;
        Diameter    = diameter;
    }
}

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// The grid is bound directly to this list, and the save on closing writes whatever the bound
    /// source holds at that point.
    /// </summary>
    private List<ProbeCycle> m_probe_cycles;
    /// <summary>
    /// Set at the start of closing so that a focus loss during the close does not call Close again.
    /// </summary>
    private bool             m_is_closing;
    /// <summary>
    /// True only while the delete confirmation dialog is open. The dialog takes focus, and without
    /// this flag Window_LostFocus would close the window.
    /// </summary>
    private bool             m_showing_msg_box;

    /// <summary>
    /// A relative path, so it is resolved against the process's current working directory.
    /// </summary>
    private readonly string probe_cycles_history_file_path =
                            "probe_cycles_history.txt";

    public MainWindow()
    {
        InitializeComponent();

        Top                =  84d;
        Left               = 112d;
        m_is_closing       = false;
        m_showing_msg_box  = false;
        // PreviewKeyDown tunnels down from the window, so these handlers run before the grid sees
        // the key. That lets HandleDel mark a Delete press as handled and stop it from reaching
        // the grid.
        PreviewKeyDown    += HandleCtrlQ;
        PreviewKeyDown    += HandleDel;

        m_probe_cycles = LoadProbeCycles();
        DataGridProbeCycles.ItemsSource = m_probe_cycles;
    }

    // This function would load the probe cycles history from file.
    private List<ProbeCycle> LoadProbeCycles()
    {
        var return_value = new List<ProbeCycle>();

        // Creating an empty file first keeps ReadAllLines from failing on first run. An empty file
        // yields an empty list.
        if (!File.Exists(probe_cycles_history_file_path))
        {
            File.Create(probe_cycles_history_file_path).Dispose();
        }

        var lines = File.ReadAllLines(probe_cycles_history_file_path);
        for (int i = 0; i < lines.Count(); i++)
        {
            // Only a marker line starts a record. Header text, blank separators and the lines of
            // an unrecognised cycle kind are skipped by the loop.
            if (lines[i] == "New Probe Cycle")
            {
                // The index is advanced without a bounds check, so a block cut short at the end of
                // the file makes lines[i] throw.
                i++;
                var description = lines[i];
                i++;
                // Parsed with the current culture. It must match the format PrintCycle writes with
                // ToString(), or a FormatException is thrown.
                var date        = Convert.ToDateTime(lines[i]);
                i++;
                var cycle       = lines[i];

                // Centre cycles carry three more lines: X, Y, then diameter. For example, a block
                // ending "Center of Bore", "1.5", "2.0", "10" yields XPos "1.5", YPos "2.0" and
                // Diameter "10".
                if (cycle == "Center of Bore" ||
                    cycle == "Center of Boss" ||
                    cycle == "Center of Slot" ||
                    cycle == "Center of Web")
                {
                    i++;
                    var x_pos = lines[i];
                    i++;
                    var y_pos = lines[i];
                    i++;
                    var diameter = lines[i];

                    ProbeCycle pc = new ProbeCycle(date,
                                                   cycle,
                                                   description,
                                                   x_pos,
                                                   y_pos,
                                                   null,
                                                   diameter,
                                                   null);

                    return_value.Add(pc);
                }
                else if (cycle == "Inside Corner" ||
                         cycle == "Outside Corner")
                {
                    i++;
                    var x_pos = lines[i];
                    i++;
                    var y_pos = lines[i];

                    ProbeCycle pc = new ProbeCycle(date,
                                                   cycle,
                                                   description,
                                                   x_pos,
                                                   y_pos,
                                                   null,
                                                   null,
                                                   null);

                    return_value.Add(pc);
                }
                else if (cycle == "Single Axis Probe")
                {
                    i++;
                    var x_pos = lines[i];
                    i++;
                    var y_pos = lines[i];
                    i++;
                    var z_pos = lines[i];

                    ProbeCycle pc = new ProbeCycle(date,
                                                   cycle,
                                                   description,
                                                   x_pos,
                                                   y_pos,
                                                   z_pos,
                                                   null,
                                                   null);

                    return_value.Add(pc);
                }
                else if (cycle.Contains("Found angle"))
                {
                    var ang = lines[i].Split()[2];

                    ProbeCycle pc = new ProbeCycle(date,
                                                   cycle,
                                                   description,
                                                   null,
                                                   null,
                                                   null,
                                                   null,
                                                   ang);

                    return_value.Add(pc);
                }
            }
        }

        return return_value;
    }

    /// <summary>
    /// Ctrl+Q closes the window, and the closing handler then saves the list.
    /// </summary>
    private void HandleCtrlQ(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Q &&
           (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Asks for confirmation only when the Delete key is pressed with at least one row selected.
    /// </summary>
    private void HandleDel(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == Key.Delete && 
            DataGridProbeCycles.SelectedItems.Count > 0)
        {
            m_showing_msg_box = true;
            var result = System.Windows.MessageBox.Show(
                         "Are you sure you want to delete the row(s)?",
                         "Are you sure?",
                         MessageBoxButton.YesNo,
                         MessageBoxImage.Question);
            m_showing_msg_box = false;

            // Yes, and OK, leave e.Handled false so the key continues to the grid. Every other
            // result marks it handled, so the rows stay.
            switch (result)
            {
                case MessageBoxResult.OK:
                    break;
                case MessageBoxResult.Yes:
                    break;
                case MessageBoxResult.No:
                    e.Handled = true;
                    break;
                case MessageBoxResult.Cancel:
                    e.Handled = true;
                    break;
                case MessageBoxResult.None:
                    e.Handled = true;
                    break;
                default:
                    e.Handled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Writes one record as the exact inverse of LoadProbeCycles. The two must stay in step line
    /// for line. An angle record writes only the four common lines, because its angle is recovered
    /// from the cycle text. The trailing blank line is a separator that the loader skips.
    /// </summary>
    private void PrintCycle(ProbeCycle pc, StreamWriter stream_writer)
    {
        stream_writer.WriteLine("New Probe Cycle");
        stream_writer.WriteLine(pc.Description);
        // Written in the current culture's format, which is what Convert.ToDateTime expects when
        // the file is read back.
        stream_writer.WriteLine(pc.Date.ToString());
        stream_writer.WriteLine(pc.Cycle);

        if (pc.Cycle == "Center of Bore" ||
            pc.Cycle == "Center of Boss" ||
            pc.Cycle == "Center of Slot" ||
            pc.Cycle == "Center of Web")
        {
            stream_writer.WriteLine(pc.XPos);
            stream_writer.WriteLine(pc.YPos);
            stream_writer.WriteLine(pc.Diameter);

        }
        else if (pc.Cycle == "Inside Corner" ||
                 pc.Cycle == "Outside Corner")
        {
            stream_writer.WriteLine(pc.XPos);
            stream_writer.WriteLine(pc.YPos);
        }
        else if (pc.Cycle == "Single Axis Probe")
        {
            stream_writer.WriteLine(pc.XPos);
            stream_writer.WriteLine(pc.YPos);
            stream_writer.WriteLine(pc.ZPos);
        }

        stream_writer.WriteLine();
    }

    /// <summary>
    /// Keeps the file's first line, whatever it is, as a header, followed by a blank line and then
    /// every record in the bound list.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        m_is_closing = true;

        // The file must be read before the StreamWriter is opened, because opening it with this
        // constructor truncates the file.
        var lines = File.ReadAllLines(probe_cycles_history_file_path);
        var header = lines.Length > 0 ? lines[0] : "";

        var file = new StreamWriter(probe_cycles_history_file_path);
        file.WriteLine(header);
        file.WriteLine();

        // Each item is cast to ProbeCycle, so the bound source must hold only ProbeCycle objects.
        foreach (ProbeCycle pc in DataGridProbeCycles.ItemsSource){
         PrintCycle(pc, file);
        }

        file.Close();
    }

    /// <summary>
    /// Copies the string last built by UpdateLabelStringValue to the clipboard.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        System.Windows.Clipboard.SetText(LabelStringValue.Content.ToString());
    }

    /// <summary>
    /// Returns without changing the label when nothing is selected. Each enabled, checked field is
    /// appended with a trailing space, and coordinates get an axis letter. For example, X "1.5" and
    /// Y "2.0" with diameter unchecked give "X1.5 Y2.0 ". Diameter and angle are appended with no
    /// prefix.
    /// </summary>
    private void UpdateLabelStringValue(ProbeCycle pc)
    {
        if (pc == null)
        {
            return;
        }

        var str_value = new StringBuilder();

        if (pc.Cycle == "Center of Bore" ||
            pc.Cycle == "Center of Boss" ||
            pc.Cycle == "Center of Slot" ||
            pc.Cycle == "Center of Web")
        {

            if (CheckBoxXPos.IsChecked == true)
            {
                str_value.Append("X");
                str_value.Append(pc.XPos);
                str_value.Append(" ");
            }

            if (CheckBoxYPos.IsChecked == true)
            {
                str_value.Append("Y");
                str_value.Append(pc.YPos);
                str_value.Append(" ");
            }

            if (CheckBoxDiameter.IsChecked == true)
            {
                str_value.Append(pc.Diameter);
                str_value.Append(" ");
            }
        }
        else if (pc.Cycle == "Inside Corner" ||
                 pc.Cycle == "Outside Corner")
        {
            if (CheckBoxXPos.IsChecked == true)
            {
                str_value.Append("X");
                str_value.Append(pc.XPos);
                str_value.Append(" ");
            }

            if (CheckBoxYPos.IsChecked == true)
            {
                str_value.Append("Y");
                str_value.Append(pc.YPos);
                str_value.Append(" ");
            }
        }
        else if (pc.Cycle == "Single Axis Probe")
        {
            if (CheckBoxXPos.IsChecked == true)
            {
                str_value.Append("X");
                str_value.Append(pc.XPos);
                str_value.Append(" ");
            }

            if (CheckBoxYPos.IsChecked == true)
            {
                str_value.Append("Y");
                str_value.Append(pc.YPos);
                str_value.Append(" ");
            }

            if (CheckBoxZPos.IsChecked == true)
            {
                str_value.Append("Z");
                str_value.Append(pc.ZPos);
                str_value.Append(" ");
            }
        }
        else if (pc.Cycle.Contains("Found angle"))
        {
            if (CheckBoxAngle.IsChecked == true)
            {
                str_value.Append(pc.Angle);
                str_value.Append(" ");
            }
        }

        LabelStringValue.Content = str_value.ToString();
    }

    /// <summary>
    /// With several rows selected, every checkbox is disabled and unchecked and the label is
    /// cleared. With one row selected, the boxes are enabled and given default checks for that
    /// cycle kind, and the label is rebuilt. An unrecognised kind leaves everything as it was.
    /// </summary>
    private void DataGridProbeCycles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // Deactivate everything
        if (DataGridProbeCycles.SelectedItems.Count > 1)
        {
            CheckBoxXPos.IsEnabled        = false;
            CheckBoxXPos.IsChecked        = false;
            CheckBoxYPos.IsEnabled        = false;
            CheckBoxYPos.IsChecked        = false;
            CheckBoxZPos.IsEnabled        = false;
            CheckBoxZPos.IsChecked        = false;
            CheckBoxAngle.IsEnabled       = false;
            CheckBoxAngle.IsChecked       = false;
            CheckBoxDiameter.IsEnabled    = false;
            CheckBoxDiameter.IsChecked    = false;
            LabelStringValue.Content      = "";
        }
        else
        {
            var probe_cycle = (ProbeCycle)DataGridProbeCycles.SelectedItem;

            // SelectedItem is null when the selection becomes empty, for example after a delete.
            // The boxes and label then keep their previous state.
            if (probe_cycle == null) return;

            if (probe_cycle.Cycle == "Center of Bore" ||
                probe_cycle.Cycle == "Center of Boss" ||
                probe_cycle.Cycle == "Center of Slot" ||
                probe_cycle.Cycle == "Center of Web")
            {
                CheckBoxXPos.IsEnabled        = true;
                CheckBoxXPos.IsChecked        = true;
                CheckBoxYPos.IsEnabled        = true;
                CheckBoxYPos.IsChecked        = true;
                CheckBoxZPos.IsEnabled        = false;
                CheckBoxZPos.IsChecked        = false;
                CheckBoxAngle.IsEnabled       = false;
                CheckBoxAngle.IsChecked       = false;
                CheckBoxDiameter.IsEnabled    = true;
                // Diameter is available for centre cycles but starts unchecked, so the default
                // string holds only X and Y.
                CheckBoxDiameter.IsChecked    = false;

                UpdateLabelStringValue(probe_cycle);
            }
            else if (probe_cycle.Cycle == "Inside Corner" ||
                     probe_cycle.Cycle == "Outside Corner")
            {
                CheckBoxXPos.IsEnabled        = true;
                CheckBoxXPos.IsChecked        = true;
                CheckBoxYPos.IsEnabled        = true;
                CheckBoxYPos.IsChecked        = true;
                CheckBoxZPos.IsEnabled        = false;
                CheckBoxZPos.IsChecked        = false;
                CheckBoxAngle.IsEnabled       = false;
                CheckBoxAngle.IsChecked       = false;
                CheckBoxDiameter.IsEnabled    = false;
                CheckBoxDiameter.IsChecked    = false;

                UpdateLabelStringValue(probe_cycle);
            }
            else if (probe_cycle.Cycle == "Single Axis Probe")
            {
                CheckBoxXPos.IsEnabled        = true;
                CheckBoxXPos.IsChecked        = true;
                CheckBoxYPos.IsEnabled        = true;
                CheckBoxYPos.IsChecked        = true;
                CheckBoxZPos.IsEnabled        = true;
                CheckBoxZPos.IsChecked        = true;
                CheckBoxAngle.IsEnabled       = false;
                CheckBoxAngle.IsChecked       = false;
                CheckBoxDiameter.IsEnabled    = false;
                CheckBoxDiameter.IsChecked    = false;
                
                UpdateLabelStringValue(probe_cycle);
            }
            else if (probe_cycle.Cycle.Contains("Found angle"))
            {
                CheckBoxXPos.IsEnabled        = false;
                CheckBoxXPos.IsChecked        = false;
                CheckBoxYPos.IsEnabled        = false;
                CheckBoxYPos.IsChecked        = false;
                CheckBoxZPos.IsEnabled        = false;
                CheckBoxZPos.IsChecked        = false;
                CheckBoxAngle.IsEnabled       = true;
                CheckBoxAngle.IsChecked       = true;
                CheckBoxDiameter.IsEnabled    = false;
                CheckBoxDiameter.IsChecked    = false;

                UpdateLabelStringValue(probe_cycle);
            }
        }
    }

    /// <summary>
    /// Rebuilds the label from the current check states. A null selection is handled inside
    /// UpdateLabelStringValue.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        var probe_cycle = (ProbeCycle)DataGridProbeCycles.SelectedItem;
        UpdateLabelStringValue(probe_cycle);
    }

    /// <summary>
    /// The window closes whenever it loses focus, which also triggers the save. The two flags skip
    /// this while a close is already under way or while the confirmation dialog holds focus.
    /// </summary>
    private void Window_LostFocus(object sender, EventArgs e)
    {
        if (m_is_closing || m_showing_msg_box)
        {
            return;
        }

        Close();
    }
}
}
