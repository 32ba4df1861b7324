using System;

namespace Fortress.tree
{
	/// <summary>
	/// The tree's root: the user's desktop, together with other desktop folders such as the
	/// one shared by all users.
	/// </summary>
	public class DesktopFolderTreeNode : FolderTreeNode
	{
		private string[]	mstaOtherFolders;

		public DesktopFolderTreeNode( string stTitle, string stFolder, string[] stOtherFolders ) : base( stTitle, stFolder, 2 )
		{
			mstaOtherFolders	=	stOtherFolders;
		}

		public override string[]	getFolders()
		{
			string[]	stFolders	=	new string[mstaOtherFolders.Length + 1];

			stFolders[0]	=	mstPath;
			mstaOtherFolders.CopyTo( stFolders, 1 );
			return stFolders;
		}
	}
}
