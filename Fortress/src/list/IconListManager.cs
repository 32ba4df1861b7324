using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;



namespace Fortress.list {
	/// <summary>
	/// Keeps the list view's small and large icons, one image per kind of item: a file
	/// extension, a folder or a drive type.
	/// </summary>
	public class IconListManager {

		private ImageList mxSmallList;
		private ImageList mxLargeList;

		#region Constructors
		public IconListManager(ImageList xSmallList, ImageList xLargeList) {
			mxSmallList = xSmallList;
			mxLargeList = xLargeList;
		}
		#endregion



		#region Public Methods
		public void ClearLists() {
			mxSmallList.Images.Clear();
			mxLargeList.Images.Clear();
		}

		/**
		 * Returns the image index for the file or folder, -1 when it no longer exists.
		 */
		public int AddFileIcon(String stPath) {

			int index = -1;

			if (Directory.Exists(stPath)) {
				index = addIcon("folder", null);
			} else if (File.Exists(stPath)) {
				index = addIcon("file" + Path.GetExtension(stPath), Icon.ExtractAssociatedIcon(stPath));
			}
			return index;
		}

		public int AddDriveIcon(DriveInfo xDrive) {
			return addIcon("drive" + xDrive.DriveType, null);
		}
		#endregion



		#region Private Methods
		/**
		 * Adds the icon under its key once; without an icon a blank placeholder is used.
		 */
		private int addIcon(String stKey, Icon xIcon) {

			if (!mxSmallList.Images.ContainsKey(stKey)) {

				Image xImage = (xIcon != null) ? xIcon.ToBitmap() : new Bitmap(16, 16);

				mxSmallList.Images.Add(stKey, xImage);
				mxLargeList.Images.Add(stKey, xImage);
			}
			return mxSmallList.Images.IndexOfKey(stKey);
		}
		#endregion
	}
}
