using System;
using System.Windows.Forms;

namespace Fortress.tree
{
	/// <summary>
	/// A tree node for a path, showing the imageList2 image that fits it:
	/// 0 Folder, 1 My computer, 2 Desktop, 3 HardDrive, 4 NetworkDrive, 5 CDROM.
	/// </summary>
	public class AppTreeNode : TreeNode
	{
		protected string	mstPath;

		public AppTreeNode( string stTitle, string stPath, int iImageIndex ) : base( stTitle, iImageIndex, iImageIndex )
		{
			mstPath	=	stPath;
		}

		/// <summary>
		/// The child node for that path, or null.
		/// </summary>
		public AppTreeNode	getChildNodeForName( string stPath )
		{
			foreach ( AppTreeNode xNode in Nodes )
			{
				if ( xNode.mstPath == stPath )
				{
					return xNode;
				}
			}
			return null;
		}
	}
}
