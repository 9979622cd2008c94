// Stand-ins for two outside WinForms controls: the SecurePasswordTextBox password box and
// wyDay's SplitButton, with the members the program uses.
using System.Security;
using System.Windows.Forms;

namespace SecurePasswordTextBox
{
    /// <summary>
    /// A password box that keeps what is typed in SecureText and shows only password characters.
    /// </summary>
    public class SecureTextBox : TextBox
    {
        public SecureTextBox()
        {
            PasswordChar = '*';
        }

        public SecureString SecureText { get; set; } = new SecureString();

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == '\b')
            {
                if (SecureText.Length > 0)
                    SecureText.RemoveAt(SecureText.Length - 1);
            }
            else if (!char.IsControl(e.KeyChar))
            {
                SecureText.AppendChar(e.KeyChar);
            }
            base.OnKeyPress(e);
        }
    }
}

namespace wyDay.Controls
{
    /// <summary>
    /// A button that carries a drop-down menu for its split part.
    /// </summary>
    public class SplitButton : Button
    {
        public ContextMenuStrip SplitMenuStrip { get; set; }
    }
}
