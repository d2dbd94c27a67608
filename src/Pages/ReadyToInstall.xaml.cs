using System.Windows.Navigation;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for ReadyToInstall.xaml
    /// </summary>
    public partial class ReadyToInstall : PageFunction<string>
    {
        /// <summary>
        /// Its XAML names no controls, so this only builds the empty Grid.
        /// </summary>
        public ReadyToInstall()
        {
            InitializeComponent();
        }
    }
}
