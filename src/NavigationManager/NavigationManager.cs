/*
 * Runs a page-by-page wizard over a WPF NavigationService, taking page order and runtime
 * parameters from a page configuration resource parsed by PageParser. The constructor publishes
 * the parsed parameters and opens the start page. Each later page load collects that page's
 * controls into curControls, fills them from RuntimeParameters.ParametersTable and validates them
 * against Next and Install. Next and Install tell the parser the current page was passed and
 * gather curControls before asking for the next page or running actions, while Back pops a stack
 * of left pages and steps the parser back.
 */
namespace FenraLia.NavigationManager {
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Navigation;
  using Core;
  using Core.Parcers;
  using RuntimeInfo;
  using FenraLia.Core.Tools;
  using FenraLia.Pages;
  using FenraLia.Utils;

  public class NavigationManager {
    #region Private fields

    private NavigationService navigService;
    private Button nextBtn;
    private Button backBtn;
    private Button cancelBtn;
    private Button installBtn;
    private string defaultNextBtnCaption;
    private PageParser pageParser;
    /// <summary>
    /// Controls of the page last loaded, replaced on each LoadCompleted and gathered by Next, Back
    /// and Install.
    /// </summary>
    private List<object> curControls = new List<object>();
    private readonly Stack<FrameworkElement> backStack = new Stack<FrameworkElement>();

    #endregion

    public NavigationManager(NavigationService navigationService, string pageConfigFile) {
      PageParser parser = new PageParser(ResourceTextProvider.GetResourceFileText(pageConfigFile));
      RuntimeParameters.SetParameters(parser.GetParameters());
      this.navigService = navigationService;
      // Subscribed before the start page is navigated to, so its load is handled like every later
      // one.
      this.navigService.LoadCompleted += this.NavigationService_LoadCompleted;
      try {
        this.PageParser = parser;
        FrameworkElement startPage = this.PageParser.FindStartPage();
        if (startPage != null) {
          this.navigService.Navigate(startPage);
        }
      }
      catch (Exception ex) {
        RuntimeExceptions.RaiseException(this, ex);
      }
    }

    public Button NextButton {
      get {
        return this.nextBtn;
      }
      set {
        this.nextBtn = value;
        this.nextBtn.Click += this.Next_Click;
        // The caption the button has when assigned becomes the default that SetNextBtnCaption
        // falls back to and Back restores, so the button needs Content set by then.
        this.defaultNextBtnCaption = nextBtn.Content.ToString();
      }
    }

    public Button BackButton {
      get {
        return this.backBtn;
      }
      set {
        this.backBtn = value;
        // Enabled only while the back stack holds a page.
        this.backBtn.IsEnabled = this.backStack.Count > 0;
        this.backBtn.Click += this.Back_Click;
      }
    }

    public Button CancelButton {
      get {
        return this.cancelBtn;
      }
      set {
        this.cancelBtn = value;
        this.cancelBtn.Click += this.Cancel_Click;
      }
    }

    public Button InstallButton {
      get {
        return this.installBtn;
      }
      set {
        this.installBtn = value;
        this.installBtn.Click += this.Install_Click;
      }
    }

    public PageParser PageParser {
      get {
        return this.pageParser;
      }
      private set {
        this.pageParser = value;
      }
    }

    #region Private  methods

    private void Next_Click(object sender, RoutedEventArgs e) {
      try {
        FrameworkElement currentPage = this.navigService.Content as FrameworkElement;
        if (currentPage != null) {
          this.PageParser.GoForward(currentPage);
          FrameworkElementUtil.GatherPageInfo(this.curControls, false);
        }
        // Asked after GoForward, so the parser picks the page that follows the one just passed; a
        // null or unchanged page leaves navigation and the stack as they are.
        FrameworkElement nextPage = this.PageParser.GetNextPage();
        if (nextPage != null && nextPage != currentPage) {
          // Pushed only when Next reached another page, so each Back pops the page that step left.
          this.backStack.Push(currentPage);
          this.navigService.Navigate(nextPage);
        }
        // E.g. after the first Next from the start page the stack holds one page and Back becomes
        // enabled.
        this.backBtn.IsEnabled = this.backStack.Count > 0;
        this.SetNextBtnCaption(this.PageParser.NextCaption);
        // On a finish page Install replaces Next and takes focus; Back reverses this.
        if (!this.PageParser.IsFinish) return;
        SetUIControlVisibility(this.nextBtn, Visibility.Hidden);
        SetUIControlVisibility(this.installBtn, Visibility.Visible);
        this.SetUIControlFocus(this.installBtn);
      }
      catch (Exception ex) {
        RuntimeExceptions.RaiseException(this, ex);
      }
    }

    private void SetNextBtnCaption(string caption) {
      // A null or empty caption falls back to the caption captured in the NextButton setter.
      this.nextBtn.Content = !string.IsNullOrEmpty(caption) ? caption : this.defaultNextBtnCaption;
    }

    private void ResetNextBtnCaption() {
      this.nextBtn.Content = this.defaultNextBtnCaption;
    }

    private void Back_Click(object sender, RoutedEventArgs e) {
      if (this.backStack.Count > 0) {
        FrameworkElement previousPage = this.backStack.Pop();
        this.navigService.Navigate(previousPage);
        // The parser is stepped back once for each page popped.
        this.PageParser.GoBack();
        FrameworkElement currentPage = this.navigService.Content as FrameworkElement;
        // Gathers with its second argument true, where Next and Install pass false.
        if (currentPage != null) FrameworkElementUtil.GatherPageInfo(this.curControls, true);
        // A page reached by Back gets the default caption and a visible Next, whatever the parser
        // set for it.
        this.ResetNextBtnCaption();
        this.backBtn.IsEnabled = this.backStack.Count > 0;
        SetUIControlVisibility(this.installBtn, Visibility.Hidden);
        SetUIControlVisibility(this.nextBtn, Visibility.Visible);
      }
    }

    private void Install_Click(object sender, RoutedEventArgs e) {
      FrameworkElement currentPage = this.navigService.Content as FrameworkElement;
      if (currentPage != null) {
        this.PageParser.GoForward(currentPage);
        FrameworkElementUtil.GatherPageInfo(this.curControls, false);
      }
      // Runs the parser's current actions after the last page's values are gathered.
      this.PageParser.PerformCurrentActions();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e) {}

    private void NavigationService_LoadCompleted(object sender, NavigationEventArgs e) {
      FrameworkElement currentPage = this.navigService.Content as FrameworkElement;
      if (currentPage != null) {
        this.curControls = Core.Tools.ControlTool.ControlParser.GetPageControlsAndResources(currentPage);
        FrameworkElementUtil.FillFieldsNextPage(this.curControls, RuntimeParameters.ParametersTable);
        ValidationUtil.Validate(this.curControls, this.nextBtn);
        // Install, shown on a finish page, follows the same rules.
        ValidationUtil.Validate(this.curControls, this.installBtn);
      }
    }

    /// <summary>
    /// An unassigned button is skipped.
    /// </summary>
    private static void SetUIControlVisibility(UIElement control, Visibility value) {
      if (control != null) {
        control.Visibility = value;
      }
    }

    private void SetUIControlFocus(UIElement control) {
      if (control != null) {
        control.Focus();
      }
    }

    #endregion
  }
}
