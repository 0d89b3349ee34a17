using System.Windows.Forms;

namespace Cylerio.Controls
{
    /// <summary>
    /// A small window with a progress bar and a Cancel button, shown while work runs.
    /// </summary>
    public class ProgressDialog : Form
    {
        public ProgressDialog()
        {
            ProgressBar = new ProgressBar { Dock = DockStyle.Top };
            ButtonCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            Controls.Add(ProgressBar);
            Controls.Add(ButtonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ClientSize = new System.Drawing.Size(300, 60);
        }

        public ProgressBar ProgressBar { get; }

        public Button ButtonCancel { get; }
    }
}
