/*
 * Exercises the daldalin encryption classes directly: a string round trip, file encryption and
 * decryption with the error code read back after each call, a wrong password, content
 * verification, error texts and the numbered output name used when the .enc name is taken. Each
 * test writes into a temporary folder of its own.
 */
using System;
using System.IO;

using daldalin;
using Xunit;

namespace Fortress.Tests
{
    public class DaldalinTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets a fresh folder named
        /// by a new GUID.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "daldalin-tests", Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Writes the text, encrypts it with the third constructor argument true, asserts ERROR_OK
        /// and returns the path where the output is expected, the same name with .enc.
        /// </summary>
        private string Encrypt(string name, string text, string password)
        {
            string file = Ui.Write(Path.Combine(folder, name), text);
            FileEncryption encryption = new FileEncryption(file, password, true, false, null);
            encryption.encryptFile();
            Assert.Equal(ErrorMessage.ERROR_OK, encryption.getErrorCode());
            return Path.ChangeExtension(file, "enc");
        }

        [Fact]
        public void StringRoundTrip()
        {
            StringEncryption encryption = new StringEncryption();
            string secret = encryption.encryptString("my key 123");
            Assert.NotEqual("my key 123", secret);
            Assert.Equal("my key 123", new StringEncryption().decryptString(secret));
        }

        [Fact]
        public void FileRoundTripKeepsBytesAndExtension()
        {
            string enc = Encrypt("report.txt", "plain text\nsecond line", "pwd");
            // With that flag set, the plain file is expected to be gone after encryption.
            Assert.False(File.Exists(Path.Combine(folder, "report.txt")));
            Assert.NotEqual("plain text\nsecond line", File.ReadAllText(enc));

            FileEncryption decryption = new FileEncryption(enc, "pwd", true, false, null);
            decryption.decryptFile();
            Assert.Equal(ErrorMessage.ERROR_OK, decryption.getErrorCode());
            Assert.Equal("plain text\nsecond line", File.ReadAllText(Path.Combine(folder, "report.txt")));
            // Decryption restores the original name and extension and removes the .enc file.
            Assert.False(File.Exists(enc));
        }

        [Fact]
        public void WrongPasswordFailsAndLeavesNoOutput()
        {
            string enc = Encrypt("notes.md", "text", "right");
            FileEncryption decryption = new FileEncryption(enc, "wrong", true, false, null);
            decryption.decryptFile();
            Assert.Equal(ErrorMessage.ERROR_PWD_COMPARE_FAILED, decryption.getErrorCode());
            // A failed password check must leave the encrypted file in place and write no plain
            // output.
            Assert.False(File.Exists(Path.Combine(folder, "notes.md")));
            Assert.True(File.Exists(enc));
        }

        [Fact]
        public void VerifyMatchesOnlyTheOriginal()
        {
            string original = Ui.Write(Path.Combine(folder, "a.txt"), new string('x', 2500));
            string other = Ui.Write(Path.Combine(folder, "b.txt"), new string('x', 2499) + "y");
            // With the flag false the original stays, so it can be verified against its .enc
            // afterwards.
            new FileEncryption(original, "pwd", false, false, null).encryptFile();
            string enc = Path.Combine(folder, "a.enc");

            Assert.True(new FileEncryption().verifyFile(original, enc, "pwd"));
            // The other file differs only in its last character, so it is refused only if the
            // comparison reaches the end of the content.
            Assert.False(new FileEncryption().verifyFile(other, enc, "pwd"));
        }

        [Fact]
        public void ErrorMessages()
        {
            Assert.Equal("Password is invalid.", ErrorMessage.getErrorMessage(ErrorMessage.ERROR_PWD_INVALID));
            // A code with no text yields one carrying the number.
            Assert.Equal("Invalid Error Code 19", ErrorMessage.getErrorMessage(19));
        }

        [Fact]
        public void TakenNameGetsANumber()
        {
            Ui.Write(Path.Combine(folder, "data.enc"), "already here");
            // The returned path is not used: with data.enc taken, the output is expected under
            // data(2).enc.
            Encrypt("data.csv", "1,2,3", "pwd");
            Assert.Equal("already here", File.ReadAllText(Path.Combine(folder, "data.enc")));
            Assert.True(File.Exists(Path.Combine(folder, "data(2).enc")));
        }
    }
}
