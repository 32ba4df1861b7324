/*
 * Fills a Windows Forms ListView with drive or file rows and colours rows for encrypted files. The
 * add methods clear the view and the icon lists, then hand off to the append methods. Those
 * methods build every row in memory and add them in one AddRange call. Each row gets an icon
 * index, a display name, a Tag holding the full path or drive name, and detail columns. getFilesIn
 * supplies the paths for a tree node, with sorted folders before sorted files. setListItemColours
 * runs on each new file row and again from refreshListContents. It tests each .enc file against
 * the local and then the remote password to choose its background, and gives every row an inverted
 * foreground.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using daldalin;
using Fortress.tree;
using Fortress.tools;
using Fortress.Preferences;



namespace Fortress.list {
	public class ListHelper {

		#region Constructors
		public ListHelper() {
		}
		#endregion



		#region Public Methods

		/**
		 * Clear the right panel of any drives or files before
		 * adding the new drives list.
		 */
		public static void addDrivesToRightPane(DriveInfo[] xDrives, ListView xListView, IconListManager xListIconMgr, ToolStripProgressBar xProgressBar) {

			// Rows and cached icons are cleared together before the append step adds new ones.
			xListView.Items.Clear();
			xListIconMgr.ClearLists();

			appendDrivesToRightPane(xDrives, xListView, xListIconMgr, xProgressBar);
		}


		/**
		 * Clear the right panel of any drives or files before
		 * adding the new file list.
		 */
		public static void addFilesToRightPane(String[] staFiles, ListView xListView, IconListManager xListIconMgr, ExtensionListManager xExtListMgr, ToolStripProgressBar xProgressBar, AppPreferencesModel xPrefsModel) {
			
			xListView.Items.Clear();
			xListIconMgr.ClearLists();
				
			appendFilesToRightPane(staFiles, xListView, xListIconMgr, xExtListMgr, xProgressBar, xPrefsModel);
		}


		/**
		 * Add the array of drives to the right panel view
		 */
		public static void appendDrivesToRightPane(DriveInfo[] xDrives, ListView xListView, IconListManager xListIconMgr, ToolStripProgressBar xProgressBar) {

			int length = xDrives.Length;
			ListViewItem[] drvItemList = null;

			// An empty drive array leaves the view and progress bar untouched.
			if (length > 0) {

				ArrayList drvItemAList = new ArrayList();
				ListViewItem drvItem = null;

				ProgressHelper.startProgress(0, length, xProgressBar);

				foreach (DriveInfo drive in xDrives) {

					drvItem = new ListViewItem();

					// AddDriveIcon can return -1, in which case ImageIndex is left at its default.
					int index = xListIconMgr.AddDriveIcon(drive);
					drvItem.Text = drive.Name;
					drvItem.Tag = drive.Name;

					if (index != -1) {
						drvItem.ImageIndex = index;
					}

					drvItem.SubItems.Add(drive.DriveType.ToString());

					// AvailableFreeSpace is only read on a ready drive, since DriveInfo throws for
					// one that is not ready.
					if (drive.IsReady) {
						drvItem.SubItems.Add(drive.AvailableFreeSpace.ToString());
					}
					else {
						drvItem.SubItems.Add("Not Ready");
					}

					drvItemAList.Add(drvItem);
				}

				drvItemList = new ListViewItem[drvItemAList.Count];
				drvItemAList.CopyTo(drvItemList);

				xListView.Items.AddRange(drvItemList);
				ProgressHelper.completeProgress(xProgressBar);
			}
		}

		/**
		 * Take passed array of filenames and apply icons to the right panel view
		 */
		public static void appendFilesToRightPane(String[] staFiles, ListView xListView, IconListManager xListIconMgr, ExtensionListManager xExtListMgr, ToolStripProgressBar xProgressBar, AppPreferencesModel xPrefsModel) {

			// Counting starts at 1, so after the first file the bar shows one of Length. Null
			// entries are skipped without advancing it.
			int progress = 1;
			String stFileType = "";
			String stFileSize = "";
			String stLastMod = "";
			ListViewItem[] fileItemList = null;
			
			if (staFiles.Length > 0) { 
			
				ArrayList fileItemAList = new ArrayList();

				ProgressHelper.startProgress(0, staFiles.Length, xProgressBar);

				foreach (String fileName in staFiles) {

					ListViewItem fileItem = null;

					if (fileName != null) {

						stFileType = "";
						stFileSize = "";
						stLastMod = "";

						int index = xListIconMgr.AddFileIcon(fileName);
						fileItem = new ListViewItem();
						fileItem.ImageIndex = index;
						// With no separator, LastIndexOf gives -1 and the whole name is kept.
						fileItem.Text = fileName.Substring(fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
						fileItem.Tag = fileName;

						if (File.Exists(fileName)) {

							FileInfo info = new FileInfo(fileName);

							int ix = fileName.LastIndexOf(".");

							// A dot counts as an extension only after the last separator, so a
							// dotted folder such as dir.v1\readme gets no type.
							if (ix > fileName.LastIndexOf(Path.DirectorySeparatorChar) && ix < fileName.Length) {
                                stFileType = xExtListMgr.GetFileType(fileName.Substring(ix));
							}

							// Size is rounded up to whole kilobytes of 1000 bytes. For example,
							// 1500 bytes gives 1 remainder 500, which becomes 2 KB. A 0-byte file
							// stays at 0 and keeps an empty size.
							long size = info.Length;
							long rem = (size % 1000);

							size = (size / 1000);
							if (rem > 0) {
								size++;
							}
							if (size > 0) {
								stFileSize = size + " KB";
							}

							stLastMod = info.LastWriteTime.ToString();
						} // if it is a directory, the size remains empty

						// Column order is type, last modified, then size. Folders fail File.Exists
						// and get three empty columns.
						fileItem.SubItems.Add(stFileType);
						fileItem.SubItems.Add(stLastMod);
						fileItem.SubItems.Add(stFileSize);

						setListItemColours(fileItem, xPrefsModel);

						fileItemAList.Add(fileItem);
						ProgressHelper.updateProgress(progress, xProgressBar);
						progress++;
					}
				}

				fileItemList = new ListViewItem[fileItemAList.Count];

				fileItemAList.CopyTo(fileItemList);

				xListView.Items.AddRange(fileItemList);
				ProgressHelper.completeProgress(xProgressBar);
			}
		}

		public static DriveInfo[] getDrivesIn(TreeNode xNode) {

			DriveInfo[] drives = null;

			// An exact type match, so subclasses of MyComputerTreeNode return null too.
			if (xNode.GetType() == typeof(MyComputerTreeNode)) {

				drives = DriveInfo.GetDrives();
			}

			return drives;
		}

		public static String[] getFilesIn(TreeNode xNode) {

			// A null node yields this empty array rather than null.
			String[] stDirList = new String[0];

			if (xNode != null) {

				String[] staStrHolder = new String[1];
				ArrayList dirList = new ArrayList();
				ArrayList fileList = new ArrayList();

				// Any node that is not a DriveTreeNode is cast to FolderTreeNode. getFolders may
				// name several directories, and their contents are merged.
				if (xNode.GetType() == typeof(DriveTreeNode)) {
					// a drive was passed in
					DriveTreeNode drvNode = (DriveTreeNode) xNode;
					staStrHolder[0] = drvNode.getDrive();
				} else {
					// a folder was passed in
					FolderTreeNode fldrNode = (FolderTreeNode) xNode;
					staStrHolder = fldrNode.getFolders();
				}

				foreach (String stDir in staStrHolder) {

					if (Directory.Exists(stDir)) {

						// Both listings are read before anything is added. If either is refused,
						// that directory adds nothing at all.
						try {
							// Get a list of all the sub directories
							String[] stDirs = Directory.GetDirectories(stDir);
							String[] stFiles = Directory.GetFiles(stDir);

							foreach (String stDirName in stDirs) {
								dirList.Add(stDirName);
							}
							foreach (String stFileName in stFiles) {
								fileList.Add(stFileName);
							}
						} catch (UnauthorizedAccessException) {
							// we're not authorised to view the contents of the subdirectory; don't add it to the list
						}
					}
				}

				// Folders and files are sorted separately by full path with ArrayList's default
				// comparer, then copied in with folders first.
				stDirList = new String[dirList.Count + fileList.Count];
				dirList.Sort();
				fileList.Sort();

				int ix = 0;

				foreach (String stDirName in dirList) {
					stDirList[ix] = stDirName;
					ix++;
				}

				foreach (String stFileName in fileList) {
					stDirList[ix] = stFileName;
					ix++;
				}
			}

			return stDirList;
		}

		/// <summary>
		/// Recolours every row already in the view using the current preferences.
		/// </summary>
		public static void refreshListContents(ListView xListView, AppPreferencesModel xPrefsModel) {

			if (xListView != null) {

				foreach (ListViewItem item in xListView.Items) {

					setListItemColours(item, xPrefsModel);
				}
			}
		}
		#endregion



		#region Private Methods
		/**
		 * Check if this file is encrypted.
		 * 
		 * If suffix is .enc.
		 */
		private static bool isFileEncrypted(String stFileName) {

			bool fRet = false;

			// The name must be longer than 4 characters, so ".enc" alone is not treated as
			// encrypted. CompareTo is case-sensitive, so ".ENC" does not match.
			if (stFileName != null && stFileName.Length > 4) {

				String stFileExtn = Path.GetExtension(stFileName);

				if (stFileExtn.CompareTo(".enc") == 0) {
					fRet = true;
				}
			}
			return fRet;
		}

		/**
		 * Determine the type of encryption used on this file by 
		 * checking against the local and remote application passwords.
		 * 
		 * Local password takes precedence over remote password if
		 * they are the same.
		 */
		private static int getEncryptionType(String stFileName, AppPreferencesModel xPrefsModel) {

			// The result stays OTHER_ENCRYPTION unless a password validates, and it is reset to
			// that on any exception.
			int iRet = Options.OTHER_ENCRYPTION;

			String stLocalPassword = xPrefsModel.getKeyLocal();	
			FileEncryption fe = null;
			
			try {
				fe = new FileEncryption(stFileName, stLocalPassword, false, false, null);

				fe.initialiseProcess(Encryption.DECRYPT);

				// The local password is tried first and wins when both would validate. An empty or
				// null password is never tested as a match.
				if (stLocalPassword != null && stLocalPassword.Length > 0 && fe.isPasswordValid()) {
					// local takes precedence if the password is the same
					iRet = Options.LOCAL_ENCRYPTION;
				} else {
					String stRemotePassword = xPrefsModel.getKeyRemote();

					// The streams are closed and the decrypt process is started again before the
					// remote password is checked.
					fe.closeFileStreams();
					fe.initialiseProcess(Encryption.DECRYPT);

					fe.setPassword(stRemotePassword);
					if (stRemotePassword != null && stRemotePassword.Length > 0 && fe.isPasswordValid()) {
						iRet = Options.REMOTE_ENCRYPTION;
					}
				}
				fe.closeFileStreams();
				fe = null;

			} catch (Exception) {
				fe.closeFileStreams();
				iRet = Options.OTHER_ENCRYPTION;
			}

			return iRet;
		}

		/**
		 * Invert each colour and pass back a new one
		 */
		private static Color getInverseColour(Color baseColor) {

			return Color.FromArgb(baseColor.A, invertColour(baseColor.R), invertColour(baseColor.G), invertColour(baseColor.B));
		}

		/**
		 * Get the inverse but make sure it's some way off
		 */
		private static int invertColour(int iClr) {

			// The result stays within 0–255. The 50 is added only for channels of 103 or more,
			// whose inverse is at most 152. For example, 128 gives 127 and then 177, while 10
			// gives 245 unchanged.
			int iRet = (255 - iClr);

			if ((iRet - iClr) <= 50) {
				iRet += 50;
			}
			return iRet;
		}


		private static void setListItemColours(System.Windows.Forms.ListViewItem xListViewItem, AppPreferencesModel xPrefsModel) {

			if (xListViewItem != null && xPrefsModel != null && isFileEncrypted(xListViewItem.Text)) {

				// The name check uses the row text, but decryption opens the full path kept in
				// Tag.
				int iEncryptType = getEncryptionType((String)xListViewItem.Tag, xPrefsModel);

				switch (iEncryptType) {
					case Options.LOCAL_ENCRYPTION:
						xListViewItem.BackColor = xPrefsModel.getBackgroundLocal();
						break;
					case Options.REMOTE_ENCRYPTION:
						xListViewItem.BackColor = xPrefsModel.getBackgroundRemote();
						break;
					default:
						xListViewItem.BackColor = xPrefsModel.getBackgroundOther();
						break;
				}
			}
			// The foreground is set for every row, including unencrypted ones that keep their
			// current background.
			xListViewItem.ForeColor = getInverseColour(xListViewItem.BackColor);
		}
		#endregion
	}
}
