using System;

namespace Fortress.tree
{
	/// <summary>
	/// The user's home folder.
	/// </summary>
	public class MyFolderTreeNode : FolderTreeNode
	{
		public MyFolderTreeNode( string stTitle, string stFolder ) : base( stTitle, stFolder )
		{
		}
	}
}
