using System;

namespace Fortress.tree
{
	/// <summary>
	/// A tree node for a folder.
	/// </summary>
	public class FolderTreeNode : AppTreeNode
	{
		public FolderTreeNode( string stTitle, string stFolder ) : base( stTitle, stFolder, 0 )
		{
		}

		protected FolderTreeNode( string stTitle, string stFolder, int iImageIndex ) : base( stTitle, stFolder, iImageIndex )
		{
		}

		public string	getPrimaryFolder()
		{
			return mstPath;
		}

		/// <summary>
		/// Every folder whose contents the node shows.
		/// </summary>
		public virtual string[]	getFolders()
		{
			return new string[] { mstPath };
		}
	}
}
