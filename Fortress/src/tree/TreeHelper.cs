using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Fortress.tree
{
	/// <summary>
	/// TreeHelper
	/// </summary>
	public static class TreeHelper
	{
		/// <summary>
		/// add child nodes based on parent node's path
		/// *recursive
		/// </summary>
		public static void	addChildNodes( TreeNode	xParentNode )
		{
			// Keeps the array non-null even though getFoldersIn replaces it.
			string[]	stNewFolders	=	new string[0];

			/**
        	 * Unless it's DesktopFolderTreeNode, remove all existing child nodes.
        	 */
        	if ( xParentNode.GetType() != typeof(DesktopFolderTreeNode) )
        	{
        		// The desktop node keeps its children because the home and MyComputer nodes were
        		// already added under it before its own folders are listed.
        		xParentNode.Nodes.Clear();
        	}

			//	get folder list
			stNewFolders	=	getFoldersIn( xParentNode );

			if ( stNewFolders != null )
			{
				//	add new folder node to parent when it's new
				foreach ( string stFldr in stNewFolders )
				{
					addNewFolderNode( xParentNode, stFldr );
				}
			}
		}

		/// <summary>
		/// Make tree.
		/// </summary>
		public static void	setupTree( TreeView xTreeView ) {
			string	stHomePath		=	Environment.GetFolderPath( Environment.SpecialFolder.Personal );				// UserName's Documents
			string	stPublicPath	=	tools.PublicFolderHelper.GetAllUsersDesktopFolderPath();	// Public Folder path:
			string	stOsName		=	Environment.OSVersion.Platform.ToString();

			// Drops the last path segment, so the home node points at the folder holding
			// Documents.
			stHomePath	=	stHomePath.Remove(stHomePath.LastIndexOf(Path.DirectorySeparatorChar));

			// Tree Nodes
			DesktopFolderTreeNode	xDskNode			=	new DesktopFolderTreeNode(
																"Desktop",
																Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
																new String[] {stPublicPath}
															);
			MyComputerTreeNode		xMyComputerNode		=	new MyComputerTreeNode(
																"MyComputer",
																Environment.GetFolderPath( Environment.SpecialFolder.MyComputer )
															);
			MyFolderTreeNode		xHomeNode			=	new MyFolderTreeNode(
																Environment.UserName,
																stHomePath
															);

			//	Setting
			xTreeView.Nodes.Clear();
			xTreeView.Nodes.Add( xDskNode );													//	It's also root.
			xDskNode.Nodes.Add( xHomeNode );
			// Home folders are listed before the drives and desktop folders, so the tree shows
			// them in that order.
			addChildNodes( xHomeNode );

			xDskNode.Nodes.Add( xMyComputerNode );
			addDriveNodes( xMyComputerNode );

			//	add desktop's child folders
			addChildNodes( xDskNode );
		}

		/// <summary>
		/// get the folder list contained in xNode's path.
		/// </summary>
		private static string[]	getFoldersIn( TreeNode	xNode ) {
			string[]	stCurrent	=	new string[0];

			if ( xNode != null )
			{
				//	get selected node's sub floders
				string[]	stChilds	=	new string[1];

				if ( xNode.GetType() == typeof(DriveTreeNode) ) {
					// A drive node lists its own root, so the drive path is used as the single
					// folder to scan.
					DriveInfo	xDrvInfo	=	new DriveInfo( ((DriveTreeNode)xNode).getDrive() );

					// Reading VolumeLabel on a drive that is not ready would throw, so IsReady is
					// checked first.
					if	(
							xDrvInfo.IsReady == true &&
							xDrvInfo.VolumeLabel.CompareTo( "Offline" ) != 0
						)	{
						stChilds[0]	=	((DriveTreeNode)xNode).getDrive();
					}
				}
				else {
					// Any node that is neither a DriveTreeNode nor null must be a FolderTreeNode,
					// or this cast throws.
					stChilds	=	((FolderTreeNode)xNode).getFolders();
				}

				ArrayList	xFoldersColl	=	new ArrayList();

				//	Loop
				foreach ( string stChildDir in stChilds ) {
					//	get availbale sub directory
					if (
							stChildDir != null				&&
							stChildDir.Length > 0			&&
							Directory.Exists(stChildDir)	== true
						)
					{
						// Folders the user may not open are skipped quietly instead of stopping
						// the whole listing.
						try
						{
							// Returns null for an empty directory, which the null check below
							// treats as no subfolders.
							string[]	stDirs	=	removeUnavailableFolders( Directory.GetDirectories( stChildDir ) );

							//	add to all seletced folders
							if ( stDirs != null )
							{
								foreach ( string stFldr in stDirs )
								{
									xFoldersColl.Add( stFldr );
								}
							}

						}	//	try
						catch ( UnauthorizedAccessException )
						{
						}

					}	//	if
				}

				stCurrent	=	new string[xFoldersColl.Count];
				xFoldersColl.CopyTo( stCurrent );
			}

			return stCurrent;
		}

		/// <summary>
		/// create folder node, add to parent node as child node
		/// </summary>
		private static void	addNewFolderNode( TreeNode	xParentNode, string	stFolder )
		{
			if ( xParentNode != null && stFolder != null && Directory.Exists(stFolder) == true )
			{
				// The node title is the text after the last separator, e.g. "C:\\Users\\Bob" gives
				// "Bob".
				FolderTreeNode	xNode	=	new FolderTreeNode( stFolder.Substring(stFolder.LastIndexOf(Path.DirectorySeparatorChar)+1), stFolder );

				xParentNode.Nodes.Add( xNode );

				// Recurses only under an expanded parent, so collapsed branches are not walked to
				// full depth.
				if ( xNode.Parent.IsExpanded == true )
				{
					addChildNodes( xNode );
				}
			}
		}

		/// <summary>
		/// add drivers to My Computer node
		/// </summary>
		private static void addDriveNodes( FolderTreeNode xParentNode )
		{
			DriveInfo[]	xDrives		=	DriveInfo.GetDrives();

			foreach ( DriveInfo	xDrive in xDrives )
			{
				DriveType	xDriveType	=	xDrive.DriveType;
				string		stDriveName	=	xDrive.Name;
				string		stTitle		=	"";
				int			nIndex;

				nIndex		=	stDriveName.IndexOf(Path.DirectorySeparatorChar);
				// Cuts the name at the first separator, e.g. "C:\\" becomes "C:".
				stDriveName	=	stDriveName.Remove( nIndex, stDriveName.Length - nIndex );

				if ( xDrive.IsReady == true )
				{
					stTitle	=	xDrive.VolumeLabel + " (" + stDriveName + ")";
				}
				else
				{
					// A drive that is not ready has no readable label, so its type is shown
					// instead.
					stTitle	=	xDrive.DriveType + " (" + stDriveName + ")";
				}

				DriveTreeNode	xDriveNode	=	new DriveTreeNode(stTitle, xDrive.Name, xDriveType);

				xParentNode.Nodes.Add( xDriveNode );
			}
		}

		/// <summary>
		/// remove the folders of which the target path is unavailable
		/// </summary>
		private static string[] removeUnavailableFolders( string[]	stInFolders )
		{
			string[]	stReturnFolders	=	null;

			if ( stInFolders != null && stInFolders.Length > 0 )
			{
				ArrayList	xArrayList	=	new ArrayList();

				foreach ( string stFolder in stInFolders )
				{
					try
					{
						if ( Directory.Exists(stFolder) )
						{
							// Used only to probe access: an UnauthorizedAccessException drops the
							// folder from the result.
							Directory.GetAccessControl( stFolder );
							xArrayList.Add( stFolder );
						}
					}
					catch ( UnauthorizedAccessException )
					{
                	}
					catch ( PlatformNotSupportedException )
					{
						// Mono cannot read access rules: the folder is kept, and an unreadable
						// one is still skipped where it is listed.
						xArrayList.Add( stFolder );
					}

				}	//	foreach

				stReturnFolders	=	new string[xArrayList.Count];
				int i = 0;
				foreach ( object xItem in xArrayList )
				{
					stReturnFolders[i++]	=	(string)xItem;
				}
			}

			// Null when the input is null or empty; callers check for it.
			return	stReturnFolders;
		}
	}
}
