/*
 * Shows load progress: the bar's maximum is set to the expected number of steps, and each Update
 * call advances the bar one step and shows the given status text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvnoTec
{
    public partial class LoadProgressDialog : System.Windows.Forms.Form
    {
        public LoadProgressDialog(int Size)
        {
            InitializeComponent();
            StatusProgressBar.Maximum = Size;
            StatusTextBox.Text = "Ready";
        }

        public void Update(string status)
        {
            this.Refresh();
            StatusProgressBar.PerformStep();
            StatusTextBox.Text = status;
            this.Refresh();
        }
    }
}
