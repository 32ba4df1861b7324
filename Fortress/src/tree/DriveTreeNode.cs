/*
 * A tree node for one drive; its drive path is kept in the base node's path field and its icon is
 * chosen from the drive type.
 */
using System;
using System.IO;

namespace Fortress.tree
{
	/// <summary>
	/// A drive under My Computer.
	/// </summary>
	public class DriveTreeNode : AppTreeNode
	{
		public DriveTreeNode( string stTitle, string stDrive, DriveType xDriveType ) : base( stTitle, stDrive, getImageIndex( xDriveType ) )
		{
		}

		public string	getDrive()
		{
			return mstPath;
		}

		/// <summary>
		/// Network drives get index 4, CD drives get 5, and every other type gets 3.
		/// </summary>
		private static int	getImageIndex( DriveType xDriveType )
		{
			switch ( xDriveType )
			{
				case DriveType.Network:
					return 4;
				case DriveType.CDRom:
					return 5;
				default:
					return 3;
			}
		}
	}
}
