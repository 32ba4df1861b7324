/*
 * Builds and runs the main window of a file encryption tool: a folder tree on the left, a file
 * list on the right, and encrypt and decrypt commands in the menus, the toolbar and a context
 * menu. Selecting a tree node hands the node's files or drives to ListHelper and points
 * FileSystemWatcher instances at the node's folders; watcher events are marshalled to the UI
 * thread and patched into the list by UpdateList. Encrypt and decrypt collect the selected files,
 * expanding a selected folder one level, build a FileEncryption for each and start one thread per
 * file; decrypt first confirms a key through confirmPassword. mxOptions and mxPrefsModel are
 * shared state, and after any change to the selection, the list or the preferences the code calls
 * setOptions and then ghost so that every command's enabled state matches.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using daldalin;
using Fortress.security;
using Fortress.about;
using Fortress.startup;
using Fortress.list;
using Fortress.tree;
using Fortress.tools;
using Fortress.Preferences;

namespace Fortress
{
	/// <summary>
	/// Construction must succeed before any other member is used, because a failed security check
	/// leaves every control null.
	/// </summary>
	public class MainForm: Form
	{
		/// <summary>
		/// Set only in the constructor when passSecurity fails, and read through kill().
		/// </summary>
		private bool mbKill = false;
		/// <summary>
		/// These five indexes are positions in viewButtonGroup. They must match the order of the
		/// addAt calls in the constructor, because checkNextItem maps the group's selected index
		/// back to a View through them.
		/// </summary>
		private const int TILE_VIEW_INDEX = 0;
		private const int DETAILS_VIEW_INDEX = 1;
		private const int LIST_VIEW_INDEX = 2;
		private const int LGE_ICON_VIEW_INDEX = 3;
		private const int SML_ICON_VIEW_INDEX = 4;
		private const int MAX_VIEW_BUTTONS = 5;
		/// <summary>
		/// Holds the threads started by openSelectedFile for ".enc" files; checkForRunningThreads
		/// walks it when the user exits.
		/// </summary>
		private ArrayList mxThreadArrayList = new ArrayList();
		/// <summary>
		/// Carries AppType and the mbEncrypt and mbDecrypt flags that setOptions derives from the
		/// list; ghost reads all three.
		/// </summary>
		private AppOptions mxOptions;
		private AppContextMenu RightClickMenu;
		/// <summary>
		/// The stored password, the local and remote keys and the delete-input-file setting are all
		/// read from here.
		/// </summary>
		private AppPreferencesModel mxPrefsModel;
		private IContainer components;
		/// <summary>
		/// Built in setupIconListMgr after InitializeComponent, because it needs the two image
		/// lists created there.
		/// </summary>
		private IconListManager mxListIconMgr;
		private ExtensionListManager mxExtListMgr = new ExtensionListManager();
		private AppButtonGroup viewButtonGroup = new AppButtonGroup(MAX_VIEW_BUTTONS);
		/// <summary>
		/// Holds the watchers for the folders now shown; TreeView1BeforeSelect disposes and
		/// replaces the whole set.
		/// </summary>
		private ArrayList mxaWatchers = new ArrayList();
		
		public MainForm(int iAppType)
		{
			// mxOptions must be created before InitializeComponent, which reads AppType to add the
			// Purchase item and the free-edition title suffix.
			mxPrefsModel = new AppPreferencesModel();
			// AppType comes straight from iAppType; every check in this form treats 0 as the free
			// edition.
			mxOptions = new AppOptions(iAppType);
			
			// When the security check fails, nothing else is built and mbKill is set. The caller
			// has to check kill() before showing the form, because the controls are never created.
			if (passSecurity())
			{
				// The context menu is created and greyed out before InitializeComponent, so it
				// exists before any list event can call ghost().
				RightClickMenu = new AppContextMenu(mxOptions, mxPrefsModel, this);
				RightClickMenu.createMenu();
				this.ghostRightClickMenu();
				
				InitializeComponent();
				
				// One view item for each of the MAX_VIEW_BUTTONS indexes.
				viewButtonGroup.addAt(this.tileToolStripMenuItem, TILE_VIEW_INDEX);
				viewButtonGroup.addAt(this.detailsToolStripMenuItem, DETAILS_VIEW_INDEX);
				viewButtonGroup.addAt(this.listToolStripMenuItem, LIST_VIEW_INDEX);
				viewButtonGroup.addAt(this.largeIconsToolStripMenuItem, LGE_ICON_VIEW_INDEX);
				viewButtonGroup.addAt(this.smallIconsToolStripMenuItem, SML_ICON_VIEW_INDEX);

				// The designer sets SmallIcon view; the constructor overrides it with List view
				// and checks the List item to match.
				this.listView1.View = View.List;
				this.listToolStripMenuItem.Checked = true;
				// Passes the List item to the group so the group's selection agrees with the view
				// set above.
				this.viewButtonGroup.ButtonSelected(this.listToolStripMenuItem, null);
				
				// This call must follow InitializeComponent, since SmallImageList and
				// LargeImageList are null before it.
				setupIconListMgr();
				
				// Until a tree node is selected, the Desktop folder is the one watched.
				// TreeView1BeforeSelect replaces this watcher.
				FileSystemWatcher xWatcher = new FileSystemWatcher(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
				setupFSWatcher(xWatcher);
				mxaWatchers.Add(xWatcher);
				
				// TreeHelper receives the empty tree once all the handlers are wired, so selecting
				// a node later raises BeforeSelect and then AfterSelect.
				TreeHelper.setupTree(this.treeView1);
				
				// No setOptions call has run yet, so the commands follow whatever state AppOptions
				// starts with.
				ghost();
			}
			else
			{
				mbKill = true;
			}
		}
		
		/// <summary>
		/// Public wrapper; the result follows the same rules as getSelectedFileNames, including
		/// null entries.
		/// </summary>
		public string[] getSelFiles()
		{
			return getSelectedFileNames();
		}
		
		/// <summary>
		/// True means construction stopped after a failed security check and the form has no
		/// controls.
		/// </summary>
		public bool kill()
		{
			return mbKill;
		}

		/// <summary>
		/// The About window is modeless and owned by this form; a failure is reported instead of
		/// reaching the caller.
		/// </summary>
		private void AboutToolStripMenuItemClick(object sender, EventArgs e)
		{
			try
			{
				AboutForm xAboutForm = new AboutForm(mxOptions.AppType);
				xAboutForm.Show(this);
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// xPoint is taken relative to sender; ListView1MouseClick passes the mouse location in
		/// list coordinates.
		/// </summary>
		private void showRightClickMenu(Control sender, Point xPoint)
		{
			try
			{
				this.RightClickMenu.Show(sender, xPoint);
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}
		
		/// <summary>
		/// Called once before InitializeComponent and again at the end of every ghost call.
		/// </summary>
		private void ghostRightClickMenu()
		{
			this.RightClickMenu.ghost();
		}

		/// <summary>
		/// A stored non-blank password is required before continuing. Without one, the StartUp form
		/// decides instead. Returns true only on a matching password confirmed with OK, or when
		/// StartUp reports success.
		/// </summary>
		private bool passSecurity()
		{
			bool bPassSec = false;

			// A password made only of whitespace counts as none, because it is trimmed before its
			// length is tested.
			if (mxPrefsModel.getPassword() != null && mxPrefsModel.getPassword().Trim().Length != 0)
			{
				AppSecurity xPassword = new AppSecurity();
				xPassword.ShowDialog(this);
			
				// The dialog is shown again until the text matches exactly (ordinal CompareTo,
				// case-sensitive) or the user leaves with anything other than OK. A cancel
				// therefore ends the loop with bPassSec still false.
				while (xPassword.getPwd().CompareTo(mxPrefsModel.getPassword()) != 0 && xPassword.DialogResult == DialogResult.OK)
				{
					xPassword.setDlgForInvalidPwd();
					xPassword.ShowDialog(this);
				}
			
				if (xPassword.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					bPassSec = true;
				}
			}
			else if (mxPrefsModel != null)
			{
				StartUp xStartUp = new StartUp(mxPrefsModel, mxOptions.AppType);

				if (xStartUp.showForm(this))
				{
					bPassSec = true;
				}
			}
			return bPassSec;
		}

		/// <summary>
		/// Opens a fixed web address through ShellHelper. The item behind this handler is added to
		/// the Help menu only when AppType is 0.
		/// </summary>
		private void PurchaseToolStripMenuItemClick(object sender, EventArgs e)
		{
			ShellHelper.Open("http://store.example/oscommerce/product_info.php?products_id=1");
		}
		

		/// <summary>
		/// components owns the three image lists created with it in InitializeComponent, so they
		/// are disposed with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Creates every control and wires all menu, toolbar, tree and list events. It reads
		/// mxOptions.AppType twice, so mxOptions must be set first. The list starts with one item
		/// whose text is empty.
		/// </summary>
		void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("");
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.encryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useLocalKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.usePublicKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useANewKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decryptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.StatusFolderIndicatorLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatusProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.localKeyToolButton = new System.Windows.Forms.ToolStripButton();
            this.publicKeyToolButton = new System.Windows.Forms.ToolStripButton();
            this.newKeyToolButton = new System.Windows.Forms.ToolStripButton();
            this.decryptToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ViewSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.tileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smallIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.listView1 = new System.Windows.Forms.ListView();
            this.File_Name_Column = new System.Windows.Forms.ColumnHeader();
            this.File_Type_Column = new System.Windows.Forms.ColumnHeader();
            this.File_Modified_Column = new System.Windows.Forms.ColumnHeader();
            this.File_Size_Column = new System.Windows.Forms.ColumnHeader();
            this.LargeImageList = new System.Windows.Forms.ImageList(this.components);
            this.SmallImageList = new System.Windows.Forms.ImageList(this.components);
            this.purchaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(686, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.encryptToolStripMenuItem,
            this.decryptToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.toolStripMenuItem1.Text = "File";
            // 
            // encryptToolStripMenuItem
            // 
            this.encryptToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.useLocalKeyToolStripMenuItem,
            this.usePublicKeyToolStripMenuItem,
            this.useANewKeyToolStripMenuItem});
            this.encryptToolStripMenuItem.Name = "encryptToolStripMenuItem";
            this.encryptToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.encryptToolStripMenuItem.Text = "Encrypt";
            // 
            // useLocalKeyToolStripMenuItem
            // 
            this.useLocalKeyToolStripMenuItem.Name = "useLocalKeyToolStripMenuItem";
            this.useLocalKeyToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.useLocalKeyToolStripMenuItem.Text = "Use Local Key";
            this.useLocalKeyToolStripMenuItem.Click += new System.EventHandler(this.localKeyEncryptToolButtonClick);
            // 
            // usePublicKeyToolStripMenuItem
            // 
            this.usePublicKeyToolStripMenuItem.Name = "usePublicKeyToolStripMenuItem";
            this.usePublicKeyToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.usePublicKeyToolStripMenuItem.Text = "Use Public Key";
            this.usePublicKeyToolStripMenuItem.Click += new System.EventHandler(this.publicKeyEncryptToolButtonClick);
            // 
            // useANewKeyToolStripMenuItem
            // 
            this.useANewKeyToolStripMenuItem.Name = "useANewKeyToolStripMenuItem";
            this.useANewKeyToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.useANewKeyToolStripMenuItem.Text = "Enter a New Key";
            this.useANewKeyToolStripMenuItem.Click += new System.EventHandler(this.newKeyEncryptToolButtonClick);
            // 
            // decryptToolStripMenuItem
            // 
            this.decryptToolStripMenuItem.Name = "decryptToolStripMenuItem";
            this.decryptToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.decryptToolStripMenuItem.Text = "Decrypt";
            this.decryptToolStripMenuItem.Click += new System.EventHandler(this.decryptToolButtonClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(129, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeyDisplayString = "Alt - X";
            this.exitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.X)));
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.preferencesToolStripMenuItem.Text = "Preferences";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.PreferencesToolStripMenuItemClick);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1,
            this.aboutToolStripMenuItem});
            if (mxOptions.AppType == 0)
                this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.purchaseToolStripMenuItem });
            this.helpToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.helpToolStripMenuItem1.Text = "Help";
            this.helpToolStripMenuItem1.Click += new System.EventHandler(this.HelpToolStripMenuItem1Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
            // 
            // statusStrip1
            // 
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusFolderIndicatorLabel,
            this.StatusProgressBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 402);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(686, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // StatusFolderIndicatorLabel
            // 
            this.StatusFolderIndicatorLabel.Name = "StatusFolderIndicatorLabel";
            this.StatusFolderIndicatorLabel.Size = new System.Drawing.Size(118, 17);
            this.StatusFolderIndicatorLabel.Text = "toolStripStatusLabel1";
            // 
            // StatusProgressBar
            // 
            this.StatusProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.StatusProgressBar.Name = "StatusProgressBar";
            this.StatusProgressBar.Size = new System.Drawing.Size(100, 16);
            this.StatusProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localKeyToolButton,
            this.publicKeyToolButton,
            this.newKeyToolButton,
            this.decryptToolButton,
            this.toolStripSeparator2,
            this.ViewSplitButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(686, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // localKeyToolButton
            // 
            this.localKeyToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.localKeyToolButton.Image = ((System.Drawing.Image)(resources.GetObject("localKeyToolButton.Image")));
            this.localKeyToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.localKeyToolButton.Name = "localKeyToolButton";
            this.localKeyToolButton.Size = new System.Drawing.Size(23, 22);
            this.localKeyToolButton.Text = "encryptLocalKey";
            this.localKeyToolButton.ToolTipText = "Encrypt currently selected files using the Local Key";
            this.localKeyToolButton.Click += new System.EventHandler(this.localKeyEncryptToolButtonClick);
            // 
            // publicKeyToolButton
            // 
            this.publicKeyToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.publicKeyToolButton.Image = ((System.Drawing.Image)(resources.GetObject("publicKeyToolButton.Image")));
            this.publicKeyToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.publicKeyToolButton.Name = "publicKeyToolButton";
            this.publicKeyToolButton.Size = new System.Drawing.Size(23, 22);
            this.publicKeyToolButton.Text = "encryptPublicKey";
            this.publicKeyToolButton.ToolTipText = "Encrypt currently selected files using the Public Key";
            this.publicKeyToolButton.Click += new System.EventHandler(this.publicKeyEncryptToolButtonClick);
            // 
            // newKeyToolButton
            // 
            this.newKeyToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newKeyToolButton.Image = ((System.Drawing.Image)(resources.GetObject("newKeyToolButton.Image")));
            this.newKeyToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newKeyToolButton.Name = "newKeyToolButton";
            this.newKeyToolButton.Size = new System.Drawing.Size(23, 22);
            this.newKeyToolButton.Text = "encryptNewKey";
            this.newKeyToolButton.ToolTipText = "Encrypt currently selected files using a newly entered key";
            this.newKeyToolButton.Click += new System.EventHandler(this.newKeyEncryptToolButtonClick);
            // 
            // decryptToolButton
            // 
            this.decryptToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.decryptToolButton.Image = ((System.Drawing.Image)(resources.GetObject("decryptToolButton.Image")));
            this.decryptToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.decryptToolButton.Name = "decryptToolButton";
            this.decryptToolButton.Size = new System.Drawing.Size(23, 22);
            this.decryptToolButton.Text = "decryptToolButton";
            this.decryptToolButton.ToolTipText = "Decrypt currently selected files";
            this.decryptToolButton.Click += new System.EventHandler(this.decryptToolButtonClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // ViewSplitButton
            // 
            this.ViewSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ViewSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tileToolStripMenuItem,
            this.detailsToolStripMenuItem,
            this.listToolStripMenuItem,
            this.largeIconsToolStripMenuItem,
            this.smallIconsToolStripMenuItem});
            this.ViewSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ViewSplitButton.Name = "ViewSplitButton";
            this.ViewSplitButton.Size = new System.Drawing.Size(48, 22);
            this.ViewSplitButton.Text = "View";
            this.ViewSplitButton.ToolTipText = "Choose how to view the contents of this folder";
            this.ViewSplitButton.ButtonClick += new System.EventHandler(this.checkNextItem);
            // 
            // tileToolStripMenuItem
            // 
            this.tileToolStripMenuItem.Name = "tileToolStripMenuItem";
            this.tileToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.tileToolStripMenuItem.Text = "Tile";
            this.tileToolStripMenuItem.Click += new System.EventHandler(this.TileViewSelected);
            // 
            // detailsToolStripMenuItem
            // 
            this.detailsToolStripMenuItem.Name = "detailsToolStripMenuItem";
            this.detailsToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.detailsToolStripMenuItem.Text = "Details";
            this.detailsToolStripMenuItem.Click += new System.EventHandler(this.DetailViewSelected);
            // 
            // listToolStripMenuItem
            // 
            this.listToolStripMenuItem.Name = "listToolStripMenuItem";
            this.listToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.listToolStripMenuItem.Text = "List";
            this.listToolStripMenuItem.Click += new System.EventHandler(this.ListViewSelected);
            // 
            // largeIconsToolStripMenuItem
            // 
            this.largeIconsToolStripMenuItem.Name = "largeIconsToolStripMenuItem";
            this.largeIconsToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.largeIconsToolStripMenuItem.Text = "Large Icons";
            this.largeIconsToolStripMenuItem.Click += new System.EventHandler(this.LgeIconViewSelected);
            // 
            // smallIconsToolStripMenuItem
            // 
            this.smallIconsToolStripMenuItem.Name = "smallIconsToolStripMenuItem";
            this.smallIconsToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.smallIconsToolStripMenuItem.Text = "Small Icons";
            this.smallIconsToolStripMenuItem.Click += new System.EventHandler(this.SmlIconViewSelected);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 49);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView1);
            this.splitContainer1.Size = new System.Drawing.Size(686, 353);
            this.splitContainer1.SplitterDistance = 228;
            this.splitContainer1.TabIndex = 3;
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList2;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(228, 353);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView1AfterSelect);
            this.treeView1.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView1BeforeSelect);
            this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.TreeView1AfterExpand);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "Folder.ico");
            this.imageList2.Images.SetKeyName(1, "My computer.ico");
            this.imageList2.Images.SetKeyName(2, "Desktop.ico");
            this.imageList2.Images.SetKeyName(3, "HardDrive.ico");
            this.imageList2.Images.SetKeyName(4, "NetworkDrive.ico");
            this.imageList2.Images.SetKeyName(5, "CDROM.ico");
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.File_Name_Column,
            this.File_Type_Column,
            this.File_Modified_Column,
            this.File_Size_Column});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem3});
            this.listView1.LargeImageList = this.LargeImageList;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(454, 353);
            this.listView1.SmallImageList = this.SmallImageList;
            this.listView1.TabIndex = 0;
            this.listView1.TileSize = new System.Drawing.Size(180, 36);
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.SmallIcon;
            this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListView1MouseClick);
            this.listView1.DoubleClick += new System.EventHandler(this.ListView1DoubleClick);
            // 
            // File_Name_Column
            // 
            this.File_Name_Column.Text = "Name";
            this.File_Name_Column.Width = 190;
            // 
            // File_Type_Column
            // 
            this.File_Type_Column.Text = "Type";
            this.File_Type_Column.Width = 100;
            // 
            // File_Modified_Column
            // 
            this.File_Modified_Column.Text = "Last Modified";
            this.File_Modified_Column.Width = 120;
            // 
            // File_Size_Column
            // 
            this.File_Size_Column.Text = "Size";
            this.File_Size_Column.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LargeImageList
            // 
            this.LargeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.LargeImageList.ImageSize = new System.Drawing.Size(32, 32);
            this.LargeImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // SmallImageList
            // 
            this.SmallImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.SmallImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.SmallImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // purchaseToolStripMenuItem
            // 
            this.purchaseToolStripMenuItem.Name = "purchaseToolStripMenuItem";
            this.purchaseToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.purchaseToolStripMenuItem.Text = "Purchase";
            this.purchaseToolStripMenuItem.Click += new System.EventHandler(this.PurchaseToolStripMenuItemClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 424);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "Fortress";
            if (mxOptions.AppType == 0)
                this.Text += " **FREE VERSION**";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        private MenuStrip menuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem preferencesToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem decryptToolStripMenuItem;
        private ToolStripMenuItem encryptToolStripMenuItem;
        private ToolStrip toolStrip1;
        private StatusStrip statusStrip1;
        private TreeView treeView1;
        private SplitContainer splitContainer1;
        private ToolStripMenuItem purchaseToolStripMenuItem;
        private ToolStripMenuItem useANewKeyToolStripMenuItem;
        private ToolStripMenuItem usePublicKeyToolStripMenuItem;
        private ToolStripMenuItem useLocalKeyToolStripMenuItem;
        private ListView listView1;
        private ColumnHeader File_Size_Column;
        private ColumnHeader File_Type_Column;
        /// <summary>
        /// 32x32 icons at 8-bit depth, used by the LargeIcon view.
        /// </summary>
        private ImageList LargeImageList;
        private ToolStripMenuItem largeIconsToolStripMenuItem;
        private ToolStripMenuItem smallIconsToolStripMenuItem;
        private ToolStripMenuItem listToolStripMenuItem;
        private ToolStripMenuItem detailsToolStripMenuItem;
        private ToolStripMenuItem tileToolStripMenuItem;
        private ToolStripSplitButton ViewSplitButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton decryptToolButton;
        private ToolStripButton localKeyToolButton;
        private ToolStripButton publicKeyToolButton;
        private ToolStripButton newKeyToolButton;
        /// <summary>
        /// Shared by ListHelper, ProgressHelper and every FileEncryption, so concurrent file
        /// threads all report to this one bar.
        /// </summary>
        private ToolStripProgressBar StatusProgressBar;
        /// <summary>
        /// Shows the primary folder of the selected node, set in TreeView1AfterSelect.
        /// </summary>
        private ToolStripStatusLabel StatusFolderIndicatorLabel;
        /// <summary>
        /// Icons for the tree nodes, stored at indexes 0 to 5 under the key names set in
        /// InitializeComponent.
        /// </summary>
        private ImageList imageList2;
		/// <summary>
		/// Returns an empty array, never null, for a null node or a folder that no longer exists.
		/// </summary>
		private string[] getFilesIn(DriveTreeNode xNode)
		{
			string[] astFiles = new string[]{};

			if (xNode != null)
			{
				// getDrive supplies the folder path for the node.
				string stFolder = xNode.getDrive();
				
				if (Directory.Exists(stFolder))
				{
					// Only the files directly in the folder are returned; subfolders and their
					// contents are not.
					astFiles = Directory.GetFiles(stFolder);
				}
			}
			
			return astFiles;
		}

        /// <summary>
        /// 16x16 icons at 32-bit depth, used by the List, Details and SmallIcon views.
        /// </summary>
        private ImageList SmallImageList;
        private ColumnHeader File_Name_Column;
        private ColumnHeader File_Modified_Column;
        private ToolStripMenuItem helpToolStripMenuItem1;
		
		/// <summary>
		/// This runs before the selection changes. It fills the right pane and moves the file
		/// watchers to the new node's folders, so change events always refer to what the list
		/// shows.
		/// </summary>
		private void TreeView1BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			try
			{
				string[] astFiles = new string[]{};
				TreeNode xNode = e.Node;

				// The test is an exact type match, so a subclass of MyComputerTreeNode would take
				// the files branch.
				if (xNode.GetType() == typeof(MyComputerTreeNode))
				{
					ListHelper.addDrivesToRightPane(ListHelper.getDrivesIn(xNode), listView1, mxListIconMgr, StatusProgressBar);
				}
				else
				{
					astFiles = ListHelper.getFilesIn(xNode);
					ListHelper.addFilesToRightPane(astFiles, listView1, mxListIconMgr, mxExtListMgr, StatusProgressBar, mxPrefsModel);
				}

				// A drive node yields one folder to watch, while a folder node may yield several
				// from getFolders.
				string[] astFolders = new string[1];
				
				if (xNode.GetType() == typeof(DriveTreeNode))
				{
					astFolders[0] = ((DriveTreeNode)xNode).getDrive();
				}
				else
				{
					astFolders = ((FolderTreeNode)xNode).getFolders();
				}
				
				// Old watchers are disposed before new ones are made, so events from the previous
				// folder stop reaching UpdateList.
				foreach (FileSystemWatcher xWatcher in mxaWatchers)
				{
					xWatcher.Dispose();
				}
				
				mxaWatchers.Clear();
				
				foreach (string stFolder in astFolders)
				{
					// Null or vanished folders are skipped, because the FileSystemWatcher
					// constructor throws on a missing path.
					if (stFolder != null && Directory.Exists(stFolder))
					{
						FileSystemWatcher xWatcher = new FileSystemWatcher(stFolder);
						setupFSWatcher(xWatcher);
						mxaWatchers.Add(xWatcher);
					}
				}
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		private void ListView1MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				ListView xListView = (ListView) sender;
				// The options are recomputed from the list's current selection before the menu is
				// considered, so ghost sees the click's result.
				mxOptions.setOptions(xListView);
				ghost();
				
				// The context menu appears only for a right click with at least one item selected.
				if (e.Button == MouseButtons.Right && xListView.SelectedItems.Count > 0)
				{
					showRightClickMenu(xListView, e.Location);
				}
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// Child nodes are filled one level ahead when a node expands, so each child shows its
		/// expand marker. The progress bar is always reset in finally, even after an error.
		/// </summary>
		private void TreeView1AfterExpand(object sender, TreeViewEventArgs e)
		{
			try
			{
				int iProgress = 0;
				TreeNodeCollection xChildNodeList = e.Node.Nodes;
				// The bar runs from 0 to the child count; with 4 children it is updated to 1, 2, 3
				// and then 4.
				ProgressHelper.startProgress(0, xChildNodeList.Count, StatusProgressBar);
				
				foreach (TreeNode xNode in xChildNodeList)
				{
					// My Computer nodes are skipped but still counted, so the bar still reaches
					// its maximum.
					if (xNode.GetType() != typeof(MyComputerTreeNode))
					{
						TreeHelper.addChildNodes(xNode);
					}
					iProgress++;
					ProgressHelper.updateProgress(iProgress, StatusProgressBar);
				}
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
			finally
			{
				ProgressHelper.completeProgress(StatusProgressBar);
			}
		}	

		/// <summary>
		/// Application.Exit runs only when checkForRunningThreads returns true; otherwise the
		/// window stays open.
		/// </summary>
		private void ExitToolStripMenuItemClick(object sender, EventArgs e)
		{
			try
			{
				if (checkForRunningThreads())
				{
					Application.Exit();
				}
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// Empty strings for the old or new pair tell UpdateList whether this is a create, a delete
		/// or a rename.
		/// </summary>
		public delegate void UpdateListCallback(string stOldName, string stNewName, string stOldPath, string stNewPath);

		/// <summary>
		/// The help window is shown modeless and without an owner.
		/// </summary>
		private void HelpToolStripMenuItem1Click(object sender, EventArgs e)
		{
			try
			{
				Fortress.help.HelpForm xHelpForm = new Fortress.help.HelpForm();
				xHelpForm.Show();
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}
	
		/// <summary>
		/// Used by both the Decrypt menu item and the decrypt toolbar button.
		/// </summary>
		public void decryptToolButtonClick(object sender, EventArgs e)
		{
			try
			{
				decryptCurrentFile();
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// The local key is read at click time, so a key changed in Preferences applies straight
		/// away; ghost enables this command only when the key is non-empty.
		/// </summary>
		public void localKeyEncryptToolButtonClick(object sender, EventArgs e)
		{
			try
			{
				string stKeyLocal = mxPrefsModel.getKeyLocal();
				encryptCurrentFile(stKeyLocal);
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// Uses the remote key; ghost enables this command only for a non-empty remote key outside
		/// the free edition.
		/// </summary>
		public void publicKeyEncryptToolButtonClick(object sender, EventArgs e)
		{
			try
			{
				string stKey = mxPrefsModel.getKeyRemote();
				encryptCurrentFile(stKey);
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// The typed key is used only for this click and is never stored in mxPrefsModel.
		/// </summary>
		public void newKeyEncryptToolButtonClick(object sender, EventArgs e)
		{
			try
			{
				string stKeyNew = promptForKey();

				// A cancelled or empty key entry encrypts nothing.
				if (stKeyNew != null && stKeyNew.Length > 0)
				{
					encryptCurrentFile(stKeyNew);
				}
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

        /// <summary>
        /// After OK the list is refilled under the new settings, and the options and commands are
        /// recomputed because the keys may have changed. The form is disposed after OK or Cancel.
        /// </summary>
        private void PreferencesToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                AppPreferencesForm xPrefForm = new AppPreferencesForm(mxOptions.AppType);
                xPrefForm.setModel(mxPrefsModel);
                DialogResult xResult = xPrefForm.ShowDialog(this);
                if (xResult == DialogResult.OK)
                {
                    ListHelper.refreshListContents(listView1, mxPrefsModel);
                    mxOptions.setOptions(listView1);
                    ghost();
                }
                xPrefForm.Dispose();
                xPrefForm = null;
            }
            catch (Exception xError)
            {
                ErrorHandler.ShowUnhandledError(xError);
            }
        }
        /// <summary>
        /// Tries the local key, then the remote key, then keys typed by the user, until the file
        /// accepts one. The file streams are closed and reopened between attempts so each check
        /// starts from the beginning. On return the streams are always closed, and the key that
        /// passed is left set on fileEnc for the decrypt thread.
        /// </summary>
        private bool confirmPassword(FileEncryption fileEnc)
		{
			bool bPwdConfirmed = false;
			string stKey = mxPrefsModel.getKeyLocal();
			
			if (fileEnc != null)
			{
				// The streams are opened here, so the local key is tested without a close and
				// reopen.
				fileEnc.initialiseProcess(Encryption.DECRYPT);
				
				if (stKey != null && stKey.Length > 0)
				{
					fileEnc.setPassword(stKey);
					bPwdConfirmed = fileEnc.isPasswordValid();
				}
				
				if (!bPwdConfirmed)
				{
					stKey = mxPrefsModel.getKeyRemote();
					
					if (stKey != null && stKey.Length > 0)
					{
						fileEnc.setPassword(stKey);
						fileEnc.closeFileStreams();
						fileEnc.initialiseProcess(Encryption.DECRYPT);
						bPwdConfirmed = fileEnc.isPasswordValid();
					}
					
					// In the free edition, only the local key can confirm a file. Once it fails,
					// the dialog is shown and the result is false.
					if (mxOptions.AppType == 0)
					{
						InvalidKeyDlg xKeyDlg = new InvalidKeyDlg();
						xKeyDlg.ShowDialog(this);
						bPwdConfirmed = false;
					}
					else
					{
						// Repeats the prompt until a key is valid. An empty entry or a cancel
						// returns false.
						while (!bPwdConfirmed)
						{
							stKey = promptForKey();
							if (stKey == null || stKey.Length == 0)
							{
								bPwdConfirmed = false;
								break;
							}
							else
							{
								fileEnc.setPassword(stKey);
								fileEnc.closeFileStreams();
								fileEnc.initialiseProcess(Encryption.DECRYPT);
								bPwdConfirmed = fileEnc.isPasswordValid();
							}
						}
					}
				}
			}

			if (fileEnc != null)
			{
				// Closed on every path, including when the loop ends through break.
				fileEnc.closeFileStreams();
			}

			return bPwdConfirmed;
		}
		
		/// <summary>
		/// Returns null when the dialog is not closed with OK. The key is otherwise returned as
		/// typed, so it can be empty.
		/// </summary>
		private string promptForKey()
		{
			string stNewKey = null;
			AppSecurity xPassword = new AppSecurity();

			xPassword.setTitle("Enter File Key");
			xPassword.setLabel("New Key");
			xPassword.ShowDialog(this);
			
			if (xPassword.DialogResult == DialogResult.OK)
			{
				stNewKey = xPassword.getPwd();
			}
			
			return stNewKey;
		}

		private void decryptCurrentFile()
		{
			string[] astFiles = getSelectedFileNames();
			
			if (astFiles != null && astFiles.Length > 0)
			{
				for (int iCount = 0; iCount < astFiles.Length; iCount++)
				{
					// Only files ending in ".enc" are decrypted; encryptCurrentFile takes the
					// opposite set. The "blank" key is replaced by confirmPassword before any
					// thread starts.
					if (File.Exists(astFiles[iCount]) && astFiles[iCount].EndsWith(".enc"))
					{
						// The delete-input-file preference is read once for each file.
						FileEncryption fileEncryption = new FileEncryption(astFiles[iCount], "blank", mxPrefsModel.getDelInputFile(), false, StatusProgressBar);
						
						if (confirmPassword(fileEncryption))
						{
							// Each file gets its own thread. These threads are not added to
							// mxThreadArrayList, so checkForRunningThreads does not see them.
							EncryptFileThread efThread = new EncryptFileThread(fileEncryption, 2);
							Thread thread = new Thread(new ThreadStart(efThread.startThread));
							thread.Start();
						}
					}
				}
			}
		}

        /// <summary>
        /// stKey is used as given; the callers decide whether an empty key is allowed.
        /// </summary>
        private void encryptCurrentFile(string stKey)
		{
			string[] astFiles = getSelectedFileNames();
			
			if (astFiles != null && astFiles.Length > 0)
			{
				for (int iCount = 0; iCount < astFiles.Length; iCount++)
				{
					if (File.Exists(astFiles[iCount]) && !(astFiles[iCount].EndsWith(".enc")))
					{
						FileEncryption fileEncryption = new FileEncryption(astFiles[iCount], stKey, mxPrefsModel.getDelInputFile(), false, StatusProgressBar);
						// One thread per file, and none are added to mxThreadArrayList.
						EncryptFileThread efThread = new EncryptFileThread(fileEncryption, 1);
						Thread thread = new Thread(new ThreadStart(efThread.startThread));
						thread.Start();
					}
				}
			}
		}
		
		/// <summary>
		/// A selected folder adds only its top-level files, without recursion. If no files are
		/// collected, the result has one entry per selected item and every entry is null. If
		/// nothing is selected, the result has length 0. Callers must tolerate null entries.
		/// </summary>
		private string[] getSelectedFileNames()
		{
			string[] astFileNames = null;
			ArrayList arraySelectedFiles = new ArrayList();
			
			ListView.SelectedListViewItemCollection xItems = listView1.SelectedItems;
			
			astFileNames = new string[xItems.Count];
			
			foreach (ListViewItem xItem in xItems)
			{
				// The Tag of each item holds its full path, and the displayed text is not used.
				string stName = (string)xItem.Tag;

				// A folder is tested before a file, so a path that is a folder is always expanded.
				if (Directory.Exists(stName))
				{
					getContentsOfFolder(stName ,arraySelectedFiles);
				}
				else if (File.Exists(stName))
				{
					arraySelectedFiles.Add(stName);
				}
			}
			
			if (arraySelectedFiles.Count > 0)
			{
				astFileNames = new string[arraySelectedFiles.Count];
				arraySelectedFiles.CopyTo(astFileNames);
			}
			
			return astFileNames;
		}
		
		/// <summary>
		/// Enables commands from the current options and the stored keys. In the free edition
		/// (AppType 0), the public-key and new-key encrypt commands always stay disabled. The menu
		/// items, toolbar buttons and context menu must stay in step, so every state change ends
		/// here.
		/// </summary>
		private void ghost()
		{
			bool bLocalActive = false;
			bool bRemoteActive = false;
			bool bNewActive = false;
			
			// Decrypt depends only on mbDecrypt. Encrypt sub-commands also depend on the keys and
			// AppType.
			decryptToolStripMenuItem.Enabled = mxOptions.mbDecrypt;
			encryptToolStripMenuItem.Enabled = mxOptions.mbEncrypt;
		
			if (mxOptions.mbEncrypt)
			{
				string stLocalKey = mxPrefsModel.getKeyLocal();
				string stRemoteKey = mxPrefsModel.getKeyRemote();
			
				if (stLocalKey != null && stLocalKey.Length > 0)
				{
					bLocalActive = true;
				}
			
				// For example, with AppType 0, mbEncrypt true and both keys non-empty, only the
				// local-key commands end up enabled.
				if (stRemoteKey != null && stRemoteKey.Length > 0 && (mxOptions.AppType != 0))
				{
					bRemoteActive = true;
				}
			
				if (mxOptions.AppType != 0)
				{
					bNewActive = true;
				}
			}
			
			this.useLocalKeyToolStripMenuItem.Enabled = bLocalActive;
			this.usePublicKeyToolStripMenuItem.Enabled = bRemoteActive;
			this.useANewKeyToolStripMenuItem.Enabled = bNewActive;

			this.localKeyToolButton.Enabled = bLocalActive;
			this.publicKeyToolButton.Enabled = bRemoteActive;
			this.newKeyToolButton.Enabled = bNewActive;
			
			this.decryptToolButton.Enabled = mxOptions.mbDecrypt;
			
			ghostRightClickMenu();
		}

		/// <summary>
		/// Icons are shared between the two image lists through this manager.
		/// </summary>
		private void setupIconListMgr() 
		{
			this.mxListIconMgr = new IconListManager(this.SmallImageList, this.LargeImageList);
		}

		private void setupFSWatcher(FileSystemWatcher xWatcher)
		{
			// Only name-level changes are watched. Because content edits are not reported, the
			// list is not updated when a file's size or date changes.
			xWatcher.NotifyFilter = NotifyFilters.DirectoryName | NotifyFilters.FileName;
			// With NotifyFilter limited to names, Changed events are rare, and OnChanged ignores
			// them anyway.
			xWatcher.Filter = "*";
			xWatcher.Changed += new FileSystemEventHandler(OnChanged);
			xWatcher.Created += new FileSystemEventHandler(OnChanged);
			xWatcher.Deleted += new FileSystemEventHandler(OnChanged);
			xWatcher.Renamed += new RenamedEventHandler(OnRenamed);
			// Events are enabled last, after all four handlers are attached.
			xWatcher.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Runs on a watcher thread, so the list is changed only through Invoke on the UI thread.
		/// Changed events reach here but are ignored.
		/// </summary>
		private void OnChanged(object source, FileSystemEventArgs e)
		{
			try
			{
				// The empty string marks the unused pair. A created file a.txt sends ("", "a.txt",
				// "", its full path), which selects the create branch in UpdateList.
				string stBasic = "";

				switch (e.ChangeType)
				{
					case WatcherChangeTypes.Created:
						listView1.Invoke(new UpdateListCallback(this.UpdateList), new object[] { stBasic, e.Name, stBasic, e.FullPath });
						break;
					case WatcherChangeTypes.Deleted:
						listView1.Invoke(new UpdateListCallback(this.UpdateList), new object[] { e.Name, stBasic, e.FullPath, stBasic });
						break;
				}
			}
			catch (FileNotFoundException)
			{
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// A rename passes all four values non-empty, which selects the rename branch in
		/// UpdateList.
		/// </summary>
		private void OnRenamed(object source, RenamedEventArgs e)
		{
			try
			{
				// Invoke blocks the watcher thread until UpdateList has finished on the UI thread.
				listView1.Invoke(new UpdateListCallback(this.UpdateList), new object[] { e.OldName, e.Name, e.OldFullPath, e.FullPath });
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		/// <summary>
		/// The case is chosen by which pair is empty. Both pairs set means rename, only the new
		/// pair means create, and only the old pair means delete. Any other mix changes nothing.
		/// </summary>
		private void UpdateList(string stOldFile, string stNewFile, string stOldPath, string stNewPath)
		{
			// Despite the name, true means processing continues and false stops it.
			bool bExit = true;

			if (listView1 == null)
			{
				bExit = false;
			}

			if (bExit)
			{
				// A null in any argument stops processing, and nothing changes.
				if (stOldFile == null || stNewFile == null || stOldPath == null || stNewPath == null)
				{
					bExit = false;
				}
			}

			if (bExit)
			{
				if (stOldFile.Length > 0 && stOldPath.Length > 0 && stNewFile.Length > 0 && stNewPath.Length > 0)
				{
					// The name must match a whole item text, and the Tag path comparison makes
					// sure the item really is the renamed or deleted file.
					ListViewItem xListItem = (listView1.Items.Count > 0) ? listView1.FindItemWithText(stOldFile, false, 0, false) : null;

					if (xListItem != null && stOldPath.CompareTo((string)xListItem.Tag) == 0)
					{
						xListItem.Text = stNewFile;
						xListItem.Tag = stNewPath;
					}

					// Options and commands are recomputed even when no item matched.
					mxOptions.setOptions(listView1);
					ghost();
				}
				else if (stOldFile.Length == 0 && stOldPath.Length == 0 && stNewFile.Length > 0 && stNewPath.Length > 0)
				{
					// The file is added only if no item already has the new name, so a file that
					// was already listed is not duplicated.
					if (listView1.Items.Count == 0 || listView1.FindItemWithText(stNewFile, false, 0, false) == null)
					{
						string[] astFiles = new string[1];
						astFiles[0] = stNewPath;
						// The single path goes through the same append routine as a full refill,
						// so its icon and columns are built the same way.
						ListHelper.appendFilesToRightPane(astFiles, listView1, mxListIconMgr, mxExtListMgr, StatusProgressBar, mxPrefsModel);
					}

					mxOptions.setOptions(listView1);
					ghost();
				}
				else if (stOldFile.Length > 0 && stOldPath.Length > 0 && stNewFile.Length == 0 && stNewPath.Length == 0)
				{
					ListViewItem xListItem = (listView1.Items.Count > 0) ? listView1.FindItemWithText(stOldFile, false, 0, false) : null;

					// Only an item whose Tag equals the deleted path is removed, so a same-named
					// item from another watched folder is left alone.
					if (xListItem != null && stOldPath.CompareTo((string)xListItem.Tag) == 0)
					{
						listView1.Items.Remove(xListItem);
					}

					mxOptions.setOptions(listView1);
					ghost();
				}
			}
		}

		public void openSelectedFile()
		{
			string[] astSelFiles = getSelFiles();

			// In the free edition, ".enc" files are not opened; the demo form is shown instead.
			// Other files open with their associated program. The open threads are kept in
			// mxThreadArrayList so that exit can warn about them.
			for (int i = 0; i < astSelFiles.Length; i++)
			{
				if (Path.GetExtension(astSelFiles[i]).CompareTo(".enc") == 0)
				{
					if(mxOptions.AppType == 0)
					{
						Fortress.demoForm.DemoForm xDemoForm = new Fortress.demoForm.DemoForm();
						xDemoForm.ShowDialog();
						
						xDemoForm = null;
					}
					else
					{
						// Both stored keys are passed, and the opener thread is started without a
						// confirmPassword step.
						EncryptFileOpen eOpen = new EncryptFileOpen(astSelFiles[i], true, mxPrefsModel.getKeyLocal(), mxPrefsModel.getKeyRemote());
						Thread threadOpen = new Thread(new ThreadStart(eOpen.openFile));
						threadOpen.Start();
						mxThreadArrayList.Add(threadOpen);
					}
				}
				else if (astSelFiles[i].Length > 0)
				{
					ShellHelper.Open(astSelFiles[i]);
				}
			}
		}

		private void ListView1DoubleClick(object sender, EventArgs e)
		{
			try
			{
				ListView xList = (ListView)sender;
				ListView.SelectedListViewItemCollection xItems = xList.SelectedItems;

				// Only a single selection is acted on. A folder moves the tree to its child node,
				// and a file is opened.
				if (xItems.Count == 1)
				{
					foreach (ListViewItem xItem in xItems)
					{
						string stFolder = (string)xItem.Tag;

						if (Directory.Exists(stFolder))
						{
							TreeNode xFolderNode = treeView1.SelectedNode;
							// Setting SelectedNode below raises BeforeSelect and AfterSelect,
							// which refill the list and move the watchers to the child folder.
							TreeNode xChildFolder = ((AppTreeNode)xFolderNode).getChildNodeForName(stFolder);

							if (xChildFolder != null)
							{
								treeView1.SelectedNode = xChildFolder;
							}

						}
						else if (File.Exists(stFolder))
						{
							openSelectedFile();
						}
					}
				}
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}

		private void getContentsOfFolder(string stName, ArrayList xSelectedFiles)
		{
			// Does nothing when the folder is null or missing, or when the list is null.
			if (stName != null && Directory.Exists(stName) && xSelectedFiles != null)
			{
				string[] astContents = Directory.GetFiles(stName);

				if (astContents != null && astContents.Length > 0)
				{
					for (int iCount = 0; iCount < astContents.Length; iCount++)
					{
						xSelectedFiles.Add(astContents[iCount]);
					}
				}
			}
		}
		
		/// <summary>
		/// The question is asked once for each live open thread. A Cancel on any of them blocks the
		/// exit.
		/// </summary>
		private bool checkForRunningThreads()
		{
			bool bException = true;
			
			foreach (Thread thread in mxThreadArrayList)
			{
				if (thread.IsAlive)
				{
					DialogResult xResult = MessageBox.Show("Changes will be lost if you exit!", "Files still open", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					if (xResult == DialogResult.Cancel)
					{
						bException = false;
					}
				}
			}
			
			return bException;
		}
		
		private void TileViewSelected(object sender, System.EventArgs e)
		{
			// Tiles use the 180x36 TileSize set in InitializeComponent.
			this.listView1.View = View.Tile;
		}

		private void DetailViewSelected(object sender, System.EventArgs e)
		{
			this.listView1.View = View.Details;
			// When the columns are empty, only name, type and size are added back; the Last
			// Modified column is not restored.
			if (this.listView1.Columns.Count == 0)
				this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.File_Name_Column, this.File_Type_Column , this.File_Size_Column });
		}
		
		private void ListViewSelected(object sender, System.EventArgs e)
		{
			this.listView1.View = View.List;
		}
		
		private void SmlIconViewSelected(object sender, System.EventArgs e)
		{
			this.listView1.View = View.SmallIcon;
		}

		private void LgeIconViewSelected(object sender, System.EventArgs e)
		{
			// Large icons come from LargeImageList through mxListIconMgr.
			this.listView1.View = View.LargeIcon;
		}
		
		/// <summary>
		/// The view group advances first, and the view follows its new index, wrapping from Small
		/// Icons back to Tile.
		/// </summary>
		private void checkNextItem(object sender, System.EventArgs e)
		{
			viewButtonGroup.checkNextItem(sender, e);
			
			// Each case calls the same handler that the matching menu item uses.
			switch (viewButtonGroup.SelectedIndex())
			{
				case TILE_VIEW_INDEX:
					TileViewSelected(sender, e);
					break;

				case DETAILS_VIEW_INDEX:
					DetailViewSelected(sender, e);
					break;
					
				case LIST_VIEW_INDEX:
					ListViewSelected(sender, e);
					break;
					
				case LGE_ICON_VIEW_INDEX:
					LgeIconViewSelected(sender, e);
					break;
					
				case SML_ICON_VIEW_INDEX:
					SmlIconViewSelected(sender, e);
					break;
				
				default:
					break;
			}
			
		}
		
		private void TreeView1AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				TreeNode xNode = e.Node;
				// An empty string stays on the label only if the node's method returns it.
				string stPrimaryFolder = "";
				
				// Every node that is not a DriveTreeNode is cast to FolderTreeNode, so other node
				// types throw here and are reported through ErrorHandler.
				if (xNode.GetType() == typeof(DriveTreeNode))
				{
					stPrimaryFolder = ((DriveTreeNode)xNode).getDrive();
				}
				else
				{
					stPrimaryFolder = ((FolderTreeNode)xNode).getPrimaryFolder();
				}
				
				StatusFolderIndicatorLabel.Text = stPrimaryFolder;
				// The list was refilled in BeforeSelect, so the options are re-derived after that
				// refill and the commands follow.
				mxOptions.setOptions(listView1);
				ghost();
			}
			catch (Exception xError)
			{
				ErrorHandler.ShowUnhandledError(xError);
			}
		}
		
		
	}
}
