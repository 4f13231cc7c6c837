using System;
using System.Windows.Forms;

namespace MinoTia.Security.ResourceSecurityProperties.Forms
{
    /// <summary>
    /// Shows the progress of a save running on a background worker, with a button to cancel it.
    /// </summary>
    public partial class FrmProgress : Form
    {
        /// <summary>
        /// Raised when the user confirms the cancel question.
        /// </summary>
        public event EventHandler Canceled;

        private readonly string _cancelMessage;
        private readonly string _cancelCaption;

        public FrmProgress(int maximum, string cancelMessage, string cancelCaption, string cancelText)
        {
            InitializeComponent();
            this.prbProgress.Maximum = maximum;
            this.btnCancel.Text = cancelText;
            _cancelMessage = cancelMessage;
            _cancelCaption = cancelCaption;
        }

        public void Increment()
        {
            Increment(1);
        }

        /// <summary>
        /// Called from the worker thread, so the bar is moved on the form's thread.
        /// </summary>
        public void Increment(int value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<int>(Increment), value);
                return;
            }

            this.prbProgress.Increment(value);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, _cancelMessage, _cancelCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes
                && this.Canceled != null)
            {
                this.Canceled(this, EventArgs.Empty);
            }
        }
    }
}
