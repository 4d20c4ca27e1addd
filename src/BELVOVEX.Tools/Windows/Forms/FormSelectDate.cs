/*
 * Calendar dialog of DateTextBox: the caller seeds monthCalendar and reads SelectionStart after
 * OK. OK and Cancel close the dialog with the matching DialogResult.
 */
using System.Windows.Forms;

namespace BELVOVEX.Tools.Windows.Forms
{
    public partial class FormSelectDate : Form
    {
        public FormSelectDate()
        {
            InitializeComponent();
        }
    }
}
