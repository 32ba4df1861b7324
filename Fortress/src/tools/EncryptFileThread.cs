using System;
using System.Diagnostics;
using System.IO;

using daldalin;

namespace Fortress.tools
{
    /// <summary>
    /// Runs one file's encryption (iAction 1) or decryption (iAction 2) on its own thread.
    /// </summary>
    public class EncryptFileThread
    {
        private FileEncryption mxFileEncryption;
        private int miAction;

        public EncryptFileThread(FileEncryption xFileEncryption, int iAction)
        {
            mxFileEncryption = xFileEncryption;
            miAction = iAction;
        }

        public void startThread()
        {
            try
            {
                if (miAction == 1)
                {
                    mxFileEncryption.encryptFile();
                }
                else if (miAction == 2)
                {
                    mxFileEncryption.decryptFile();
                }

                showFileError(mxFileEncryption);
            }
            catch (Exception xError)
            {
                ErrorHandler.ShowUnhandledError(xError);
            }
        }

        /// <summary>
        /// Shows the error of the last file operation, if any; returns true when there was one.
        /// </summary>
        public static bool showFileError(FileEncryption xFileEncryption)
        {
            int iErrorCode = xFileEncryption.getErrorCode();

            if (iErrorCode != ErrorMessage.ERROR_OK)
            {
                ErrorHandler.ShowError(ErrorMessage.getErrorMessage(iErrorCode));
            }
            return iErrorCode != ErrorMessage.ERROR_OK;
        }
    }

    /// <summary>
    /// The full edition's open of a ".enc" file: the file is decrypted to a temporary copy with its
    /// own extension, opened with its associated program, and once that program closes, the copy is
    /// encrypted back into the ".enc" file with the same key and removed.
    /// </summary>
    public class EncryptFileOpen
    {
        private string mstFileName;
        private bool mbEncryptToTempFolder;
        private string mstKeyLocal;
        private string mstKeyRemote;

        public EncryptFileOpen(string stFileName, bool bEncryptToTempFolder, string stKeyLocal, string stKeyRemote)
        {
            mstFileName = stFileName;
            mbEncryptToTempFolder = bEncryptToTempFolder;
            mstKeyLocal = stKeyLocal;
            mstKeyRemote = stKeyRemote;
        }

        public void openFile()
        {
            try
            {
                // The local key is tried first, then the public key, as MainForm.confirmPassword does.
                string stKey = mstKeyLocal;
                FileEncryption xDecryption = new FileEncryption(mstFileName, stKey, false, mbEncryptToTempFolder, null);

                xDecryption.initialiseProcess(Encryption.DECRYPT);
                if (!xDecryption.isPasswordValid())
                {
                    stKey = mstKeyRemote;
                    xDecryption.setPassword(stKey);
                }
                xDecryption.closeFileStreams();

                xDecryption.decryptFile();
                if (EncryptFileThread.showFileError(xDecryption))
                {
                    return;
                }

                // Windows gives no process when the document went to a program already running.
                string stCopy = xDecryption.getTempFileName();
                Process xProgram = ShellHelper.Open(stCopy);
                if (xProgram != null)
                {
                    xProgram.WaitForExit();
                }

                FileEncryption xEncryption = new FileEncryption(stCopy, stKey, true, true, null);
                xEncryption.encryptFile();
                if (!EncryptFileThread.showFileError(xEncryption))
                {
                    File.Copy(xEncryption.getTempFileName(), mstFileName, true);
                    File.Delete(xEncryption.getTempFileName());
                }
            }
            catch (Exception xError)
            {
                ErrorHandler.ShowUnhandledError(xError);
            }
        }
    }
}
