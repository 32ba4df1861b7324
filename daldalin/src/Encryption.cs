/*
 * Provides a byte-by-byte stream cipher shared by the string and file encryptors. Three
 * coefficient triples form a state that every encrypt or decrypt call advances, and each byte is
 * shifted up or down by a key value taken from that state, modulo 256. Because the state moves on
 * with every byte, decryption only recovers the data if it starts from the same reset state and
 * handles the bytes in the same order as encryption did. Subclasses call reset before each
 * independent run, use the conversion helpers to move between strings and byte arrays, and record
 * failures in miErrorCode for callers to read through getErrorCode.
 */
using System;

namespace daldalin
{
	/// <summary>
	/// Base class for byte-level encryption and decryption
	/// </summary>
	public class Encryption
	{
		/// <summary>
		/// Action codes passed to FileEncryption's dispatch methods; VERIFY re-encrypts the source
		/// and compares it with an existing encrypted file instead of writing output.
		/// </summary>
		public const int DECRYPT = 0;  // For decrypt
		public const int ENCRYPT = 1;  // For encrypt
		public const int VERIFY = 2;   // For verify

		/// <summary>
		/// Width in bytes of the padded password field that FileEncryption writes after the
		/// extension field of every encrypted file; changing it changes the file layout, so files
		/// written with another width can no longer be read.
		/// </summary>
		protected const int MAX_PASSWORD_LENGTH = 255;	// Maximum allowed password length(Characters)
		private const double BYTE_OFFSET = 0;    		// Offset for encrypting a character
		/// <summary>
		/// Modulus for the byte arithmetic in processByte; it is a double so the divisions there
		/// are floating point before VBDoubleToInt rounds them down.
		/// </summary>
		private const double MAX_BYTE_VAL = 256;  		// Maximum value of the byte which we are using for encryption.

		protected int miErrorCode;						/// Most recent error code

		// Coefficients for the three-key algorithm
		private long[] mlaME = new long[3];
		/// <summary>
		/// mlaP is the running state that processByte overwrites on every call, while mlaME and
		/// mlaB only change in reset.
		/// </summary>
		private long[] mlaP = new long[3];
		private long[] mlaB = new long[3];

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// ------------------------------------------------------------------------
		public Encryption()
		{
			// Starts from the fixed coefficients, so a fresh object is ready to encrypt or decrypt
			// without an explicit reset.
			reset();
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Get error code
		/// </summary>
		/// <returns>Error code</returns>
		/// ------------------------------------------------------------------------
		public int getErrorCode()
		{
			return miErrorCode;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Convert byte array to string
		/// </summary>
		/// <param name="xaValue">Byte array to be converted to string</param>
		/// <returns>string</returns>
		/// ------------------------------------------------------------------------
		protected string convertByteArrayToStr(byte[] xaValue)
		{
			// Each byte maps to the char with the same code (0 to 255), so convertStrToByteArray
			// gives back exactly these bytes.
			char[] xaByte = new char[xaValue.Length];

			for (int iIndex = 0; iIndex < xaValue.Length; iIndex++)
			{
				xaByte[iIndex] = (char)xaValue[iIndex];
			}

			return new string(xaByte);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Convert string to byte array
		/// </summary>
		/// <param name="stValue">String to be cinverted to byte array</param>
		/// <returns>Byte array</returns>
		/// ------------------------------------------------------------------------
		protected byte[] convertStrToByteArray(string stValue)
		{
			char[] staByte = stValue.ToCharArray();
			byte[] xaByte = new byte[staByte.Length];

			if (stValue != null && stValue.Length > 0)
			{
				for (int iIndex = 0; iIndex < staByte.Length; iIndex++)
				{
					// Only the low 8 bits of each char are kept, so characters above code 255 do
					// not survive a round trip; an empty string gives an empty array.
					xaByte[iIndex] = (byte)staByte[iIndex];
				}
			}

			return xaByte;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Decrypt a single byte using the three-key algorithm
		/// </summary>
		/// <param name="xByte">Byte to be decrypted</param>
		/// <returns>Decrypted byte</returns>
		/// ------------------------------------------------------------------------
		protected byte decrypt(byte xByte)
		{
			// Shares and advances the same state as encrypt, so a byte decrypts correctly only at
			// the same position in the sequence where it was encrypted.
			return processByte(xByte, false);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Encrypt a single byte using the three-key algorithm
		/// </summary>
		/// <param name="xByte">Byte to be encrypted</param>
		/// <returns>Encrypted byte</returns>
		/// ------------------------------------------------------------------------
		protected byte encrypt(byte xByte)
		{
			return processByte(xByte, true);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Reset encryption coefficients
		/// </summary>
		/// ------------------------------------------------------------------------
		protected void reset()
		{
			// These values are the starting state that both encryption and decryption must share;
			// any change makes existing ciphertext undecryptable.
			mlaME[0] = 31607;
			mlaME[1] = 31583;
			mlaME[2] = 31547;

			mlaP[0] = 1279;
			mlaP[1] = 35;
			mlaP[2] = 6582;

			mlaB[0] = 1078;
			mlaB[1] = 20796;
			mlaB[2] = 19627;
			
			// Also clears the last error, so getErrorCode reports only failures since the latest
			// reset.
			miErrorCode = ErrorMessage.ERROR_OK;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Process a byte using the three-key algorithm
		/// </summary>
		/// <param name="xByte">Byte to be processed (encrypted/decrypted)</param>
		///<param name="bFunction">Input to the algorithm - true for encryption, false for decryption</param>
		/// <returns>Processed byte</returns>
		/// ------------------------------------------------------------------------
		private byte processByte(byte xByte, bool bFunction)
		{
			int iSign = 0;	
			long xByteIn = 0;
			long k5 = 0;
			long k6 = 0;

			// The sign sets the direction: encryption adds the key value, decryption subtracts it.
			if (bFunction)
			{
				iSign = 1;
			}
			else
			{
				iSign = -1;
			}

			/* Generate the key for Charcter Calculation */
			for (int i = 0; i < mlaP.Length; i++)
			{
				// Each coefficient advances as P = P * B mod ME; subtracting ME times the integer
				// quotient leaves the remainder, which keeps P between 0 and ME - 1 so the next
				// product stays well inside a long.
				mlaP[i] = mlaP[i] * mlaB[i];
				mlaP[i] = mlaP[i] - (mlaME[i]) * Convert.ToInt32(mlaP[i] / mlaME[i]);

				// k5 is the sum of the three new coefficients, so the key for a byte depends on
				// how many bytes were processed since the last reset.
				k5 = k5 + mlaP[i];
			}

			xByteIn = xByte;

			if (xByteIn >= 0)
			{
				// k6 is k5 mod 256; for example k5 = 600 gives 600 - 256 * 2 = 88.
				k6 = k5 - ((long)MAX_BYTE_VAL * VBDoubleToInt(k5 / MAX_BYTE_VAL));
				xByteIn = xByteIn + (iSign * k6);
				// Wraps the shifted value, which lies between -255 and 510, back into 0 to 255.
				// Encrypting 200 with k6 = 88 gives 288, then 288 - 256 = 32; decrypting 32 gives
				// -56, VBDoubleToInt(-0.21875) is -1, and -56 + 256 = 200.
				xByteIn = xByteIn - ((long)MAX_BYTE_VAL * VBDoubleToInt(xByteIn / MAX_BYTE_VAL));
			}

			return (byte)(xByteIn & 0xff);
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Convert a double value to integer type
		/// </summary>
		/// <param name="fVal">Value to be converted</param>
		/// <returns>fVal converted to an integer</returns>
		/// ------------------------------------------------------------------------
		protected int VBDoubleToInt(double fVal)
		{
			int iValue;

			if (fVal >= 0)
			{
				iValue = (int)fVal;
			}
			else
			{
				// Negative values are truncated toward zero and then lowered by one, so a fraction
				// such as -0.2 becomes -1, which processByte needs for its modulo of negative
				// sums.
				iValue = (int)fVal - 1;
			}

			return iValue;
		}

	} // end of class
}
