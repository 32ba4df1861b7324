using System.IO;
using System.Windows.Forms;

namespace Fortress.tools
{
    /// <summary>
    /// The edition and the commands that the current selection allows.
    /// </summary>
    public class AppOptions
    {
        public bool mbEncrypt = false;
        public bool mbDecrypt = false;
        private int miAppType;

        public AppOptions(int iAppType)
        {
            miAppType = iAppType;
        }

        /// <summary>
        /// Options.DEMO_VERSION or Options.FULL_VERSION.
        /// </summary>
        public int AppType
        {
            get { return miAppType; }
        }

        /// <summary>
        /// Encrypt is allowed when the selection holds a file that is not ".enc", decrypt when it
        /// holds a ".enc" file. A selected folder counts by its top-level files.
        /// </summary>
        public void setOptions(ListView xListView)
        {
            mbEncrypt = false;
            mbDecrypt = false;

            foreach (ListViewItem xItem in xListView.SelectedItems)
            {
                string stName = (string)xItem.Tag;
                string[] astFiles = new string[] { stName };

                if (Directory.Exists(stName))
                {
                    astFiles = Directory.GetFiles(stName);
                }

                foreach (string stFile in astFiles)
                {
                    if (File.Exists(stFile))
                    {
                        if (stFile.EndsWith(".enc"))
                        {
                            mbDecrypt = true;
                        }
                        else
                        {
                            mbEncrypt = true;
                        }
                    }
                }
            }
        }
    }
}
