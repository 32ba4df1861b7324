/*
 * Encrypts and decrypts short strings and byte arrays with the shared byte cipher, using one char
 * per byte. Each call resets the cipher first, so every string is processed independently from the
 * same starting state and the same input always yields the same bytes; FileEncryption relies on
 * this for its extension and password fields. Empty or null input to decryptBytes and
 * encryptStringToBytes returns null and sets an error code.
 */
using System;

namespace daldalin
{
	/// -------------------------------------------------------
	/// Class to handle encryption and decryption of the string
	/// -------------------------------------------------------
	public class StringEncryption : Encryption
	{
		/// ------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// ------------------------------------------------------------------------
		public StringEncryption()
		{

		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Decrypt a given string.
		/// </summary>
		/// <param name="stString">String to be decrypted</param>
		/// <returns>Decrypted string</returns>
		/// ------------------------------------------------------------------------
		public string decryptString(string stString)
		{
			// The string's chars are taken as bytes, so this reverses encryptString only for chars
			// 0 to 255.
			return decryptBytes(convertStrToByteArray(stString));
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Decrypt a given array of bytes
		/// </summary>
		/// <param name="xaBytes">Bytes to be decrypted</param>
		/// <returns>Decrypted string</returns>
		/// ------------------------------------------------------------------------
		public string decryptBytes(byte[] xaBytes)
		{
			string stDecString = null;

			/* Reset encryption coefficients */
			reset();
			// The reset above lets a value encrypted by an earlier call be decrypted here; without
			// it the state would carry over from previous calls on this object.
			if ((xaBytes != null) && (xaBytes.Length > 0))
			{
				int iIndex = 0;
				byte[] xaDecData = new byte[xaBytes.Length];

				foreach (byte xByte in xaBytes)
				{
					// Bytes are decrypted in array order, the same order encryptStringToBytes
					// used.
					xaDecData[iIndex] = decrypt(xByte);
					iIndex++;
				}

				// The result has exactly one char per input byte, so a 255-byte field yields a
				// 255-char string that still includes its padding.
				stDecString = convertByteArrayToStr(xaDecData);
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_DECRYPT_BYTES_INVALID;
			}

			return stDecString;
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Encrypt a given inputted string
		/// </summary>
		/// <param name="stString">String to be encrypted</param>
		/// <returns>Encrypted string</returns>
		/// ------------------------------------------------------------------------
		public string encryptString(string stString)
		{
			// The encrypted bytes become chars 0 to 255, which decryptString turns back into the
			// same bytes.
			return convertByteArrayToStr(encryptStringToBytes(stString));
		}

		/// ------------------------------------------------------------------------
		/// <summary>
		/// Encrypt a given inputted string
		/// </summary>
		/// <param name="stString">String to be encrypted</param>
		/// <returns>An array of encrypted string bytes</returns>
		/// ------------------------------------------------------------------------
		public byte[] encryptStringToBytes(string stString)
		{
			byte[] xaEncStringBytes = null;

			/* Reset encryption coefficients */
			reset();
			if ((stString != null) && (stString.Length > 0))
			{
				int iIndex = 0;
				// Chars above 255 keep only their low 8 bits.
				byte[] xaRawData = convertStrToByteArray(stString);
				byte[] xaEncData = new byte[xaRawData.Length];

				if (xaRawData != null)
				{
					foreach (byte xByte in xaRawData)
					{
						xaEncData[iIndex] = encrypt(xByte);
						iIndex++;
					}
				}

				// The output array always has the input's length, which FileEncryption checks
				// against its field widths.
				xaEncStringBytes = xaEncData;
			}
			else
			{
				miErrorCode = ErrorMessage.ERROR_ENCRYPT_STRING_INVALID;
			}

			return xaEncStringBytes;
		}

	} // end of class
}
