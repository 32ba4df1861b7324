/*
 * Lays out a fixed-width dialog whose height follows its text. The label is measured first, the OK
 * button goes below it, and the client area ends below the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Fortress.tools
{
    /// <summary>
    /// A small window that shows a text above an OK button, which closes it.
    /// </summary>
    public class MessageForm : Form
    {
        public MessageForm(string stTitle, string stText)
        {
            Label xTextLabel = new Label();
            Button xOkButton = new Button();

            xTextLabel.Location = new Point(12, 12);
            // With WordBreak and a zero proposed height, the measured text is wrapped at 360
            // pixels wide and then given 4 extra pixels of height. For example, a 360 by 60
            // measure gives a 360 by 64 label.
            xTextLabel.Size = TextRenderer.MeasureText(stText, xTextLabel.Font, new Size(360, 0), TextFormatFlags.WordBreak) + new Size(0, 4);
            xTextLabel.Text = stText;

            xOkButton.Text = "OK";
            xOkButton.Location = new Point(150, xTextLabel.Bottom + 12);
            xOkButton.Click += new EventHandler(OkButtonClick);

            // A width of 384 leaves 12-pixel margins around the 360-pixel text; the height ends 12
            // pixels below the button.
            ClientSize = new Size(384, xOkButton.Bottom + 12);
            Controls.Add(xTextLabel);
            Controls.Add(xOkButton);
            AcceptButton = xOkButton;
            // With OK as both the accept and the cancel button, Enter and Escape close the window
            // too.
            CancelButton = xOkButton;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = stTitle;
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
