/*
 * Loads the agreement text from the page's resource into the rich text box and lets the user print
 * that same document.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using FenraLia.Utils;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for LicenseAgreement.xaml
    /// </summary>
    public partial class LicenseAgreement : PageFunction<bool>
    {
        public LicenseAgreement()
        {
            InitializeComponent();
            // RichTextBox.Document can't be bound, so the shipped agreement is set here.
            this.document.Document = ((ResourceTextProvider)this.Resources["agreement"]).FlowDocument;
        }

        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            var printDialog = new PrintDialog();
            // Printing runs only on a true result; cancelling gives false or null, so nothing is
            // printed.
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintDocument(((IDocumentPaginatorSource)this.document.Document).DocumentPaginator, this.Title);
            }
        }
    }
}
