using System.Linq;
using System.Windows.Navigation;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for ReadyToInstall.xaml
    /// </summary>
    public partial class ReadyToInstall : PageFunction<string>
    {
        /// <summary>
        /// The page is made once the earlier pages' values are stored, so the summary lists them,
        /// each under the resource text its description names.
        /// </summary>
        public ReadyToInstall()
        {
            InitializeComponent();
            this.firstColumn.Header = ResourcesUtil.GetResourceValue("ReadyToInstall_GridFirstColumnHeader");
            this.secondColumn.Header = ResourcesUtil.GetResourceValue("ReadyToInstall_GridSecondColumnHeader");
            this.summary.ItemsSource = RuntimeParameters.DescriptionTable.ToDictionary(
                parameter => ResourcesUtil.GetResourceValue(parameter.Key) ?? parameter.Key,
                parameter => parameter.Value.ToString());
        }
    }
}
