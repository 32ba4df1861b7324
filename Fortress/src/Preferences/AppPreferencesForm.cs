/*
 * Edits an AppPreferencesModel through a tabbed dialog. setModel stores the model and copies its
 * colours, password, keys and delete flag into the controls, and OK copies them all back through
 * saveChanges. Each colour label opens a shared ColorDialog, and each Set button opens a
 * SetPasswordForm for one value type. The constructor's app type decides demo mode, which greys
 * and disables the public-key and other-colour controls before any model is loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Fortress.tools;

namespace Fortress.Preferences
{
	/// <summary>
	/// Preferences dialog that edits an AppPreferencesModel. Values go to the model through
	/// saveChanges, colours also as they are chosen, and nothing is written while no model has
	/// been set.
	/// </summary>
	public class AppPreferencesForm : Form
	{
		/// <summary>
		/// Read by setValuesOnForm, saveChanges and ColourLabelClick. getPasswordKey also passes it
		/// to SetPasswordForm without checking it for null.
		/// </summary>
		private AppPreferencesModel mxPrefsModel = null;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button SetAppPwdBtn;
		private System.Windows.Forms.Button SetLclEncKeyBtn;
		private System.Windows.Forms.Button SetRemEncKeyBtn;
		private System.Windows.Forms.TextBox RemoteKeyTextBox;
		private System.Windows.Forms.TextBox LocalKeyTextBox;
		private System.Windows.Forms.TextBox AppPwdTextBox;
		private System.Windows.Forms.Label LocalColourLbl;
		private System.Windows.Forms.Label OtherColourLbl;
		private System.Windows.Forms.Label RemoteColourLbl;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TabPage tabSecurity;
		private System.Windows.Forms.TabPage tabColours;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.TabControl PreferencesTab;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button PrefsCnlButton;
		private System.Windows.Forms.Button OkButton;
		/// <summary>
		/// Stays -1 unless the constructor saw 0, so only the value 0 selects demo mode.
		/// </summary>
		private int miAppType = -1;

		public AppPreferencesForm(int iAppType)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Demo controls are disabled here before any model is set, so setValuesOnForm must
			// keep honouring miAppType.
			if ( iAppType == 0 )
			{ // demo
				// disableDemoItems does not read miAppType, so these two lines can run in either
				// order. setValuesOnForm reads the field later.
				disableDemoItems();
				miAppType = iAppType;
			}

		}
		/// <summary>
		/// Call this after construction. It replaces the form's values with the model's values, and
		/// a null model leaves the designer defaults in place.
		/// </summary>
		public void setModel(AppPreferencesModel xModel)
		{
			// The field must be assigned before setValuesOnForm runs, because that method reads
			// the model only through the field.
			mxPrefsModel = xModel;
			setValuesOnForm();
		}
		/// <summary>
		/// OK writes every value to the model before hiding. The form is hidden rather than closed,
		/// so the caller can show it again.
		/// </summary>
		private void OkButtonClick(object sender, EventArgs e)
		{
			// saveChanges runs before the form is hidden, so a caller that reads the model once
			// the dialog is gone sees the edited values.
			saveChanges();
			this.Hide();
			this.Visible = false;
		}
		/// <summary>
		/// Cancel writes nothing here, but a colour chosen earlier has already been saved by
		/// ColourLabelClick.
		/// </summary>
		private void CancelButtonClick(object sender, EventArgs e)
		{
			this.Hide();
			this.Visible = false;
		}
		/// <summary>
		/// Writes every field on each call. In demo mode this includes the grey remote and other
		/// colours set by disableDemoItems.
		/// </summary>
		private void saveChanges()
		{
			// With no model, OK only hides the form, and the edits stay in the controls until the
			// next setModel.
			if ( mxPrefsModel != null )
			{
				mxPrefsModel.setBackgroundLocal( LocalColourLbl.BackColor);
				mxPrefsModel.setBackgroundRemote( RemoteColourLbl.BackColor);
				mxPrefsModel.setBackgroundOther( OtherColourLbl.BackColor);
				mxPrefsModel.setDelInputFile(checkBox1.Checked);
				mxPrefsModel.setPassword(AppPwdTextBox.Text);
				mxPrefsModel.setKeyLocal(LocalKeyTextBox.Text);
				mxPrefsModel.setKeyRemote(RemoteKeyTextBox.Text);
			}
		}
		private void setValuesOnForm()
		{
			// load dialog from the model.
			if ( mxPrefsModel != null )
			{
				// In demo mode the grey placeholders are kept, because loading the stored remote
				// and other colours would overwrite them.
				if ( miAppType != 0 )
				{// not demo so we can set all these colours
					RemoteColourLbl.BackColor = mxPrefsModel.getBackgroundRemote();
					OtherColourLbl.BackColor = mxPrefsModel.getBackgroundOther();
				}
				// The local colour is loaded in every mode, because its label stays enabled in
				// demo mode.
				LocalColourLbl.BackColor = mxPrefsModel.getBackgroundLocal();
				// Empty or null model values reach the read-only boxes unchanged. The boxes can
				// only be changed through the Set buttons.
				AppPwdTextBox.Text = mxPrefsModel.getPassword();
				LocalKeyTextBox.Text = mxPrefsModel.getKeyLocal();
				RemoteKeyTextBox.Text = mxPrefsModel.getKeyRemote();
				// Password and key text reach the controls here, and they go back to the model
				// only through saveChanges on OK.
				checkBox1.Checked = mxPrefsModel.getDelInputFile();
			}
		}

		private void AppPreferencesFormLoad(object sender, EventArgs e)
		{

		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns toolTip1, which was created with this container, so disposing the
			// container also disposes the tooltip.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppPreferencesForm));
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.OkButton = new System.Windows.Forms.Button();
			this.PrefsCnlButton = new System.Windows.Forms.Button();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.PreferencesTab = new System.Windows.Forms.TabControl();
			this.tabGeneral = new System.Windows.Forms.TabPage();
			this.tabColours = new System.Windows.Forms.TabPage();
			this.label7 = new System.Windows.Forms.Label();
			this.OtherColourLbl = new System.Windows.Forms.Label();
			this.RemoteColourLbl = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.LocalColourLbl = new System.Windows.Forms.Label();
			this.tabSecurity = new System.Windows.Forms.TabPage();
			this.SetRemEncKeyBtn = new System.Windows.Forms.Button();
			this.SetLclEncKeyBtn = new System.Windows.Forms.Button();
			this.SetAppPwdBtn = new System.Windows.Forms.Button();
			this.RemoteKeyTextBox = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.LocalKeyTextBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.AppPwdTextBox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.PreferencesTab.SuspendLayout();
			this.tabGeneral.SuspendLayout();
			this.tabColours.SuspendLayout();
			this.tabSecurity.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkBox1
			// 
			this.checkBox1.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkBox1.Location = new System.Drawing.Point(6, 3);
			this.checkBox1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(130, 33);
			this.checkBox1.TabIndex = 5;
			this.checkBox1.Text = "Delete Source File";
			this.toolTip1.SetToolTip(this.checkBox1, "Remove the orignal file following successful completion of an encryption or decry" +
					"ption");
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(39, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(110, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Local Files Highlight";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label1, "Set colour to highlight files which have been encrpted using the local encryptio" +
					"n key");
			// 
			// OkButton
			// 
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(74, 183);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(75, 23);
			this.OkButton.TabIndex = 3;
			this.OkButton.Text = "OK";
			this.OkButton.UseVisualStyleBackColor = true;
			this.OkButton.Click += new System.EventHandler(this.OkButtonClick);
			// 
			// PrefsCnlButton
			// 
			this.PrefsCnlButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.PrefsCnlButton.Location = new System.Drawing.Point(190, 183);
			this.PrefsCnlButton.Name = "PrefsCnlButton";
			this.PrefsCnlButton.Size = new System.Drawing.Size(75, 23);
			this.PrefsCnlButton.TabIndex = 4;
			this.PrefsCnlButton.Text = "Cancel";
			this.PrefsCnlButton.UseVisualStyleBackColor = true;
			this.PrefsCnlButton.Click += new System.EventHandler(this.CancelButtonClick);
			// 
			// colorDialog1
			// 
			this.colorDialog1.AnyColor = true;
			this.colorDialog1.Color = System.Drawing.Color.Coral;
			// 
			// PreferencesTab
			// 
			this.PreferencesTab.Controls.Add(this.tabGeneral);
			this.PreferencesTab.Controls.Add(this.tabColours);
			this.PreferencesTab.Controls.Add(this.tabSecurity);
			this.PreferencesTab.Location = new System.Drawing.Point(12, 9);
			this.PreferencesTab.Name = "PreferencesTab";
			this.PreferencesTab.SelectedIndex = 0;
			this.PreferencesTab.Size = new System.Drawing.Size(314, 158);
			this.PreferencesTab.TabIndex = 5;
			// 
			// tabGeneral
			// 
			this.tabGeneral.Controls.Add(this.checkBox1);
			this.tabGeneral.Location = new System.Drawing.Point(4, 22);
			this.tabGeneral.Name = "tabGeneral";
			this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
			this.tabGeneral.Size = new System.Drawing.Size(306, 132);
			this.tabGeneral.TabIndex = 0;
			this.tabGeneral.Text = "General";
			this.tabGeneral.UseVisualStyleBackColor = true;
			// 
			// tabColours
			// 
			this.tabColours.Controls.Add(this.label7);
			this.tabColours.Controls.Add(this.OtherColourLbl);
			this.tabColours.Controls.Add(this.RemoteColourLbl);
			this.tabColours.Controls.Add(this.label4);
			this.tabColours.Controls.Add(this.label3);
			this.tabColours.Controls.Add(this.label1);
			this.tabColours.Controls.Add(this.LocalColourLbl);
			this.tabColours.Location = new System.Drawing.Point(4, 22);
			this.tabColours.Name = "tabColours";
			this.tabColours.Padding = new System.Windows.Forms.Padding(3);
			this.tabColours.Size = new System.Drawing.Size(306, 132);
			this.tabColours.TabIndex = 1;
			this.tabColours.Text = "Colours";
			this.tabColours.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(79, 13);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(149, 16);
			this.label7.TabIndex = 8;
			this.label7.Text = "Click on a colour to change it.";
			// 
			// OtherColourLbl
			// 
			this.OtherColourLbl.BackColor = System.Drawing.Color.Coral;
			this.OtherColourLbl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.OtherColourLbl.Location = new System.Drawing.Point(168, 99);
			this.OtherColourLbl.Name = "OtherColourLbl";
			this.OtherColourLbl.Size = new System.Drawing.Size(100, 23);
			this.OtherColourLbl.TabIndex = 7;
			this.OtherColourLbl.Click += new System.EventHandler(this.ColourLabelClick);
			// 
			// RemoteColourLbl
			// 
			this.RemoteColourLbl.BackColor = System.Drawing.Color.Coral;
			this.RemoteColourLbl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.RemoteColourLbl.Location = new System.Drawing.Point(168, 69);
			this.RemoteColourLbl.Name = "RemoteColourLbl";
			this.RemoteColourLbl.Size = new System.Drawing.Size(100, 23);
			this.RemoteColourLbl.TabIndex = 6;
			this.RemoteColourLbl.Click += new System.EventHandler(this.ColourLabelClick);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(39, 99);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(110, 23);
			this.label4.TabIndex = 5;
			this.label4.Text = "Other Files Highlight";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label4, "Set colour to highlight files which have been encrpted using an unidentified encr" +
					"yption key");
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(39, 69);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(110, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "Public Files Highlight";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label3, "Set colour to highlight files which have been encrpted using the public encrypti" +
					"on key");
			// 
			// LocalColourLbl
			// 
			this.LocalColourLbl.BackColor = System.Drawing.Color.Coral;
			this.LocalColourLbl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.LocalColourLbl.Location = new System.Drawing.Point(168, 39);
			this.LocalColourLbl.Name = "LocalColourLbl";
			this.LocalColourLbl.Size = new System.Drawing.Size(100, 23);
			this.LocalColourLbl.TabIndex = 3;
			this.LocalColourLbl.Click += new System.EventHandler(this.ColourLabelClick);
			// 
			// tabSecurity
			// 
			this.tabSecurity.Controls.Add(this.SetRemEncKeyBtn);
			this.tabSecurity.Controls.Add(this.SetLclEncKeyBtn);
			this.tabSecurity.Controls.Add(this.SetAppPwdBtn);
			this.tabSecurity.Controls.Add(this.RemoteKeyTextBox);
			this.tabSecurity.Controls.Add(this.label10);
			this.tabSecurity.Controls.Add(this.LocalKeyTextBox);
			this.tabSecurity.Controls.Add(this.label9);
			this.tabSecurity.Controls.Add(this.AppPwdTextBox);
			this.tabSecurity.Controls.Add(this.label8);
			this.tabSecurity.Location = new System.Drawing.Point(4, 22);
			this.tabSecurity.Name = "tabSecurity";
			this.tabSecurity.Padding = new System.Windows.Forms.Padding(3);
			this.tabSecurity.Size = new System.Drawing.Size(306, 132);
			this.tabSecurity.TabIndex = 2;
			this.tabSecurity.Text = "Security";
			this.tabSecurity.UseVisualStyleBackColor = true;
			// 
			// SetRemEncKeyBtn
			// 
			this.SetRemEncKeyBtn.Location = new System.Drawing.Point(243, 86);
			this.SetRemEncKeyBtn.Name = "SetRemEncKeyBtn";
			this.SetRemEncKeyBtn.Size = new System.Drawing.Size(54, 20);
			this.SetRemEncKeyBtn.TabIndex = 15;
			this.SetRemEncKeyBtn.Text = "Set";
			this.SetRemEncKeyBtn.UseVisualStyleBackColor = true;
			this.SetRemEncKeyBtn.Click += new System.EventHandler(this.ChangeRemKeyBtnClick);
			// 
			// SetLclEncKeyBtn
			// 
			this.SetLclEncKeyBtn.Location = new System.Drawing.Point(243, 54);
			this.SetLclEncKeyBtn.Name = "SetLclEncKeyBtn";
			this.SetLclEncKeyBtn.Size = new System.Drawing.Size(54, 20);
			this.SetLclEncKeyBtn.TabIndex = 14;
			this.SetLclEncKeyBtn.Text = "Set";
			this.SetLclEncKeyBtn.UseVisualStyleBackColor = true;
			this.SetLclEncKeyBtn.Click += new System.EventHandler(this.ChangeLocalKeyBtnClick);
			// 
			// SetAppPwdBtn
			// 
			this.SetAppPwdBtn.Location = new System.Drawing.Point(243, 21);
			this.SetAppPwdBtn.Name = "SetAppPwdBtn";
			this.SetAppPwdBtn.Size = new System.Drawing.Size(54, 20);
			this.SetAppPwdBtn.TabIndex = 13;
			this.SetAppPwdBtn.Text = "Set";
			this.SetAppPwdBtn.UseVisualStyleBackColor = true;
			this.SetAppPwdBtn.Click += new System.EventHandler(this.ChangePasswordBtnClick);
			// 
			// RemoteKeyTextBox
			// 
			this.RemoteKeyTextBox.Location = new System.Drawing.Point(125, 86);
			this.RemoteKeyTextBox.MaxLength = 255;
			this.RemoteKeyTextBox.Name = "RemoteKeyTextBox";
			this.RemoteKeyTextBox.ReadOnly = true;
			this.RemoteKeyTextBox.Size = new System.Drawing.Size(100, 20);
			this.RemoteKeyTextBox.TabIndex = 12;
			this.toolTip1.SetToolTip(this.RemoteKeyTextBox, "Public encryption key, press set button to change");
			this.RemoteKeyTextBox.UseSystemPasswordChar = true;
			this.RemoteKeyTextBox.WordWrap = false;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(7, 86);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(112, 20);
			this.label10.TabIndex = 11;
			this.label10.Text = "Public Encryption Key";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label10, "Public Encryption Key, press set button to change");
			// 
			// LocalKeyTextBox
			// 
			this.LocalKeyTextBox.Location = new System.Drawing.Point(125, 54);
			this.LocalKeyTextBox.MaxLength = 255;
			this.LocalKeyTextBox.Name = "LocalKeyTextBox";
			this.LocalKeyTextBox.ReadOnly = true;
			this.LocalKeyTextBox.Size = new System.Drawing.Size(100, 20);
			this.LocalKeyTextBox.TabIndex = 10;
			this.toolTip1.SetToolTip(this.LocalKeyTextBox, "Local encryption key, press set button to change");
			this.LocalKeyTextBox.UseSystemPasswordChar = true;
			this.LocalKeyTextBox.WordWrap = false;
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(7, 54);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(112, 20);
			this.label9.TabIndex = 9;
			this.label9.Text = "Local Encryption Key";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label9, "Local Encryption Key, press set button to change");
			// 
			// AppPwdTextBox
			// 
			this.AppPwdTextBox.Location = new System.Drawing.Point(125, 22);
			this.AppPwdTextBox.MaxLength = 255;
			this.AppPwdTextBox.Name = "AppPwdTextBox";
			this.AppPwdTextBox.ReadOnly = true;
			this.AppPwdTextBox.Size = new System.Drawing.Size(100, 20);
			this.AppPwdTextBox.TabIndex = 8;
			this.AppPwdTextBox.UseSystemPasswordChar = true;
			this.AppPwdTextBox.WordWrap = false;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(7, 22);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(112, 20);
			this.label8.TabIndex = 7;
			this.label8.Text = "Application Password";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip1.SetToolTip(this.label8, "Application password, press set button to change");
			// 
			// AppPreferencesForm
			// 
			this.AcceptButton = this.OkButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.PrefsCnlButton;
			this.ClientSize = new System.Drawing.Size(338, 218);
			this.Controls.Add(this.PreferencesTab);
			this.Controls.Add(this.PrefsCnlButton);
			this.Controls.Add(this.OkButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppPreferencesForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preferences";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.AppPreferencesFormLoad);
			this.PreferencesTab.ResumeLayout(false);
			this.tabGeneral.ResumeLayout(false);
			this.tabColours.ResumeLayout(false);
			this.tabSecurity.ResumeLayout(false);
			this.tabSecurity.PerformLayout();
			this.ResumeLayout(false);

		}

		
		/// <summary>
		/// Changes form to demo lite version ie removes functionality
		/// </summary>
		private void disableDemoItems ()
		{
			label3.Enabled = false;
			label4.Enabled = false;
			RemoteColourLbl.BackColor = System.Drawing.Color.LightGray;
			// A disabled label raises no Click, so ColourLabelClick can never replace this grey.
			RemoteColourLbl.Enabled = false;
			OtherColourLbl.BackColor = System.Drawing.Color.LightGray;
			OtherColourLbl.Enabled =false;
			label10.Enabled=false;
			// With both the box and its Set button disabled, the public key can only come from the
			// model.
			RemoteKeyTextBox.Enabled=false;
			SetRemEncKeyBtn.Enabled = false;
		}
		
		/// <summary>
		/// Shared by all three colour labels. A cancelled colour dialog changes nothing, and an
		/// accepted colour is saved immediately, so Cancel does not undo it. The other fields
		/// wait for OK.
		/// </summary>
		private void ColourLabelClick(object sender, EventArgs e)
		{
			// The dialog opens with its own last accepted colour, or Coral at first, not with the
			// colour of the clicked label.
			DialogResult dlgRet = colorDialog1.ShowDialog();
			if ( dlgRet == DialogResult.OK )
			{
				// only the colour labels are wired to this handler
				Label lblBack = (Label)sender;
				lblBack.BackColor = colorDialog1.Color;
				if ( mxPrefsModel != null )
				{
					// All three colours are written, not just the clicked one. For example,
					// picking a new remote colour also rewrites the local and other colours with
					// whatever their labels currently show.
					mxPrefsModel.setBackgroundLocal( LocalColourLbl.BackColor);
					mxPrefsModel.setBackgroundRemote( RemoteColourLbl.BackColor);
					mxPrefsModel.setBackgroundOther( OtherColourLbl.BackColor);
				}
			}
		}
		private void ChangePasswordBtnClick(object sender, EventArgs e)
		{
			// Only the text box changes here. The new password reaches the model only if OK is
			// pressed afterwards.
			string stNewPass = getPasswordKey(Options.PASSWORD_DIALOG_TYPE);
			if (stNewPass != null)
				AppPwdTextBox.Text = stNewPass;
		}
		private void ChangeLocalKeyBtnClick(object sender, EventArgs e)
		{
			// The local key follows the same rule: a null result keeps the old text, and the model
			// changes only on OK.
			string stNewKey = getPasswordKey(Options.LOCAL_KEY_DIALOG_TYPE);
			if (stNewKey != null)
				LocalKeyTextBox.Text = stNewKey;
		}
		private void ChangeRemKeyBtnClick(object sender, EventArgs e)
		{
			// In demo mode this handler cannot run, because its button is disabled by
			// disableDemoItems.
			string stNewKey = getPasswordKey(Options.REMOTE_KEY_DIALOG_TYPE);
			if (stNewKey != null)
				RemoteKeyTextBox.Text = stNewKey;
		}
		/// <summary>
		/// iType is 0 for the password, 1 for the local key and 2 for the public key. Returns null
		/// unless the child form reports a new value, so callers keep the old text.
		/// </summary>
		private string getPasswordKey( int iType )
		{
			string stRet = null;
			Fortress.security.SetPasswordForm setPwdFrm = new Fortress.security.SetPasswordForm(mxPrefsModel, iType);
			// The call is modal and owned by this form, so the code below runs only after the
			// child form closes.
			setPwdFrm.ShowDialog(this);
			if (setPwdFrm.isNewPassSet() ) 
			{
				stRet = setPwdFrm.getPassword();
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// after its result has been read.
			setPwdFrm.Dispose();
			return stRet;
		}
	}
}
