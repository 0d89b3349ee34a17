/*
 * Shows a fixed-size dialog, centred on its parent, with one text box, an optional production
 * check box, and OK and Cancel buttons. The caller fills and reads InputText around ShowDialog and
 * reads IsForProduction afterwards.
 */
using System.Windows.Forms;

namespace Cylerio.ASE.Controls
{
    /// <summary>
    /// Asks for one line of text (a certificate password, a push payload); with the production
    /// choice, also whether it is for production.
    /// </summary>
    public class InputDialog : Form
    {
        private readonly TextBox _textBox = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox _checkBoxProduction = new CheckBox { Dock = DockStyle.Top, Text = "For production" };

        public InputDialog(bool isProductionChoiceVisible = false)
        {
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The check box stays hidden unless the constructor argument asks for it, and while
            // hidden the user cannot tick it.
            _checkBoxProduction.Visible = isProductionChoiceVisible;
            Controls.Add(_checkBoxProduction);
            Controls.Add(_textBox);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            // Enter clicks OK and Esc clicks Cancel. Each button's DialogResult then closes a
            // modal dialog with that result.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 110);
        }

        public string InputText
        {
            get { return _textBox.Text; }
            set { _textBox.Text = value; }
        }

        /// <summary>
        /// This is false whenever the check box's Visible reads false, whatever its Checked state.
        /// </summary>
        public bool IsForProduction => _checkBoxProduction.Visible && _checkBoxProduction.Checked;
    }
}
