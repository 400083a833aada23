/*
 * Holds the Alt+P flag and the mill and lathe visibilities, and derives the two combined label
 * visibilities from them on demand. Each setter raises PropertyChanged for its own property and
 * for every derived property that reads the changed field; without that, bound labels would keep a
 * stale combined value.
 */
using System.ComponentModel;
using System.Windows;

namespace Wizard
{
  /// <summary>
  /// Binding source for the parameter-number labels. ParameterVisibility follows Alt+P;
  /// MillParmVisibility and LatheParmVisibility show a label only when both it and the machine
  /// part are visible.
  /// </summary>
  public class ParmVisibility : INotifyPropertyChanged
  {
    /// <summary>
    /// Labels start hidden while both machine parts start visible, so MillParmVisibility and
    /// LatheParmVisibility both begin Collapsed.
    /// </summary>
    private Visibility parameterVisibility = Visibility.Collapsed;
    private Visibility millVisibility = Visibility.Visible;
    private Visibility latheVisibility = Visibility.Visible;

    public event PropertyChangedEventHandler PropertyChanged;

    public Visibility ParameterVisibility
    {
      get { return parameterVisibility; }
      set
      {
        parameterVisibility = value;
        OnPropertyChanged(nameof(ParameterVisibility));
        // Both derived values read parameterVisibility, so both are re-announced here, while each
        // part setter re-announces only its own.
        OnPropertyChanged(nameof(MillParmVisibility));
        OnPropertyChanged(nameof(LatheParmVisibility));
      }
    }

    public Visibility MillVisibility
    {
      get { return millVisibility; }
      set
      {
        millVisibility = value;
        OnPropertyChanged(nameof(MillVisibility));
        OnPropertyChanged(nameof(MillParmVisibility));
      }
    }

    public Visibility LatheVisibility
    {
      get { return latheVisibility; }
      set
      {
        latheVisibility = value;
        OnPropertyChanged(nameof(LatheVisibility));
        OnPropertyChanged(nameof(LatheParmVisibility));
      }
    }

    public Visibility MillParmVisibility => Combine(millVisibility);

    public Visibility LatheParmVisibility => Combine(latheVisibility);

    /// <summary>
    /// Only Visible on both sides gives Visible; for example, parameter Visible and part Hidden
    /// gives Collapsed, never Hidden.
    /// </summary>
    private Visibility Combine(Visibility partVisibility)
    {
      return parameterVisibility == Visibility.Visible && partVisibility == Visibility.Visible
        ? Visibility.Visible
        : Visibility.Collapsed;
    }

    private void OnPropertyChanged(string name)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
  }
}
