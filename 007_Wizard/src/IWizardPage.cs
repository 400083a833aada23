namespace Wizard
{
  /// <summary>
  /// A page that shows and stores a part of Data.
  /// </summary>
  public interface IWizardPage
  {
    /// <summary>
    /// Fills the controls from data.
    /// </summary>
    void Load(Data data);

    /// <summary>
    /// Writes the controls back into the data given to Load.
    /// </summary>
    bool Save();

    /// <summary>
    /// Picks up MainWindow settings that changed while the page is shown.
    /// </summary>
    void Refresh();
  }
}
