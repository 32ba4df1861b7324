/*
 * A modal wizard form that hosts a password panel, a local-key panel and a public-key panel, shows
 * one at a time, and exposes what was typed into each. Next and Back move the current panel number
 * between the start panel and the highest panel. Each move redraws the visible panel and resets
 * which buttons are enabled. OK and Cancel close the dialog with their DialogResult, and the
 * caller checks the password after OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Fortress.tools;

namespace Fortress.startup
{
    public class startupform : Form
    {
        /// <summary>
        /// This is the panel number now shown, and Back never takes it below miStartPanel.
        /// </summary>
        private int miVisiblePanel;
        private IContainer components;
        private Button BackBtn;
        private Button CnlBtn;
        private Button NextButton;
        private Button OKBtn;
        private int miStartPanel = -1;
        /// <summary>
        /// When this is 0, Next is also disabled on panel 1, so the wizard ends there.
        /// </summary>
        private int miAppType = 1;
        private PasswordPanel passwordPanel = new PasswordPanel();
        private LocalKeyPanel localKeyPanel = new LocalKeyPanel();
        private PublicKeyPanel publicKeyPanel = new PublicKeyPanel();
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="iStartPanel"></param>
        public startupform(int iStartPanel,int iAppType)
        {
            miVisiblePanel = iStartPanel;
            miStartPanel = iStartPanel;
            miAppType = iAppType;
            // The buttons must exist before ghostButtons sets their Enabled state, and the panels
            // must be added before displayPanel chooses one.
            InitializeComponent();
            addPanels();
            displayPanel();
            ghostButtons();
        }

        /// <summary>
        /// Check the password is as requested.
        /// </summary>
        /// <returns></returns>
        public bool checkPwd()
        {
            // StartUp.showForm calls this after OK to decide whether to accept the dialog.
            return passwordPanel.checkPwd();
        }

        /// <summary>
        /// Returns the password typed in.
        /// </summary>
        /// <returns></returns>
        public string getPassword()
        {
            return passwordPanel.getAppPwd();
        }

        /// <summary>
        /// Returns the local key typed in.
        /// </summary>
        /// <returns></returns>
        public string getKeyLocal()
        {
            return localKeyPanel.getLocalKey();
        }

        /// <summary>
        /// Returns the public key typed in.
        /// </summary>
        /// <returns></returns>
        public string getKeyPublic()
        {
            return publicKeyPanel.getPublicKey();
        }

        /// <summary>
        /// Adds the panels and hides them all.
        /// </summary>
        private void addPanels()
        {
            Controls.Add(passwordPanel);
            Controls.Add(localKeyPanel);
            Controls.Add(publicKeyPanel);
            passwordPanel.Visible = false;
            localKeyPanel.Visible = false;
            publicKeyPanel.Visible = false;
        }

        /// <summary>
        /// Displays the required panel.
        /// </summary>
        private void displayPanel()
        {
            bool hb1 = false;
            bool hb2 = false;
            bool hb3 = false;
            switch (miVisiblePanel)
            {
                case Options.APPLICATION_PASSWORD_PANEL:
                    hb1 = true;
                    break;
                case Options.LOCAL_KEY_PANEL:
                    hb2 = true;
                    break;
                case Options.PUBLIC_KEY_PANEL:
                    hb3 = true;
                    break;
                // An unknown panel number falls back to the password panel, so exactly one panel
                // is visible.
                default:
                    hb1 = true;
                    break;
            }
            passwordPanel.Visible = hb1;
            localKeyPanel.Visible = hb2;
            publicKeyPanel.Visible = hb3;
        }

        private void ghostButtons()
        {
            bool hbOk = true;
            bool hbCancel = true;
            bool hbNext = true;
            bool hbBack = true;

            if (miVisiblePanel == miStartPanel)
            {
                hbBack = false;
            }
            // For example, with miAppType 0 and panel 1 shown, Next is disabled. With any other
            // type, Next stays enabled until panel 2.
            if ((miVisiblePanel == 2) || ((miAppType == 0) && (miVisiblePanel==1)))
            {
                hbNext = false;
            }
            // OK and Cancel are always enabled, so the dialog can be closed from any panel.
            OKBtn.Enabled = hbOk;
            CnlBtn.Enabled = hbCancel;
            NextButton.Enabled = hbNext;
            BackBtn.Enabled = hbBack;
            return;
        }

        private void backButtonClick(object sender, EventArgs e)
        {
            if (miVisiblePanel > miStartPanel)
            {
                miVisiblePanel--;
                displayPanel();
                ghostButtons();
            }
        }

        private void nextButtonClick(object sender, EventArgs e)
        {
            if (miVisiblePanel == Options.APPLICATION_PASSWORD_PANEL)
            {
                // Leaving the password panel needs a password that passes its check. Otherwise the
                // click does nothing.
                if (!passwordPanel.checkPwd())
                {
                    return;
                }
            }
            // The panel number is capped at Options.MAX_STARTUP_PANEL_NUM here, whatever the
            // enabled state of NextButton.
            if (miVisiblePanel < Options.MAX_STARTUP_PANEL_NUM)
            {
                miVisiblePanel++;
                displayPanel();
                ghostButtons();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel carry DialogResult values, so clicking either closes the modal dialog with
        /// that result. Next and Back only change panels through their Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(startupform));
            OKBtn = new Button();
            NextButton = new Button();
            CnlBtn = new Button();
            BackBtn = new Button();
            SuspendLayout();
            //
            // OKBtn
            //
            OKBtn.DialogResult = DialogResult.OK;
            OKBtn.Location = new Point(55, 163);
            OKBtn.Name = "OKBtn";
            OKBtn.Size = new Size(75, 23);
            OKBtn.TabIndex = 3;
            OKBtn.Text = "OK";
            OKBtn.UseVisualStyleBackColor = true;
            //
            // NextButton
            //
            NextButton.Location = new Point(136, 163);
            NextButton.Name = "NextButton";
            NextButton.Size = new Size(75, 23);
            NextButton.TabIndex = 4;
            NextButton.Text = "Next";
            NextButton.UseVisualStyleBackColor = true;
            NextButton.Click += new EventHandler(nextButtonClick);
            //
            // CnlBtn
            //
            CnlBtn.DialogResult = DialogResult.Cancel;
            CnlBtn.Location = new Point(298, 163);
            CnlBtn.Name = "CnlBtn";
            CnlBtn.Size = new Size(75, 23);
            CnlBtn.TabIndex = 6;
            CnlBtn.Text = "Cancel";
            CnlBtn.UseVisualStyleBackColor = true;
            //
            // BackBtn
            //
            BackBtn.Location = new Point(217, 163);
            BackBtn.Name = "BackBtn";
            BackBtn.Size = new Size(75, 23);
            BackBtn.TabIndex = 5;
            BackBtn.Text = "Back";
            BackBtn.UseVisualStyleBackColor = true;
            BackBtn.Click += new EventHandler(backButtonClick);
            //
            // startupform
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(385, 198);
            Controls.Add(BackBtn);
            Controls.Add(CnlBtn);
            Controls.Add(NextButton);
            Controls.Add(OKBtn);
            Name = "startupform";
            Text = "Application Startup";
            Icon = (Icon)resources.GetObject("FORTRESS");
            StartPosition = FormStartPosition.CenterScreen;
            BringToFront();
            TopMost = true;
            Load += new EventHandler(StartUpLoad);
            ResumeLayout(false);
        }

        /// <summary>
        /// Activating on load gives the top-most dialog focus when it first appears.
        /// </summary>
        private void StartUpLoad(object sender, EventArgs e)
        {
            Activate();
        }
    }
}
