/*
 * Builds the main window and checks that its report combo box lists exactly the two reports, in
 * order, by their displayed text.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FIUReporting.Tests
{
    public class FrmCreateXmlTests
    {
        [Fact]
        public void MainWindowListsBothReports()
        {
            using (FrmCreateXml form = new FrmCreateXml())
            {
                // The Controls indexer finds a control by its Name among the form's direct
                // children only.
                ComboBox reports = (ComboBox)form.Controls["cmbReport"];
                Assert.Equal(new[] { "1001 - CCR (CRF)", "1002 - STR (ARF)" }, reports.Items.Cast<object>().Select(r => r.ToString()).ToArray());
            }
        }
    }
}
