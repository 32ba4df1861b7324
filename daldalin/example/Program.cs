using System;
using System.IO;

using daldalin;

namespace daldalin.example
{
	/// -------------------------------------------------------
	// Example: encrypts a file, verifies the result and decrypts it back.
	//
	// Usage: example <file> <password>
	/// -------------------------------------------------------
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.WriteLine("Usage: example <file> <password>");
				return 2;
			}

			string stFile = Path.GetFullPath(args[0]);
			string stEncFile = Path.ChangeExtension(stFile, "enc");

			/* encryptFile would pick another name, which verifyFile below would not find */
			if (File.Exists(stEncFile))
			{
				Console.WriteLine(stEncFile + " already exists");
				return 1;
			}

			/* Encrypt, keeping the original for the verify step */
			FileEncryption xEncryptor = new FileEncryption(stFile, args[1], false, false, null);
			xEncryptor.encryptFile();
			if (!report("Encrypted " + stFile + " to " + stEncFile, xEncryptor))
			{
				return 1;
			}

			FileEncryption xVerifier = new FileEncryption();
			if (!(xVerifier.verifyFile(stFile, stEncFile, args[1]) && report("Verified " + stEncFile, xVerifier)))
			{
				Console.WriteLine("Verify failed");
				return 1;
			}

			/* Decrypt; the output is named after the original, with (2) when that name is taken */
			FileEncryption xDecryptor = new FileEncryption(stEncFile, args[1], false, false, null);
			xDecryptor.decryptFile();
			return report("Decrypted " + stEncFile, xDecryptor) ? 0 : 1;
		}

		/// -------------------------------------------------------
		// Prints the message, or the error message of the last call
		/// -------------------------------------------------------
		static bool report(string stDone, Encryption xEncryption)
		{
			int iErrorCode = xEncryption.getErrorCode();

			if (iErrorCode != ErrorMessage.ERROR_OK)
			{
				Console.WriteLine("Error " + iErrorCode + ": " + ErrorMessage.getErrorMessage(iErrorCode));
				return false;
			}

			Console.WriteLine(stDone);
			return true;
		}
	}
}
