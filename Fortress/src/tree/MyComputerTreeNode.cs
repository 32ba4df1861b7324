using System;

namespace Fortress.tree
{
	/// <summary>
	/// My Computer: its children are the drives.
	/// </summary>
	public class MyComputerTreeNode : FolderTreeNode
	{
		public MyComputerTreeNode( string stTitle, string stFolder ) : base( stTitle, stFolder, 1 )
		{
		}
	}
}
