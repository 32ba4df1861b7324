/*
 * Asks for a password in a small top-most window whose title and label the caller can change
 * before showing it. OK copies the typed text into mstPassword before hiding, and its DialogResult
 * closes a modal ShowDialog; Cancel hides without copying. The caller reads the text through
 * getPwd and can call setDlgForInvalidPwd to mark the box red before asking again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Fortress.security
{
	// Application Security Form (dlg to verify whether person trying to enter the application is authorized) 
	public class AppSecurity : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label PwdLabel;
		
		// holds the password that the user entered
		private string mstPassword = "";

		public AppSecurity()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}

		// return the password
		public string getPwd()
		{
			return mstPassword;
		}


		// Set the title
		public void setTitle( string stTitle)
		{
			this.Text = stTitle;
		}

		// Set the label title
		public void setLabel( string stText)
		{
			PwdLabel.Text = stText;	
		}

		/// <summary>
		/// The red background is never reset in this form, so it stays through every later showing.
		/// </summary>
		public void setDlgForInvalidPwd()
		{
			textBox1.BackColor = Color.Red;
			this.Text = "Invalid Password";
		}

	/************************************Events and their handlers*******************************************/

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

		// OK button clicked
		private void OKButtonClick(object sender, System.EventArgs e)
		{
			// Copied before hiding so getPwd returns it; Cancel skips this, leaving mstPassword as
			// it was, empty at first.
			mstPassword = textBox1.Text;
			this.Hide();
			this.Visible = false;
		}

		// Cancel button clicked
		private void CancelButtonClick(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		// Form loaded
		private void AppSecLoad(object sender, System.EventArgs e)
		{
			// Brings the form to the front when it loads; TopMost, set in the layout, keeps it
			// above other windows.
			Activate();
		}

		// Windows Forms designer layout
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppSecurity));
			this.PwdLabel = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.OKButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// PwdLabel
			// 
			this.PwdLabel.Location = new System.Drawing.Point(19, 22);
			this.PwdLabel.Name = "PwdLabel";
			this.PwdLabel.Size = new System.Drawing.Size(84, 23);
			this.PwdLabel.TabIndex = 4;
			this.PwdLabel.Text = "Enter Password";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(109, 19);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(100, 20);
			this.textBox1.TabIndex = 1;
			this.textBox1.UseSystemPasswordChar = true;
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(39, 89);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 2;
			this.OKButton.Text = "OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(145, 89);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.textBox1);
			this.panel1.Controls.Add(this.PwdLabel);
			this.panel1.Location = new System.Drawing.Point(10, 9);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(234, 58);
			this.panel1.TabIndex = 0;
			// 
			// AppSecurity
			// 
			this.AcceptButton = this.OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(254, 122);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.OKButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AppSecurity";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Application Security";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.AppSecLoad);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

	} //End class AppSecurity


}
