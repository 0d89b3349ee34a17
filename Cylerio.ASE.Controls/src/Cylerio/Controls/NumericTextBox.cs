using System;
using System.Globalization;
using System.Windows.Forms;

namespace Cylerio.Controls
{
    /// <summary>
    /// A TextBox for whole numbers: it takes digits, and the decimal separator, group separator,
    /// negative sign and space of the current culture only where its Allow* properties let it.
    /// With UseNullableValues an empty text is no value.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        public bool AllowDecimalSeparator { get; set; }

        public bool AllowGroupSeparator { get; set; }

        public bool AllowNegativeSign { get; set; }

        public bool AllowSpace { get; set; }

        public bool UseNullableValues { get; set; }

        /// <summary>The number in the text, 0 when there is none.</summary>
        public int IntValue
        {
            get { return NullableIntValue ?? 0; }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public int? NullableIntValue
        {
            get
            {
                int value;
                return int.TryParse(Text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value) ? value : (int?)null;
            }
            set { Text = value?.ToString(CultureInfo.CurrentCulture) ?? (UseNullableValues ? string.Empty : "0"); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            var format = CultureInfo.CurrentCulture.NumberFormat;
            var key = e.KeyChar.ToString();
            var allowed = char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar)
                          || (AllowDecimalSeparator && key == format.NumberDecimalSeparator)
                          || (AllowGroupSeparator && key == format.NumberGroupSeparator)
                          || (AllowNegativeSign && key == format.NegativeSign)
                          || (AllowSpace && e.KeyChar == ' ');
            e.Handled = e.Handled || !allowed;
        }
    }
}
