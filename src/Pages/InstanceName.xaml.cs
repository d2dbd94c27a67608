/*
 * Code-behind whose constructor only loads the page's markup; the page returns a string result.
 */
using System.Windows.Navigation;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for InstanceName.xaml
    /// </summary>
    public partial class InstanceName : PageFunction<string>
    {
        public InstanceName()
        {
            InitializeComponent();
        }
    }
}
