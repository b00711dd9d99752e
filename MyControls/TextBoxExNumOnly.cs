/*
 * A TextBox that rejects typed characters other than digits and control keys such as Backspace.
 */
using System.Windows.Forms;

namespace MyControls
{
    /// <summary>
    /// 只能输入数字的文本框
    /// </summary>
    public class TextBoxExNumOnly : TextBox
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                // Setting Handled keeps the character from being inserted.
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
