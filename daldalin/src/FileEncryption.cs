/*
 * Encrypts a whole file into a single output file, decrypts it back, and can verify an encrypted
 * file against its source. The encrypted layout is a 10-byte extension field, a 255-byte password
 * field, then the file body. Each header field is space-padded and encrypted by its own
 * StringEncryption, while the body uses this object's own cipher state after a reset. encryptFile
 * and decryptFile run initialisation, header processing and body processing in that order over the
 * shared streams mxFIn and mxFOut, then close the streams before moving or deleting files. Output
 * goes to a temporary file and is moved to its final name only when every step succeeded.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace daldalin
{
	/// -------------------------------------------------------
	// File Encryption Class
	/// -------------------------------------------------------
	public class FileEncryption : Encryption
	{
		/// <summary>
		/// Signatures used to run progress calls on the progress bar's own thread through
		/// Control.Invoke, so processing can run on another thread.
		/// </summary>
		public delegate void ProgressStartCallback(int iMin, int iMax, ToolStripProgressBar xProgressBar);
		public delegate void ProgressUpdateCallback(int iVal, ToolStripProgressBar xProgressBar);
		/// <summary>
		/// Together with MAX_PASSWORD_LENGTH this fixes the header at 265 bytes, which verifyFile
		/// skips before comparing.
		/// </summary>
		private const int MAX_EXTENSION_WIDTH = 10;	// Maximum width of extension field - fixed in encrypted file after password field
		private string mstFileName = "";			// Input File Name
		private string mstOutFile = "";				// Output File Name
		private string mstPwd = "";					// Password of the file being encrypted
		private string mstTempFileName = "";		// Temporary output file name used when encrypting.
		/// <summary>
		/// Holds the extension without its dot; during encryption it is padded to
		/// MAX_EXTENSION_WIDTH before being written, and after decryption it keeps that padding
		/// until trimmed.
		/// </summary>
		private string mstExtension = "";			// Original extension of the file being encrypted
		private bool mbDeleteInFile;				// Indicates source that should be deleted
		/// <summary>
		/// When true the result stays under the temporary name, given the original file's
		/// extension, instead of being moved to mstOutFile; callers find it through
		/// getTempFileName.
		/// </summary>
		private bool mbEncryptToTempFolder;			// Indicates whether encrypted data should be stored in temp file?
		private ToolStripProgressBar mxProgressBar;	// Progress bar passed for processing frm connected form (if any)
		/// <summary>
		/// Both streams are opened by the initialise methods and shared by every processing step;
		/// their positions carry the read and write order from header to body.
		/// </summary>
		private FileStream mxFIn;					// Input file encryption
		private FileStream mxFOut;					// Output encryption file

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// ------------------------------------------------------------------------
		public FileEncryption()
		{

		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="stFileName">File Name</param>
		/// <param name="stPwd">Password for encryption/decryption</param>
		/// <param name="bDeleteInFile">Settings for deleting input file</param>
		/// <param name="bEncryptToTempFolder">Settings to encrypt output in Temp Folder</param>
		/// <param name="xProgressBar">XProgress bar if connected from a form or from File Encryption Menu</param>
		/// ------------------------------------------------------------------------
		public FileEncryption(string stFileName, string stPwd, bool bDeleteInFile,
							  bool bEncryptToTempFolder,
							  ToolStripProgressBar xProgressBar)
		{
			// Only stores settings; no file is touched until encryptFile, decryptFile or
			// initialiseProcess runs.
			mstFileName = stFileName;
			mstPwd = stPwd;
			mbDeleteInFile = bDeleteInFile;
			mbEncryptToTempFolder = bEncryptToTempFolder;
			mxProgressBar = xProgressBar;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Main file decryption routine. This function takes the file specified in
		/// NAME property, input file provided in PASSWORD and decrypts it and writes
		/// output to a file specified by OUTFILE.
		/// </summary>
		/// ------------------------------------------------------------------------
		public void decryptFile()
		{
			Boolean bStatus = false;

			// The extension must be decrypted first because it sets the output name and the temp
			// file's extension; only then is the temp output created and the password and body
			// read in file order.
			if (initialiseDecryptProcess() && openOutputFileStream(mstTempFileName, DECRYPT))
			{
				if (processPassword(DECRYPT, mstPwd))
				{
					if (processInputFile(DECRYPT, mxProgressBar))
					{
						bStatus = true;
					}
				}

				// Closing before processOutputForDecrypt lets the temp file be moved or deleted
				// there.
				closeFileStreams();
				processOutputForDecrypt(bStatus);
			}
			else
			{
				// Reached when initialisation or creating the temp output failed; the input stream
				// may already be open, so it is closed here.
				closeFileStreams();
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Main file encryption routine. This function takes the file specified in
		/// NAME property, input file provided in PASSWORD and encrypts it and writes
		/// output to a file specified by OUTFILE.
		/// </summary>
		/// ------------------------------------------------------------------------
		public void encryptFile()
		{
			Boolean bStatus = false;

			if (initialiseEncryptProcess())
			{
				// The header is written in the order it is read back: extension, then password,
				// then body.
				if (processExtension(ENCRYPT))
				{
					if (processPassword(ENCRYPT, mstPwd))
					{
						if (processInputFile(ENCRYPT, mxProgressBar))
						{
							bStatus = true;
						}
					}
				}

				closeFileStreams();
				// On failure the temp file is neither moved nor deleted, and the source file is
				// kept.
				processOutputForEncrypt(bStatus);
			}
			else
			{
				closeFileStreams();
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Process output file before closing and cleaning up
		/// </summary>
		/// <param name="iAction">Status of the Process - Enc/Dec/Verify</param>
		/// <param name="bStatus">TRUE for successful process, FALSE for failure</param>
		/// ------------------------------------------------------------------------
		public void processOutputFile(int iAction, Boolean bStatus)
		{
			// Values other than DECRYPT and ENCRYPT, such as VERIFY, do nothing.
			switch (iAction)
			{
				case DECRYPT:
					processOutputForDecrypt(bStatus);
					break;
				case ENCRYPT:
					processOutputForEncrypt(bStatus);
					break;
			}
		}

		/// ------------------------------------------------------------------------
		// Process output file before closing and cleaning up decryption process
		//
		// Inputs
		//		bDecryptStatus		Boolean
		/// ------------------------------------------------------------------------
		public void processOutputForDecrypt(Boolean bDecryptStatus)
		{
			// A failed decryption discards the temp output; on success the source is deleted only
			// if requested, and the result is moved unless it is meant to stay in the temp folder.
			if (!bDecryptStatus)
			{
				File.Delete(mstTempFileName);
			}
			else
			{
				if (mbDeleteInFile)
				{
					File.Delete(mstFileName);
				}

				if (!mbEncryptToTempFolder)
				{
					File.Move(mstTempFileName, mstOutFile);
				}
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Process output file before closing and cleaning up encryption process
		/// </summary>
		/// <param name="bEncryptStatus">Boolean</param>
		/// ------------------------------------------------------------------------
		public void processOutputForEncrypt(Boolean bEncryptStatus)
		{
			// The source is deleted only after a successful encryption, so a failed run never
			// removes the original.
			if (mbDeleteInFile)
			{
				if (bEncryptStatus)
				{
					File.Delete(mstFileName);
				}
			}

			if (!mbEncryptToTempFolder)
			{
				if (bEncryptStatus)
				{
					File.Move(mstTempFileName, mstOutFile);
				}
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Get temporary file name
		/// </summary>
		/// <returns>Name of temporary file</returns>
		/// ------------------------------------------------------------------------
		public string getTempFileName()
		{
			// Empty until initialiseProcess, encryptFile or decryptFile has chosen a name.
			return mstTempFileName;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Initialize process - encrypt/decrypt
		/// </summary>
		/// <param name="iAction">Action to process</param>
		/// <returns>TRUE for successful process, FALSE for failure</returns>
		/// ------------------------------------------------------------------------
		/// ------------------------------------------------------------------------
		public Boolean initialiseProcess(int iAction)
		{
			Boolean bStatus = false;
	
			// Any other action, including VERIFY, returns false without opening anything.
			switch (iAction)
			{
				case DECRYPT:
					bStatus = initialiseDecryptProcess();
					break;
				case ENCRYPT:
					bStatus = initialiseEncryptProcess();
					break;
			}

			return bStatus;
		}
	
		/// ------------------------------------------------------------------------
		/// <summary>
		/// Initialize Decrypt Process
		/// </summary>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private Boolean initialiseDecryptProcess()
		{
			Boolean bStatus = false;

			// Reset password, extension
			this.reset();

			// The reset above puts the body cipher at its starting state, the same state used when
			// the body was encrypted.
			if (openInputFileStream(mstFileName))
			{
				if (processExtension(DECRYPT))
				{
					// The output name uses the extension just decrypted, so this call must follow
					// processExtension.
					mstOutFile = getOutFileName(mstFileName, DECRYPT);
					// Path.GetTempFileName creates an empty file and returns its name; the
					// decrypted data is written there first.
					mstTempFileName = Path.GetTempFileName();

					/* Change temporary file extension appropriately if storing temporary data
					 * in Temp folder */
					if (mbEncryptToTempFolder)
					{
						// Trimming removes the padding, so "docx      " becomes "docx".
						mstTempFileName = Path.ChangeExtension(mstTempFileName, mstExtension.Trim());
					}

					bStatus = true;
				}
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Initialize Encrypt Process
		/// </summary>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private bool initialiseEncryptProcess()
		{
			/* Reset password, extension, etc. */
			reset();

			mstTempFileName = Path.GetTempFileName();
			// Stored without the dot: "report.docx" gives "docx", and a file with no extension
			// gives an empty string.
			mstExtension = Path.GetExtension(mstFileName).TrimStart('.');
			// The encrypted output always gets the "enc" extension, whatever the source extension
			// is.
			mstOutFile = getOutFileName(mstFileName, ENCRYPT);
			/* Change temporary file extension appropriately if storing temporary data
			 * in Temp folder */
			if (mbEncryptToTempFolder)
			{
				mstTempFileName = Path.ChangeExtension(mstTempFileName, mstExtension);
			}

			/* Pad extension with spaces to be stored. This will produce a fixed length
			 * field for extension in the encrypted data without the need to store
			 * the length. */
			mstExtension = mstExtension.PadRight(MAX_EXTENSION_WIDTH);

			/* Handoff command to file encryption routine */
			return openFileStreams(mstFileName, mstTempFileName, ENCRYPT);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Check if password is valid
		/// </summary>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		public bool isPasswordValid()
		{
			// Reads the next 255 bytes of the open input, so it must come right after
			// initialiseProcess(DECRYPT) has consumed the extension; it also moves the stream past
			// the password field.
			return processPassword(DECRYPT, mstPwd);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Set file password
		/// </summary>
		/// <param name="stPwd">Password to set</param>
		/// ------------------------------------------------------------------------
		public void setPassword(string stPwd)
		{
			// Used by the next password check or encryption; trailing spaces are ignored when
			// comparing.
			mstPwd = stPwd;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Verify file encryption and decryption process
		/// </summary>
		/// <param name="stOrigFile">Original file</param>
		/// <param name="stEncFile">Encrypted file</param>
		/// <param name="stPwd">Password</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		public bool verifyFile(string stOrigFile, string stEncFile, string stPwd)
		{
			// Runs without progress reporting.
			return verifyFile(stOrigFile, stEncFile, stPwd, null);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Verify file encryption and decryption process
		/// </summary>
		/// <param name="stOrigFile">Original file</param>
		/// <param name="stEncFile">Encrypted file</param>
		/// <param name="stPwd">Password</param>
		/// <param name="xProgressBar">Progress bar</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		public bool verifyFile(string stOrigFile, string stEncFile, string stPwd,
							   ToolStripProgressBar xProgressBar)
		{
			Boolean bStatus = false;

			// Reset password, extension
			this.reset();

			// VERIFY opens the encrypted file for reading instead of creating it.
			if (openFileStreams(stOrigFile, stEncFile, VERIFY))
			{
				/* Compare the original with the data after the extension and password fields */
				mxFOut.Seek(MAX_EXTENSION_WIDTH + MAX_PASSWORD_LENGTH, SeekOrigin.Begin);

				// An encrypted file is always its source length plus the 265 header bytes; for
				// example, a 1000-byte source must match a 1265-byte file before any bytes are
				// compared.
				if (mxFIn.Length == mxFOut.Length - mxFOut.Position)
				{
					if (processInputFile(VERIFY, xProgressBar))
					{
						bStatus = true;
					}
				}

				closeFileStreams();
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Close open file stream
		/// </summary>
		/// ------------------------------------------------------------------------
		public void closeFileStreams()
		{
			/* close input file */
			if (mxFIn != null)
			{
				// Fields are cleared after closing, so a repeated call does nothing and later null
				// checks treat closed streams as absent.
				mxFIn.Close();
				mxFIn = null;
			}

			/* Close output file */
			if (mxFOut != null)
			{
				mxFOut.Close();
				mxFOut = null;
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Decrypt extension and update file extension
		/// </summary>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private Boolean decryptExtension()
		{
			Boolean bStatus = false;
			byte[] xaExtBytes = new byte[MAX_EXTENSION_WIDTH];
			// An empty file reads 0 bytes and fails with ERROR_EXT_READ_BYTES_FAILED.
			int iBytesRead = mxFIn.Read(xaExtBytes, 0, MAX_EXTENSION_WIDTH);

			if (iBytesRead > 0)
			{
				/* Use string decryption routine for decrypting extension */
				StringEncryption xStrEncryptor = new StringEncryption();
				// A new StringEncryption starts from its own reset state, matching how
				// encryptExtension encrypted the field and leaving this object's body state
				// untouched.
				mstExtension = xStrEncryptor.decryptBytes(xaExtBytes);

				if ((mstExtension != null) && (mstExtension.Length == MAX_EXTENSION_WIDTH))
				{
					bStatus = true;
				}
				else
				{
					miErrorCode = ErrorMessage.ERROR_EXT_DECODE_FAILED;
				}
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_EXT_READ_BYTES_FAILED;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Decrypt password and compare with provided password
		/// </summary>
		/// <param name="stPwd">Password to compare with the stored password</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private Boolean decryptPassword(string stPwd)
		{
			Boolean bStatus = false;
			byte[] xaPassBytes = new byte[MAX_PASSWORD_LENGTH];
			// Reads the 255-byte field that follows the extension, so the stream must already be
			// positioned after the extension.
			int iBytesRead = mxFIn.Read(xaPassBytes, 0, MAX_PASSWORD_LENGTH);

			if (iBytesRead > 0)
			{
				StringEncryption xStrEncryptor = new StringEncryption();
				string stDecPass = xStrEncryptor.decryptBytes(xaPassBytes);

				if ((stDecPass != null) && (stDecPass.Length == MAX_PASSWORD_LENGTH))
				{
					// Trailing spaces are removed on both sides, so the padding added by
					// encryptPassword never affects the match; "abc" and "abc  " are treated as
					// equal.
					stDecPass = stDecPass.TrimEnd(' ');

					/* Check with password provided */
					if (stDecPass.CompareTo(stPwd?.TrimEnd(' ')) == 0)
					{
						bStatus = true;
					}
					else
					{
						miErrorCode = ErrorMessage.ERROR_PWD_COMPARE_FAILED;
					}
				}
				else
				{
					miErrorCode = ErrorMessage.ERROR_PWD_DECODE_FAILED;
				}
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_PWD_READ_BYTES_FAILED;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Encrypt extension for writing to encrypt file
		/// </summary>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private Boolean encryptExtension()
		{
			Boolean bStatus = false;

			// An extension longer than 10 characters is not cut short by PadRight, so it fails
			// here with ERROR_EXT_INVALID_EXT.
			if ((mstExtension != null) && (mstExtension.Length == MAX_EXTENSION_WIDTH))
			{
				StringEncryption xStrEncryptor = new StringEncryption();
				byte[] xaByteExt = xStrEncryptor.encryptStringToBytes(mstExtension);

				if ((xaByteExt != null) && (xaByteExt.Length == mstExtension.Length))
				{
					// This is the first write, at offset 0 of the output.
					mxFOut.Write(xaByteExt, 0, xaByteExt.Length);
					bStatus = true;
				}
				else
				{
					miErrorCode = ErrorMessage.ERROR_EXT_ENCODE_FAILED;
				}
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_EXT_INVALID_EXT;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Encrypt password for writing to encrypt file
		/// </summary>
		/// <param name="stPwd">Password to encrypt</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private bool encryptPassword(string stPwd)
		{
			Boolean bStatus = false;

			// Null or more than 255 characters is rejected; an empty password becomes 255 spaces
			// and is accepted.
			if ((stPwd != null) && (stPwd.Length <= MAX_PASSWORD_LENGTH))
			{
				/* Pad password out up to MAX_PASSWORD_LENGTH (255) */
				stPwd = stPwd.PadRight(MAX_PASSWORD_LENGTH);

				/* Use string encryption routine for encrypting password */
				StringEncryption xStrEncryptor = new StringEncryption();
				byte[] xaEncPass = xStrEncryptor.encryptStringToBytes(stPwd);

				if ((xaEncPass != null) && (xaEncPass.Length == stPwd.Length))
				{
					/* Write encrypted file */
					mxFOut.Write(xaEncPass, 0, xaEncPass.Length);
					bStatus = true;
				}
				else
				{
					miErrorCode = ErrorMessage.ERROR_PWD_ENCODE_FAILED;
				}
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_PWD_INVALID;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Generate file name for encryption/decryption process
		/// </summary>
		/// <param name="stInFile">Input File</param>
		/// <param name="iAction">Indicates encryption or decryption</param>
		/// <returns>Output File name</returns>
		/// ------------------------------------------------------------------------
		private string getOutFileName(string stInFile, int iAction)
		{
			string stOutFile = null;
			string stNewExt = "";
			int iCopyNumber;
			string stNewOutFile;

			if ((stInFile != null) && (stInFile.Length > 0))
			{
				switch (iAction)
				{
					case ENCRYPT:
						stNewExt = "enc";
						break;
					case DECRYPT:
						stNewExt = mstExtension.Trim();
						break;
				}

				// Replaces the extension and drops a trailing dot left by an empty one:
				// "C:\data\report.enc" with extension "" gives "C:\data\report." and then
				// "C:\data\report".
				stOutFile = Path.ChangeExtension(stInFile, stNewExt).TrimEnd('.');
			}

			/* Is the file already there? */
			iCopyNumber = 2;
			stNewOutFile = stOutFile;
			// Adds a copy number before the extension until the name is free: if "report.enc"
			// exists, "report(2).enc" is tried, then "report(3).enc"; the base name is reused each
			// time so numbers do not accumulate. A null name is returned as null because
			// File.Exists(null) is false.
			while (File.Exists(stOutFile))
			{
				stOutFile = Path.GetDirectoryName(stNewOutFile) + "\\" +
							Path.GetFileNameWithoutExtension(stNewOutFile) +
							"(" + iCopyNumber + ")" + Path.GetExtension(stNewOutFile);
				iCopyNumber++;
			}

			return stOutFile;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Open input and output file streams
		/// </summary>
		/// <param name="stInFile">Input File Name</param>
		/// <param name="stOutFile">Output File Name</param>
		/// <param name="iAction">Indicates Encryption, Decryption or Verification</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private bool openFileStreams(string stInFile, string stOutFile, int iAction)
		{
			Boolean bStatus = false;

			/* Open input file stream */
			if (openInputFileStream(stInFile))
			{
				/* Open output file stream */
				if (openOutputFileStream(stOutFile, iAction))
				{
					// The output is opened only after the input succeeded; if it then fails, the
					// input stays open until closeFileStreams.
					bStatus = true;
				}
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Open input file stream
		/// </summary>
		/// <param name="stInFile">Input File Name</param>
		/// <returns>True if Opened, False on Error</returns>
		/// ------------------------------------------------------------------------
		private bool openInputFileStream(string stInFile)
		{
			Boolean bStatus = false;

			if ((stInFile != null) && (stInFile.Length > 0))
			{
				// Opens an existing file only; a missing or locked file throws from the
				// constructor instead of setting an error code.
				mxFIn = new FileStream(stInFile, FileMode.Open);
				if (mxFIn != null)
				{
					bStatus = true;
				}
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_OPEN_INVALID_INFILE;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Open output file stream
		/// </summary>
		/// <param name="stOutFile">Output File Name</param>
		/// <param name="iAction">Indicates Encryption or Decryption</param>
		/// <returns>True if Opened, False on Error</returns>
		/// ------------------------------------------------------------------------
		private bool openOutputFileStream(string stOutFile, int iAction)
		{
			Boolean bStatus = false;

			if ((stOutFile != null) && (stOutFile.Length > 0))
			{
				try
				{
					// VERIFY opens the existing encrypted file; other actions create the target or
					// truncate it.
					if (iAction == VERIFY)
					{
						/* Verify file already created */
						mxFOut = new FileStream(stOutFile, FileMode.Open);
					}
					else
					{
						mxFOut = new FileStream(stOutFile, FileMode.Create);
					}

					if (mxFOut != null)
					{
						bStatus = true;
					}
				}
				catch (UnauthorizedAccessException)
				{
					// Only access-denied errors become an error code; other IO failures propagate
					// to the caller.
					miErrorCode = ErrorMessage.ERROR_OPEN_NOACCESS_OUTFILE;
				}
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_OPEN_INVALID_OUTFILE;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Process file extension for both encryption and decryption
		/// </summary>
		/// <param name="iAction">Process action</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		public bool processExtension(int iAction)
		{
			Boolean bStatus = false;

			// VERIFY and any other action return false.
			switch (iAction)
			{
				case DECRYPT:
					bStatus = decryptExtension();
					break;
				case ENCRYPT:
					bStatus = encryptExtension();
					break;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Process input file - for encryption, decryption and verification
		/// </summary>
		/// <param name="iAction">Process action</param>
		/// <param name="xProgressBar">ToolStripProgressBar progress bar</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private bool processInputFile(int iAction, ToolStripProgressBar xProgressBar)
		{
			Boolean bStatus = true;
			Boolean bProgress = false;
			long lInSize = 0;
			int iChunk = 0;
			// Data moves in 1000-byte chunks; in VERIFY the output buffer receives the stored
			// encrypted bytes for comparison.
			byte[] xaInData = new byte[1000];
			byte[] xaOutData = new byte[1000];

			if (xProgressBar != null)
			{
				ProgressStartCallback callback = new ProgressStartCallback(this.ProgressStart);
				// Invoke runs ProgressStart on the bar's owning thread and waits for it, so this
				// loop can run on a worker thread.
				xProgressBar.ProgressBar.Invoke(callback, 0, 100, xProgressBar);
				bProgress = true;
				// lInSize is the number of input bytes per percent: a 250000-byte file gives 2500,
				// and files under 100 bytes use 1 to avoid dividing by zero.
				lInSize = mxFIn.Length / 100;

				if (lInSize == 0)
				{
					lInSize = 1;
				}
			}

			// Starts from the current position, so header bytes already consumed by
			// processExtension and processPassword are not treated as body; an empty body returns
			// true.
			while ((mxFIn.Position < mxFIn.Length) && bStatus)
			{
				int iRead = mxFIn.Read(xaInData, 0, xaInData.Length);
				int iOutRead = 0;

				if (iAction == VERIFY)
				{
					iOutRead = mxFOut.Read(xaOutData, 0, xaOutData.Length);
					// A chunk-size mismatch or an early end of the encrypted file fails with
					// ERROR_PROCESS_INFILE_VERIFY_FAIL1.
					if ((iOutRead == 0) || (iRead != iOutRead))
					{
						miErrorCode = ErrorMessage.ERROR_PROCESS_INFILE_VERIFY_FAIL1;
						bStatus = false;
					}
				}

				if (bStatus)
				{
					if (iRead == 0)
					{
						miErrorCode = ErrorMessage.ERROR_PROCESS_INFILE_ERROR;
						bStatus = false;
					}
					else
					{
						for (int iIndex = 0; iIndex < iRead; iIndex++)
						{
							switch (iAction)
							{
								case DECRYPT:
									xaOutData[iIndex] = decrypt(xaInData[iIndex]);
									break;
								case ENCRYPT:
									xaOutData[iIndex] = encrypt(xaInData[iIndex]);
									break;
								case VERIFY:
									// encrypt runs for every source byte even after a mismatch,
									// keeping the cipher state in step with how the file was
									// written; the loop stops after the current chunk.
									if (xaOutData[iIndex] != encrypt(xaInData[iIndex]))
									{
										miErrorCode = ErrorMessage.ERROR_PROCESS_INFILE_VERIFY_FAIL2;
										bStatus = false;
									}
									break;
							}
						}
					}

					if (iAction != VERIFY)
					{
						// Writes only the bytes read, so a short final chunk adds no leftover
						// buffer contents.
						mxFOut.Write(xaOutData, 0, iRead);
					}
				}

				if (bProgress)
				{
					long lpos = mxFIn.Position;
					// Percent done: with lInSize 2500 and position 25000 this is 10. Very small
					// files can give values above 100, which ProgressUpdate ignores.
					iChunk = Convert.ToInt32(lpos / lInSize);
					ProgressUpdateCallback Progresscallback = new ProgressUpdateCallback(this.ProgressUpdate);
					xProgressBar.ProgressBar.Invoke(Progresscallback, iChunk, xProgressBar);
				}
			}

			if (bProgress)
			{
				ProgressUpdateCallback callback = new ProgressUpdateCallback(this.ProgressUpdate);
				// Sets the bar to 100 even when the loop stopped early on a failure.
				xProgressBar.ProgressBar.Invoke(callback, 100, xProgressBar);
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Process password for both encryption and decryption
		/// </summary>
		/// <param name="iAction">Action for process password</param>
		/// <param name="stPwd">Password</param>
		/// <returns>True for SUCCESS, False for FAILED</returns>
		/// ------------------------------------------------------------------------
		private Boolean processPassword(int iAction, string stPwd)
		{
			Boolean bStatus = false;

			// Any other action returns false.
			switch (iAction)
			{
				case DECRYPT:
					bStatus = decryptPassword(stPwd);
					break;
				case ENCRYPT:
					bStatus = encryptPassword(stPwd);
					break;
			}

			return bStatus;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Progress bar - setup
		/// </summary>
		/// <param name="iMin">Minimum value of the process</param>
		/// <param name="iMax">Maximum value of the process</param>
		/// <param name="xProgressBar">Progress bar</param>
		/// ------------------------------------------------------------------------
		private void ProgressStart(int iMin, int iMax, ToolStripProgressBar xProgressBar)
		{
			// Ignored when the range is empty or reversed.
			if ((xProgressBar != null) && (iMin < iMax))
			{
				xProgressBar.Maximum = iMax;
				xProgressBar.Minimum = iMin;
			}
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Progress bar - update
		/// </summary>
		/// <param name="iValue">Progress value</param>
		/// <param name="xProgressBar">Progress bar</param>
		/// ------------------------------------------------------------------------
		private void ProgressUpdate(int iValue, ToolStripProgressBar xProgressBar)
		{
			// Out-of-range values are dropped rather than clamped, so an overshoot leaves the bar
			// at its last value.
			if ((xProgressBar != null) && (iValue >= xProgressBar.Minimum) &&
				(iValue <= xProgressBar.Maximum))
			{
				xProgressBar.Value = iValue;
			}
		}

	} // end of class
}
