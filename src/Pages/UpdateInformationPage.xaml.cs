namespace FenraLia.Pages
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for UpdateInformationPage.xaml
  /// </summary>
  public partial class UpdateInformationPage : Page
  {
    public UpdateInformationPage()
    {
      // InitializeComponent builds the text, combo box and instance info box.
      this.InitializeComponent();
    }
  }
}
