namespace FenraLia.Pages
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for WhatToInstallPage.xaml
  /// </summary>
  public partial class WhatToInstallPage : Page
  {
    public WhatToInstallPage()
    {     
      // InitializeComponent builds the list of install mode items from XAML.
      InitializeComponent();
    }
  }
}
