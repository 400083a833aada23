using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Wizard.Pages.Views;

namespace Wizard
{
  /// <summary>
  /// Shows the wizard pages in MainWindow.FrameMain. Each visit builds the page afresh from Data,
  /// and the page being left first stores its edits in Data, so Save finds every page's edits.
  /// </summary>
  internal class Navigator
  {
    private const string LabelPrefix = "Label";

    private readonly MainWindow mainWindow;

    private readonly Dictionary<PageType, Func<Page>> pageFactory = new Dictionary<PageType, Func<Page>>();

    private Page currentPage;

    private Page updatePage;

    public Navigator(MainWindow mainWindow)
    {
      this.mainWindow = mainWindow;
      // Pages MainWindow shows itself (Saving, Welcome after a save) become current as well.
      mainWindow.FrameMain.Navigated += (sender, e) => currentPage = e.Content as Page;
      currentPage = new Welcome();
      mainWindow.FrameMain.Navigate(currentPage);
    }

    /// <summary>
    /// The page shown alone when the board needs its firmware updated.
    /// </summary>
    public Page UpdatePage => updatePage ?? (updatePage = new Update());

    public void LoadDataForPageFactory(Data data)
    {
      pageFactory[PageType.AxisHoming] = () => new AxisHoming(data);
      pageFactory[PageType.ToolTouchOff] = () => new ToolTouchOff(data);
    }

    public void Navigate(PageType pageType)
    {
      Func<Page> createPage;
      if (!pageFactory.TryGetValue(pageType, out createPage)) return;

      SaveCurrentPage();
      currentPage = createPage();
      mainWindow.FrameMain.Navigate(currentPage);
    }

    /// <summary>
    /// A navigation label is named "Label" + the PageType member it opens; labels of other pages
    /// do nothing.
    /// </summary>
    public void Navigate(Label label)
    {
      PageType pageType;
      if (label.Name.StartsWith(LabelPrefix)
          && Enum.TryParse(label.Name.Substring(LabelPrefix.Length), out pageType)
          && Enum.IsDefined(typeof(PageType), pageType))
      {
        Navigate(pageType);
      }
    }

    public void SaveCurrentPage()
    {
      (currentPage as IWizardPage)?.Save();
    }

    public void RefreshCurrentPage()
    {
      (currentPage as IWizardPage)?.Refresh();
    }
  }
}
