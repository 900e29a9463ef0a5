/*
 * An IPv4 address box: four fields of 0 to 255 typed as dotted text. Text is empty until something
 * is typed; each change raises FieldChangedEvent with the field the caret is in and that field's text.
 */
using System;
using System.Windows.Forms;

namespace CyviVia.WinForms.Control.IPAddressControlLib
{
    public delegate void FieldChangedHandler(int field, string text);

    public class IPAddressControl : TextBox
    {
        public event FieldChangedHandler FieldChangedEvent;

        public IPAddressControl()
        {
            MaxLength = 15;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Digits, dots and editing keys only.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (FieldChangedEvent != null)
            {
                string before = Text.Substring(0, Math.Min(SelectionStart, Text.Length));
                int field = before.Split('.').Length - 1;
                string[] fields = Text.Split('.');
                FieldChangedEvent(field, field < fields.Length ? fields[field] : string.Empty);
            }
        }
    }
}
