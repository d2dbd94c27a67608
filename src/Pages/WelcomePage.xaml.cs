/*
 * Plain page whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace FenraLia.Pages
{
    public partial class WelcomePage : Page
    {
        public WelcomePage()
        {
            InitializeComponent();
        }
    }
}
