/*
 * Builds the file list's right-click menu and keeps its items enabled in step with the options,
 * the stored keys and the edition. The constructor only stores the options, preferences and main
 * form. createMenu must run before ghost, because ghost writes to the item fields that createMenu
 * fills. The encrypt and decrypt items call the main form's toolbar handlers directly, so the menu
 * and the toolbar run the same code; Open goes through a wrapper that reports errors.
 */
using System;
using System.Windows.Forms;

using Fortress.Preferences;

namespace Fortress.tools
{
    /// <summary>
    /// The file list's right-click menu. Each item calls the main form's command for it.
    /// </summary>
    public class AppContextMenu : ContextMenuStrip
    {
        private AppOptions mxOptions;
        private AppPreferencesModel mxPrefsModel;
        private MainForm mxMainForm;
        private ToolStripMenuItem mxOpenItem;
        private ToolStripMenuItem mxEncryptItem;
        private ToolStripMenuItem mxLocalKeyItem;
        private ToolStripMenuItem mxPublicKeyItem;
        private ToolStripMenuItem mxNewKeyItem;
        private ToolStripMenuItem mxDecryptItem;

        public AppContextMenu(AppOptions xOptions, AppPreferencesModel xPrefsModel, MainForm xMainForm)
        {
            mxOptions = xOptions;
            mxPrefsModel = xPrefsModel;
            mxMainForm = xMainForm;
        }

        /// <summary>
        /// Each call appends another Open, Encrypt and Decrypt set and replaces the field
        /// references, so ghost afterwards updates only the newest set.
        /// </summary>
        public void createMenu()
        {
            mxOpenItem = new ToolStripMenuItem("Open", null, new EventHandler(OpenClick));
            mxLocalKeyItem = new ToolStripMenuItem("Use Local Key", null, new EventHandler(mxMainForm.localKeyEncryptToolButtonClick));
            mxPublicKeyItem = new ToolStripMenuItem("Use Public Key", null, new EventHandler(mxMainForm.publicKeyEncryptToolButtonClick));
            mxNewKeyItem = new ToolStripMenuItem("Enter a New Key", null, new EventHandler(mxMainForm.newKeyEncryptToolButtonClick));
            // Encrypt has no click handler of its own; it only holds the three key items as a
            // submenu.
            mxEncryptItem = new ToolStripMenuItem("Encrypt", null, mxLocalKeyItem, mxPublicKeyItem, mxNewKeyItem);
            mxDecryptItem = new ToolStripMenuItem("Decrypt", null, new EventHandler(mxMainForm.decryptToolButtonClick));

            Items.AddRange(new ToolStripItem[] { mxOpenItem, mxEncryptItem, mxDecryptItem });
        }

        /// <summary>
        /// Same rules as MainForm.ghost: the public and new keys only in the full edition, each key
        /// only while it is stored.
        /// </summary>
        public void ghost()
        {
            string stLocalKey = mxPrefsModel.getKeyLocal();
            string stRemoteKey = mxPrefsModel.getKeyRemote();
            // Any app type other than DEMO_VERSION counts as the full edition.
            bool bFullVersion = mxOptions.AppType != Options.DEMO_VERSION;

            // Example: with mbEncrypt true, the free edition, and both keys stored, Use Local Key
            // is enabled, while Use Public Key and Enter a New Key are disabled.
            mxEncryptItem.Enabled = mxOptions.mbEncrypt;
            // A null or empty stored key disables its item, even when encryption is allowed.
            mxLocalKeyItem.Enabled = mxOptions.mbEncrypt && !string.IsNullOrEmpty(stLocalKey);
            mxPublicKeyItem.Enabled = mxOptions.mbEncrypt && bFullVersion && !string.IsNullOrEmpty(stRemoteKey);
            mxNewKeyItem.Enabled = mxOptions.mbEncrypt && bFullVersion;
            mxDecryptItem.Enabled = mxOptions.mbDecrypt;
        }

        private void OpenClick(object sender, EventArgs e)
        {
            // Any exception from opening is shown through ErrorHandler instead of leaving the
            // click handler.
            try
            {
                mxMainForm.openSelectedFile();
            }
            catch (Exception xError)
            {
                ErrorHandler.ShowUnhandledError(xError);
            }
        }
    }
}
