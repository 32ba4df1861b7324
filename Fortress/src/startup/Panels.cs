using System.Drawing;
using System.Windows.Forms;

namespace Fortress.startup
{
    /// <summary>
    /// A panel of the first-run dialog, sized to sit above its buttons: a text, then rows of a
    /// label and a masked box.
    /// </summary>
    public class StartupPanel : Panel
    {
        public StartupPanel(string stText)
        {
            Label xTextLabel = new Label();
            xTextLabel.Location = new Point(10, 10);
            xTextLabel.Size = new Size(340, 45);
            xTextLabel.Text = stText;
            Controls.Add(xTextLabel);
            BorderStyle = BorderStyle.FixedSingle;
            Location = new Point(12, 12);
            Size = new Size(361, 140);
        }

        protected TextBox addTextBox(string stLabel, int iTop)
        {
            Label xLabel = new Label();
            TextBox xTextBox = new TextBox();
            xLabel.Location = new Point(10, iTop + 3);
            xLabel.Size = new Size(120, 20);
            xLabel.Text = stLabel;
            xTextBox.Location = new Point(135, iTop);
            xTextBox.Size = new Size(200, 20);
            xTextBox.MaxLength = 255;
            xTextBox.UseSystemPasswordChar = true;
            Controls.Add(xLabel);
            Controls.Add(xTextBox);
            return xTextBox;
        }
    }

    /// <summary>
    /// Panel 0: the application password and its confirmation.
    /// </summary>
    public class PasswordPanel : StartupPanel
    {
        private TextBox PasswordTextBox;
        private TextBox ConfirmPasswordTextBox;

        public PasswordPanel() : base("Welcome to Fortress. Choose the password that will be asked for each time the application starts.")
        {
            PasswordTextBox = addTextBox("Enter Password", 60);
            ConfirmPasswordTextBox = addTextBox("Confirm Password", 95);
        }

        /// <summary>
        /// True when the password is not empty and both boxes match; otherwise the box at fault
        /// turns red, as in SetPasswordForm.
        /// </summary>
        public bool checkPwd()
        {
            bool bOk = false;
            if (PasswordTextBox.Text.Length == 0)
            {
                PasswordTextBox.BackColor = Color.Red;
                ConfirmPasswordTextBox.BackColor = Color.White;
            }
            else if (PasswordTextBox.Text.CompareTo(ConfirmPasswordTextBox.Text) != 0)
            {
                PasswordTextBox.BackColor = Color.White;
                ConfirmPasswordTextBox.BackColor = Color.Red;
            }
            else
            {
                PasswordTextBox.BackColor = Color.White;
                ConfirmPasswordTextBox.BackColor = Color.White;
                bOk = true;
            }
            return bOk;
        }

        public string getAppPwd()
        {
            return PasswordTextBox.Text;
        }
    }

    /// <summary>
    /// Panel 1: the local key.
    /// </summary>
    public class LocalKeyPanel : StartupPanel
    {
        private TextBox LocalKeyTextBox;

        public LocalKeyPanel() : base("Choose the local key, which encrypts the files that only you will open.")
        {
            LocalKeyTextBox = addTextBox("Local Key", 60);
        }

        public string getLocalKey()
        {
            return LocalKeyTextBox.Text;
        }
    }

    /// <summary>
    /// Panel 2: the public key.
    /// </summary>
    public class PublicKeyPanel : StartupPanel
    {
        private TextBox PublicKeyTextBox;

        public PublicKeyPanel() : base("Choose the public key, which encrypts the files that you share with others who hold it.")
        {
            PublicKeyTextBox = addTextBox("Public Key", 60);
        }

        public string getPublicKey()
        {
            return PublicKeyTextBox.Text;
        }
    }
}
