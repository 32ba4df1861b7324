/*
 * Maps the numeric error codes that the encryption classes keep in miErrorCode to user-facing
 * text. Each code is an index into the message table, so the table order must match the constants
 * exactly and ERROR_MAX_ERROR_CODE must equal the last code.
 */
namespace daldalin
{
	/// -------------------------------------------------------
	// Error messages class.
	/// -------------------------------------------------------
	public static class ErrorMessage
	{
		/// <summary>
		/// Codes run from 0 without gaps; a new code needs the next number, a message appended at
		/// the same position, and ERROR_MAX_ERROR_CODE raised to match it.
		/// </summary>
		public const int ERROR_OK = 0;						
		public const int ERROR_OPEN_NOACCESS_OUTFILE = 1;
		public const int ERROR_OPEN_INVALID_OUTFILE = 2;
		public const int ERROR_EXT_ENCODE_FAILED = 3;
		public const int ERROR_EXT_INVALID_EXT = 4;
		public const int ERROR_EXT_DECODE_FAILED = 5;
		public const int ERROR_EXT_READ_BYTES_FAILED = 6;
		public const int ERROR_PWD_COMPARE_FAILED = 7;
		public const int ERROR_PWD_DECODE_FAILED = 8;
		public const int ERROR_PWD_READ_BYTES_FAILED = 9;
		public const int ERROR_PWD_ENCODE_FAILED = 10;
		public const int ERROR_PWD_INVALID = 11;
		public const int ERROR_OPEN_NOACCESS_INFILE = 12;
		public const int ERROR_OPEN_INVALID_INFILE = 13;
		public const int ERROR_PROCESS_INFILE_VERIFY_FAIL1 = 14;
		public const int ERROR_PROCESS_INFILE_VERIFY_FAIL2 = 15;
		public const int ERROR_PROCESS_INFILE_ERROR = 16;
		public const int ERROR_DECRYPT_BYTES_INVALID = 17;
		public const int ERROR_ENCRYPT_STRING_INVALID = 18;
		/// <summary>
		/// Upper bound checked by getErrorMessage; if it falls behind the last code, the newer
		/// codes are reported as invalid.
		/// </summary>
		public const int ERROR_MAX_ERROR_CODE = 18;

		/// <summary>
		/// Entry N holds the message for code N; for example, code 7 returns the password mismatch
		/// text.
		/// </summary>
		private static string[] mstaErrorMsg = new string[] 
		{
			"No Error",
			"Invalid permissions to access output file.",
			"Invalid file name for output file.",
			"Failed to encrypt file extension.",
			"Invalid file extension specified.",
			"Failed to decrypt file extension.",
			"Failed to read input file when processing file extension.",
			"Entered password fails to match stored password.",
			"Failed to decrypt password.",
			"Failure when reading input file for password.",
			"Failed to encrypt password.",
			"Password is invalid.",
			"Invalid permissions to access input file.",
			"Invalid file name for input file.",
			"Error reading output file during Verify process.",
			"Input file does not match output file during Verify process.",
			"Error reading input file.",
			"Input bytes for decryption are invalid.",
			"String for encryption is invalid."
		};

		/// -------------------------------------------------------
		// Returns the error message for the passed error code
		//
		// Inputs
		//		iErrorCode			Integer
		//
		// Outputs
		//		Return Value		String
		/// -------------------------------------------------------
		public static string getErrorMessage(int iErrorCode)
		{
			string stErrMsg = "";

			/* Check if code is valid */
			if ((iErrorCode >= 0) && (iErrorCode <= ERROR_MAX_ERROR_CODE))
			{
				/* Get error message */
				stErrMsg = mstaErrorMsg[iErrorCode];
			}
			else
			{
				// Codes outside 0 to ERROR_MAX_ERROR_CODE never index the table; code 19, for
				// example, returns "Invalid Error Code 19".
				stErrMsg = "Invalid Error Code " + iErrorCode;
			}

			return stErrMsg;
		}

	} // end of class
}
