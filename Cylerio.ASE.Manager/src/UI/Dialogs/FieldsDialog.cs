/*
 * Lays out a two-column table of label and control rows above an OK and Cancel strip. Subclasses
 * call AddField in order to append rows, and they use GetDouble and SetDouble to move nullable
 * numbers through text boxes in the invariant culture. InputEmailSmsDialog builds six rows this
 * way and exposes each box as a property. Its DialogType switches the address label and the title
 * between e-mail and SMS wording.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI
{
    /// <summary>
    /// A dialog of labelled fields with OK and Cancel: the base of the manager's add and edit
    /// dialogs.
    /// </summary>
    public class FieldsDialog : Form
    {
        /// <summary>
        /// With two columns, each AddField call fills one row: the label on the left, then its
        /// control. Adding a control without a label would shift every later pair by one cell.
        /// </summary>
        private readonly TableLayoutPanel _fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };

        public FieldsDialog()
        {
            // Right-to-left flow puts the first-added Cancel button at the right edge, with OK to
            // its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOk);
            // The Fill table is added before the Bottom strip, so the strip is docked first and
            // the table takes the remaining space.
            Controls.Add(_fields);
            Controls.Add(buttons);
            // Enter presses OK and Escape presses Cancel; each button's DialogResult closes a
            // modal dialog with that result.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            StartPosition = FormStartPosition.CenterParent;
            Width = 420;
            Height = 300;
        }

        protected T AddField<T>(Label label, T control) where T : Control
        {
            // Dock Fill stretches the control across its table cell.
            control.Dock = DockStyle.Fill;
            _fields.Controls.Add(label);
            _fields.Controls.Add(control);
            return control;
        }

        protected T AddField<T>(string label, T control) where T : Control => AddField(new Label { Text = label, AutoSize = true }, control);

        protected TextBox AddField(string label) => AddField(label, new TextBox());

        /// <summary>A number in the invariant form, or null for an empty box.</summary>
        protected static double? GetDouble(TextBox textBox) =>
            string.IsNullOrWhiteSpace(textBox.Text) ? (double?)null : double.Parse(textBox.Text, CultureInfo.InvariantCulture);

        /// <summary>
        /// A null value clears the box, which GetDouble reads back as null. A value such as 12.5 is
        /// written as "12.5" and reads back as the same number.
        /// </summary>
        protected static void SetDouble(TextBox textBox, double? value) =>
            textBox.Text = value?.ToString(CultureInfo.InvariantCulture) ?? "";
    }

    /// <summary>Asks for an e-mail address or a phone number, with its description, position and language.</summary>
    public class InputEmailSmsDialog : FieldsDialog
    {
        private readonly Label _labelAddress;
        private readonly TextBox _address;
        private readonly TextBox _description;
        private readonly TextBox _latitude;
        private readonly TextBox _longitude;
        private readonly TextBox _countryCode;
        private readonly TextBox _languageCode;
        private DialogType _dialogType;

        public InputEmailSmsDialog()
        {
            _labelAddress = new Label { Text = "E-mail address", AutoSize = true };
            // The address label is kept in a field so that DialogType can change its text later.
            // Until then, the label and the title use the e-mail wording.
            _address = AddField(_labelAddress, new TextBox());
            _description = AddField("Description");
            _latitude = AddField("Latitude");
            _longitude = AddField("Longitude");
            _countryCode = AddField("Country code");
            _languageCode = AddField("Language code");
            Text = "E-mail";
        }

        public DialogType DialogType
        {
            get { return _dialogType; }
            set
            {
                _dialogType = value;
                // Any value other than Sms gives the e-mail wording.
                _labelAddress.Text = value == DialogType.Sms ? "Phone number" : "E-mail address";
                Text = value == DialogType.Sms ? "Sms" : "E-mail";
            }
        }

        public string EmailAddressPhoneNumberText { get { return _address.Text; } set { _address.Text = value; } }
        public string Description { get { return _description.Text; } set { _description.Text = value; } }
        /// <summary>
        /// Each read parses the box again. Text such as "12.5" gives 12.5, an empty or blank box
        /// gives null, and text that is not a number throws FormatException.
        /// </summary>
        public double? Latitude { get { return GetDouble(_latitude); } set { SetDouble(_latitude, value); } }
        public double? Longitude { get { return GetDouble(_longitude); } set { SetDouble(_longitude, value); } }
        public string CountryCode { get { return _countryCode.Text; } set { _countryCode.Text = value; } }
        public string LanguageCode { get { return _languageCode.Text; } set { _languageCode.Text = value; } }
    }
}
