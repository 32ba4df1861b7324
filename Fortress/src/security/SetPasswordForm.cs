/*
 * Asks for a password or key twice and accepts it only when the first box is non-empty and both
 * entries match. miType, fixed in the constructor, selects the labels and title in
 * InitializeComponent and the error titles in OKButtonClick. On success the text goes into
 * mstPassword, mbNewPassSet becomes true and the dialog closes with OK. The caller then reads
 * isNewPassSet and getPassword, because the form stores mxPrefsModel but never writes to it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


using Fortress.Preferences;
using Fortress.tools;

namespace Fortress.security
{
	// Set Local key, Set Public Key or Modify password to file
	public class SetPasswordForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stays false after Cancel or a failed check, which lets the caller tell an accepted entry
		/// from a dismissed dialog.
		/// </summary>
		private bool mbNewPassSet = false;
		private string mstPassword;
		AppPreferencesModel mxPrefsModel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button SetPassCancelButton;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Label EnterPasswordLbl;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox ConfirmPasswordTextBox;
		private System.Windows.Forms.TextBox EnterPasswordTextBox;
		private System.Windows.Forms.Label ConfirmPasswordLbl;
		
		// holds the parameter for selecting which password we are changing
		private int miType = -1;

	/*************************Constructors******************************/

		public SetPasswordForm(AppPreferencesModel xPrefsModel)
		{
			mxPrefsModel = xPrefsModel;
			miType = Options.PASSWORD_DIALOG_TYPE; // default case, setting the password to the output file
			InitializeComponent();
		}

		
		public SetPasswordForm(AppPreferencesModel xPrefsModel, int iType)
		{
			mxPrefsModel = xPrefsModel;
			// Must be assigned before InitializeComponent, whose switch on miType sets the labels
			// and title; a value that matches no dialog type leaves both labels and the title
			// blank.
			miType = iType;
			InitializeComponent();
		}



	/**************************SET & GET  methods ********************************/
		
		// Is the new password set
		public bool isNewPassSet()
		{
			return mbNewPassSet;
		}


		// get password
		public string getPassword()
		{
			return mstPassword;
		}
		

	/*****************************Events and their handlers********************************/

		// OK button clicked
		private void OKButtonClick(object sender, System.EventArgs e)
		{
			if (EnterPasswordTextBox.Text.Length > 0 )
			{	
				
				// Example: "abc" and "abd" fail this check, so the confirm box turns red and the
				// dialog stays open for another try.
				if ( EnterPasswordTextBox.Text.CompareTo(ConfirmPasswordTextBox.Text) == 0)
				{
					mstPassword = EnterPasswordTextBox.Text;
					mbNewPassSet = true;
					// The OK button has no DialogResult, so a failed check keeps the dialog open;
					// setting it here is what closes it on success (under Mono a Hide alone
					// leaves the owner disabled).
					this.DialogResult = DialogResult.OK;
					return;
				}
			
				// Only one box is red at a time: a mismatch marks the confirm box, and an empty
				// first entry marks the first box.
				EnterPasswordTextBox.BackColor = Color.White; // reset the text color
				ConfirmPasswordTextBox.BackColor = Color.Red; // set the text color
						
				// An unknown miType leaves the title as it was while still recolouring the boxes.
				switch (miType)
				{
					case Options.PASSWORD_DIALOG_TYPE:
						this.Text = "Passwords fail to match";
						break;
					case Options.LOCAL_KEY_DIALOG_TYPE:
						this.Text = "Keys fail to match";
						break;
					case Options.REMOTE_KEY_DIALOG_TYPE:
						this.Text = "Keys fail to match";
						break;
					default:
						break;
				}
			}
			else
			{
				EnterPasswordTextBox.BackColor = Color.Red; // set the text color
				ConfirmPasswordTextBox.BackColor = Color.White; // reset the text color

				switch (miType)
				{
					case Options.PASSWORD_DIALOG_TYPE:
						this.Text = "No password set";
						break;
					case Options.LOCAL_KEY_DIALOG_TYPE:
						this.Text = "No local key set";
						break;
					case Options.REMOTE_KEY_DIALOG_TYPE:
						this.Text = "No public key set";
						break;
					default:
						break;
				}
			}
		}

		// Cancel button clicked
		private void CancelButtonClick(object sender, System.EventArgs e)
		{
			// Leaves mbNewPassSet and mstPassword unchanged, so a cancelled dialog reports no new
			// password.
			this.Hide();
		}

		// clean up any resources being used
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Windows Forms designer layout
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetPasswordForm));
			this.EnterPasswordLbl = new System.Windows.Forms.Label();
			this.ConfirmPasswordLbl = new System.Windows.Forms.Label();
			this.EnterPasswordTextBox = new System.Windows.Forms.TextBox();
			this.ConfirmPasswordTextBox = new System.Windows.Forms.TextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.SetPassCancelButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// EnterPasswordLbl
			// 
			this.EnterPasswordLbl.Location = new System.Drawing.Point(24, 30);
			this.EnterPasswordLbl.Name = "EnterPasswordLbl";
			this.EnterPasswordLbl.Size = new System.Drawing.Size(100, 23);
			this.EnterPasswordLbl.TabIndex = 5;
			this.EnterPasswordLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ConfirmPasswordLbl
			// 
			this.ConfirmPasswordLbl.Location = new System.Drawing.Point(24, 66);
			this.ConfirmPasswordLbl.Name = "ConfirmPasswordLbl";
			this.ConfirmPasswordLbl.Size = new System.Drawing.Size(100, 23);
			this.ConfirmPasswordLbl.TabIndex = 1;
			this.ConfirmPasswordLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// EnterPasswordTextBox
			// 
			this.EnterPasswordTextBox.Location = new System.Drawing.Point(130, 32);
			this.EnterPasswordTextBox.Name = "EnterPasswordTextBox";
			this.EnterPasswordTextBox.Size = new System.Drawing.Size(100, 20);
			this.EnterPasswordTextBox.TabIndex = 0;
			this.EnterPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// ConfirmPasswordTextBox
			// 
			this.ConfirmPasswordTextBox.Location = new System.Drawing.Point(130, 68);
			this.ConfirmPasswordTextBox.Name = "ConfirmPasswordTextBox";
			this.ConfirmPasswordTextBox.Size = new System.Drawing.Size(100, 20);
			this.ConfirmPasswordTextBox.TabIndex = 2;
			this.ConfirmPasswordTextBox.UseSystemPasswordChar = true;
			// 
			// OKButton
			// 
			this.OKButton.Location = new System.Drawing.Point(49, 124);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 3;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButtonClick);
			// 
			// SetPassCancelButton
			// 
			this.SetPassCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.SetPassCancelButton.Location = new System.Drawing.Point(140, 124);
			this.SetPassCancelButton.Name = "SetPassCancelButton";
			this.SetPassCancelButton.Size = new System.Drawing.Size(75, 23);
			this.SetPassCancelButton.TabIndex = 4;
			this.SetPassCancelButton.Text = "Cancel";
			this.SetPassCancelButton.UseVisualStyleBackColor = true;
			this.SetPassCancelButton.Click += new System.EventHandler(this.CancelButtonClick);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Location = new System.Drawing.Point(18, 14);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(224, 90);
			this.panel1.TabIndex = 6;
			// 
			// SetPasswordForm
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.SetPassCancelButton;
			this.ClientSize = new System.Drawing.Size(262, 162);
			this.Controls.Add(this.SetPassCancelButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.ConfirmPasswordTextBox);
			this.Controls.Add(this.EnterPasswordTextBox);
			this.Controls.Add(this.ConfirmPasswordLbl);
			this.Controls.Add(this.EnterPasswordLbl);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SetPasswordForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;

			// labels and title depend on what is being set
			switch (miType)
			{
				case Options.PASSWORD_DIALOG_TYPE:
					this.EnterPasswordLbl.Text = "Enter Password";
					this.ConfirmPasswordLbl.Text = "Confirm Password";
					this.Text = "Set Application Password";
					break;
				case Options.LOCAL_KEY_DIALOG_TYPE:
					this.EnterPasswordLbl.Text = "Enter Local Key";
					this.ConfirmPasswordLbl.Text = "Confirm Local Key";
					this.Text = "Set Local Key";
					break;
				case Options.REMOTE_KEY_DIALOG_TYPE:
					this.EnterPasswordLbl.Text = "Enter Public Key";
					this.ConfirmPasswordLbl.Text = "Confirm Public Key";
					this.Text = "Set Public Key";
					break;
			}

			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}

}
