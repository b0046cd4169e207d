using System.Windows.Controls;

namespace MeldaLor.UserInterface
{
  /// <summary>
  /// Collect the page and corresponding selector in one class.
  /// </summary>
  public class UiPage
  {
    /// <summary>
    /// Both references are fixed at construction, so a selector stays paired with the same page for
    /// the life of this object.
    /// </summary>
    private readonly TreeViewItem _selector;
    private readonly BasePage _page;

    /// <summary>
    /// Gets the selector of this page in the left column.
    /// </summary>
    /// <value>The selector item.</value>
    public TreeViewItem Selector
    {
      get { return _selector; }
    }

    /// <summary>
    /// Gets the content of the page.
    /// </summary>
    /// <value>The page.</value>
    public BasePage Page
    {
      get { return _page; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UiPage" /> class.
    /// </summary>
    /// <param name="selector">The selector.</param>
    /// <param name="page">The content of the page.</param>
    public UiPage(TreeViewItem selector, BasePage page)
    {
      // Neither argument is checked, so a null is stored as given.
      _selector = selector;
      _page = page;
    }
  }
}
