/*
 * Checks encryption, decryption and opening through the main window for each edition and key. Each
 * test builds a folder of plain or encrypted files and starts a main form for one edition. It then
 * selects list items and triggers menu items, toolbar items or a double-click. Afterwards it
 * checks which files exist, what they decrypt to, and which dialogs appeared. Dialog answers are
 * set up before the click that raises them and are consumed in order.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Fortress.demoForm;
using Fortress.security;
using Fortress.tools;
using Xunit;

namespace Fortress.Tests
{
    public class EncryptionTests
    {
        /// <summary>
        /// Two files sit directly in docs and one sits in its inner subfolder; their texts are what
        /// the decryption checks compare against.
        /// </summary>
        private static void Docs()
        {
            Ui.Write(Ui.Desktop("docs", "a.txt"), "alpha");
            Ui.Write(Ui.Desktop("docs", "b.txt"), "beta");
            Ui.Write(Ui.Desktop("docs", "inner", "c.txt"), "gamma");
        }

        /// <summary>
        /// The empty-string publicKey case gives a full-edition run in which Use Public Key must
        /// stay disabled.
        /// </summary>
        private static MainForm StartIn(string folder, int appType, Action setup, string publicKey = "pkey")
        {
            MainForm main = Ui.Start(appType, setup, "lkey", publicKey);
            Ui.Select(main, Ui.Node(main, folder));
            return main;
        }

        /// <summary>
        /// The toolbar is found as the one holding a split button; Single throws if no item, or
        /// more than one item, has the given text.
        /// </summary>
        private static ToolStripItem Toolbar(MainForm main, string text)
        {
            return Ui.Find<ToolStrip>(main, t => t.Items.OfType<ToolStripSplitButton>().Any()).Items.Cast<ToolStripItem>().Single(i => i.Text == text);
        }

        [Fact]
        public void LocalKeyEncryptsSelectedFilesAndTheTopFilesOfFolders()
        {
            MainForm main = StartIn("docs", Options.DEMO_VERSION, Docs);

            Ui.SelectItems(main, MouseButtons.Left, "a.txt");
            Ui.Menu(main, "File", "Encrypt", "Use Local Key").PerformClick();
            // Encrypting replaces a.txt with a.enc; b.txt was not selected, so it must still
            // exist.
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("docs", "a.enc")) && !File.Exists(Ui.Desktop("docs", "a.txt"))));
            Assert.Equal("alpha", Ui.Decrypted(Ui.Desktop("docs", "a.enc"), "lkey"));
            Assert.True(File.Exists(Ui.Desktop("docs", "b.txt")));

            // Only the folder inner is selected, yet its file c.txt must become c.enc.
            Ui.SelectItems(main, MouseButtons.Left, "inner");
            Toolbar(main, "encryptLocalKey").PerformClick();
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("docs", "inner", "c.enc"))));
            Ui.Close(main);
        }

        [Fact]
        public void PublicKeyOnlyInTheFullEditionWhileOneIsStored()
        {
            // Free edition: the local key item works, but both public-key entries stay disabled
            // even though a public key was given.
            MainForm free = StartIn("docs", Options.DEMO_VERSION, Docs);
            Ui.SelectItems(free, MouseButtons.Left, "a.txt");
            Assert.True(Ui.Menu(free, "File", "Encrypt", "Use Local Key").Enabled);
            Assert.False(Ui.Menu(free, "File", "Encrypt", "Use Public Key").Enabled);
            Assert.False(Toolbar(free, "encryptPublicKey").Enabled);
            Ui.Close(free);

            // Full edition with an empty public key: Use Public Key is still disabled.
            MainForm keyless = StartIn("docs", Options.FULL_VERSION, Docs, "");
            Ui.SelectItems(keyless, MouseButtons.Left, "a.txt");
            Assert.False(Ui.Menu(keyless, "File", "Encrypt", "Use Public Key").Enabled);
            Ui.Close(keyless);

            MainForm main = StartIn("docs", Options.FULL_VERSION, Docs);
            Ui.SelectItems(main, MouseButtons.Left, "a.txt");
            // Full edition with a stored key: the result must decrypt with pkey.
            Ui.Menu(main, "File", "Encrypt", "Use Public Key").PerformClick();
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("docs", "a.enc"))));
            Assert.Equal("alpha", Ui.Decrypted(Ui.Desktop("docs", "a.enc"), "pkey"));
            Ui.Close(main);
        }

        [Fact]
        public void NewKeyIsAskedForAndCancelOrEmptyEncryptsNothing()
        {
            MainForm main = StartIn("docs", Options.FULL_VERSION, Docs);
            Ui.SelectItems(main, MouseButtons.Left, "a.txt");
            ToolStripMenuItem newKey = Ui.Menu(main, "File", "Encrypt", "Enter a New Key");
            string title = null;

            // The first two clicks are answered with Cancel and with OK on an empty box.
            // Afterwards docs must hold exactly a.txt and b.txt, so neither click wrote a .enc
            // file.
            Ui.Answer(Ui.Click<AppSecurity>("Cancel"));
            newKey.PerformClick();
            Ui.Answer(Ui.Click<AppSecurity>("OK"));
            newKey.PerformClick();
            Ui.Pump();
            // Sorting makes the comparison independent of the order in which the file system lists
            // files.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(Ui.Desktop("docs")).Select(Path.GetFileName).OrderBy(n => n));

            Ui.Answer(Ui.Click<AppSecurity>("OK", form => { title = form.Text; Ui.Boxes(form)[0].Text = "nkey"; }));
            newKey.PerformClick();
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("docs", "a.enc"))));
            // The new-key prompt is expected under the title Enter File Key.
            Assert.Equal("Enter File Key", title);
            Assert.Equal("alpha", Ui.Decrypted(Ui.Desktop("docs", "a.enc"), "nkey"));
            Ui.Close(main);
        }

        [Fact]
        public void FreeEditionDecryptsWithTheLocalKeyOnly()
        {
            MainForm main = StartIn("enc", Options.DEMO_VERSION, () =>
            {
                Ui.Encrypted(Ui.Desktop("enc", "l.txt"), "local text", "lkey");
                Ui.Encrypted(Ui.Desktop("enc", "p.txt"), "public text", "pkey");
            });
            bool invalidKeyShown = false;

            Ui.SelectItems(main, MouseButtons.Left, "l.enc");
            Ui.Menu(main, "File", "Decrypt").PerformClick();
            // Decrypting with the stored local key restores l.txt and removes l.enc.
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("enc", "l.txt")) && !File.Exists(Ui.Desktop("enc", "l.enc"))));
            Assert.Equal("local text", File.ReadAllText(Ui.Desktop("enc", "l.txt")));

            Ui.SelectItems(main, MouseButtons.Left, "p.enc");
            // In the free edition, a file under another key brings up InvalidKeyDlg and produces
            // no p.txt.
            Ui.Answer(Ui.Click<InvalidKeyDlg>("OK", form => invalidKeyShown = true));
            Ui.Menu(main, "File", "Decrypt").PerformClick();
            Ui.Pump();
            Assert.True(invalidKeyShown);
            Assert.False(File.Exists(Ui.Desktop("enc", "p.txt")));
            Ui.Close(main);
        }

        [Fact]
        public void FullEditionDecryptsWithEitherKeyElseAsksUntilOneFits()
        {
            MainForm main = StartIn("enc", Options.FULL_VERSION, () =>
            {
                Ui.Encrypted(Ui.Desktop("enc", "p.txt"), "public text", "pkey");
                Ui.Encrypted(Ui.Desktop("enc", "o.txt"), "other text", "okey");
            });
            int asked = 0;

            // asked counts every key prompt, so it stays 0 when a stored key opens p.enc without
            // asking.
            Ui.Answer(Ui.On<AppSecurity>(form => asked++));
            Ui.SelectItems(main, MouseButtons.Left, "p.enc");
            Toolbar(main, "decryptToolButton").PerformClick();
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("enc", "p.txt"))));
            Assert.Equal(0, asked);

            Ui.SelectItems(main, MouseButtons.Left, "o.enc");
            // Cancel on the key prompt leaves o.txt absent.
            Ui.Answer(Ui.Click<AppSecurity>("Cancel"));
            Ui.Menu(main, "File", "Decrypt").PerformClick();
            Ui.Pump();
            Assert.False(File.Exists(Ui.Desktop("enc", "o.txt")));

            // Two answers are queued: the wrong key is refused and the prompt comes back until
            // okey is entered, after which o.txt holds the original text.
            Ui.Answer(Ui.Click<AppSecurity>("OK", form => Ui.Boxes(form)[0].Text = "bad"),
                      Ui.Click<AppSecurity>("OK", form => Ui.Boxes(form)[0].Text = "okey"));
            Ui.Menu(main, "File", "Decrypt").PerformClick();
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("enc", "o.txt"))));
            Assert.Equal("other text", File.ReadAllText(Ui.Desktop("enc", "o.txt")));
            Ui.Close(main);
        }

        [Fact]
        public void FreeEditionShowsTheDemoFormForAnEncryptedFile()
        {
            MainForm main = StartIn("enc", Options.DEMO_VERSION, () => Ui.Encrypted(Ui.Desktop("enc", "l.txt"), "local text", "lkey"));
            bool demoShown = false;

            Ui.Answer(Ui.Click<DemoForm>("OK", form => demoShown = true));
            Ui.SelectItems(main, MouseButtons.Left, "l.enc");
            // A double-click on an encrypted file in the free edition shows DemoForm. The .enc
            // file still decrypts with lkey afterwards, so it was left unchanged.
            Ui.Raise(Ui.List(main), "OnDoubleClick", EventArgs.Empty);

            Assert.True(demoShown);
            Assert.Equal("local text", Ui.Decrypted(Ui.Desktop("enc", "l.enc"), "lkey"));
            Ui.Close(main);
        }

        [Fact]
        public void FullEditionOpensAnEncryptedFileAndKeepsTheChangesEncrypted()
        {
            MainForm main = StartIn("enc", Options.FULL_VERSION, () => Ui.Encrypted(Ui.Desktop("enc", "p.txt"), "text", "pkey"));
            // Reflection reads MainForm's private list of open-file threads. The test waits for
            // all of them to end before checking the written-back file.
            ArrayList openThreads = (ArrayList)typeof(MainForm).GetField("mxThreadArrayList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            string path = Environment.GetEnvironmentVariable("PATH");

            // With FORTRESS_EDIT set to +edited, the saved file is expected to decrypt with pkey
            // to text+edited, so changes made while the file was open end up encrypted again under
            // the same key.
            Environment.SetEnvironmentVariable("FORTRESS_EDIT", "+edited");
            Ui.SelectItems(main, MouseButtons.Left, "p.enc");
            Ui.Raise(Ui.List(main), "OnDoubleClick", EventArgs.Empty);
            Assert.True(Ui.WaitFor(() => openThreads.Cast<Thread>().All(t => !t.IsAlive)));
            Assert.Equal("text+edited", Ui.Decrypted(Ui.Desktop("enc", "p.enc"), "pkey"));

            // A program that stays open a while: Exit warns and Cancel keeps Fortress open.
            string slow = Directory.CreateDirectory(Path.Combine(Ui.Home, "slow")).FullName;
            // A three-second xdg-open script is placed first on PATH so that the launched file
            // stays open while Exit is clicked; chmod makes the script executable.
            File.WriteAllText(Path.Combine(slow, "xdg-open"), "#!/bin/sh\nsleep 3\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(slow, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", slow + ":" + path);
            string warning = null;
            Ui.Answer(Ui.Click<Form>("Cancel", form => warning = form.Text));
            Ui.Raise(Ui.List(main), "OnDoubleClick", EventArgs.Empty);
            // The half-second wait lets the open start before Exit is clicked.
            Thread.Sleep(500);
            Ui.Menu(main, "File", "Exit").PerformClick();
            // PATH is restored straight after Exit so the script affects nothing later.
            Environment.SetEnvironmentVariable("PATH", path);

            // Exit with files still open warns under the title Files still open, and Cancel keeps
            // the form undisposed. The final wait lets the script finish before the form is
            // closed.
            Assert.Equal("Files still open", warning);
            Assert.False(main.IsDisposed);
            Assert.True(Ui.WaitFor(() => openThreads.Cast<Thread>().All(t => !t.IsAlive)));
            Ui.Close(main);
        }
    }
}
