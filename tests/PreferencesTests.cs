/*
 * Checks preferences both through the running program and through the classes behind it. It covers
 * key colours of encrypted files in the main list and their change from the preferences dialog,
 * the password and key dialogs with their error titles, and values that survive a new
 * AppPreferencesModel. It also covers size and colour cells built by ListHelper, registry strings
 * and the wrap-around of AppButtonGroup. Tests that touch preferences begin with Ui.NewHome or
 * Ui.Start, which delete the configuration file and empty the Desktop, so defaults hold at their
 * start. Dialog answers are queued with Ui.Answer before the menu click that opens the modal
 * dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Fortress.list;
using Fortress.Preferences;
using Fortress.security;
using Fortress.splashscreen;
using Fortress.tools;
using Xunit;

namespace Fortress.Tests
{
    public class PreferencesTests
    {
        /// <summary>
        /// Single throws unless exactly one item has that text, so a missing or duplicated name
        /// fails the test.
        /// </summary>
        private static Color Back(MainForm main, string name)
        {
            return Ui.List(main).Items.Cast<ListViewItem>().Single(i => i.Text == name).BackColor;
        }

        [Fact]
        public void EncryptedFilesShowTheColourOfTheirKeyAndPreferencesRecolour()
        {
            // Two files use the local and public keys that Start passes by default and one uses a
            // key the program lacks, so each falls in a different colour class.
            MainForm main = Ui.Start(Options.FULL_VERSION, () =>
            {
                Ui.Encrypted(Ui.Desktop("enc", "l.txt"), "l", "lkey");
                Ui.Encrypted(Ui.Desktop("enc", "p.txt"), "p", "pkey");
                Ui.Encrypted(Ui.Desktop("enc", "o.txt"), "o", "okey");
            });
            Ui.Select(main, Ui.Node(main, "enc"));
            // These are the local, remote and other defaults that a fresh model returns.
            Assert.Equal(Color.Aqua, Back(main, "l.enc"));
            Assert.Equal(Color.DarkCyan, Back(main, "p.enc"));
            Assert.Equal(Color.BlueViolet, Back(main, "o.enc"));
            // The list test expects this same foreground for a file that the local key opens.
            Assert.Equal(Color.FromArgb(255, 50, 50), Ui.List(main).Items[0].ForeColor);

            // The step sets the local colour label to yellow before OK, and the list is expected
            // to repaint with it as soon as the dialog closes.
            Ui.Answer(Ui.Click<AppPreferencesForm>("OK", form => Ui.Find<Label>(form, l => l.Name == "LocalColourLbl").BackColor = Color.Yellow));
            Ui.Menu(main, "Tools", "Preferences").PerformClick();
            Assert.Equal(Color.Yellow, Back(main, "l.enc"));
            Ui.Close(main);
        }

        [Fact]
        public void PreferencesSetPasswordAndKeysAndKeepThem()
        {
            // The demo edition is started so the remote colour label and remote key button can be
            // checked as disabled.
            MainForm main = Ui.Start(Options.DEMO_VERSION);
            bool[] freeEdition = null;
            // Each entry is the password dialog's title as it comes back after a refused OK: first
            // with both boxes empty, then with two different entries.
            string[] titles = new string[2];

            Ui.Answer(
                Ui.Click<AppPreferencesForm>("SetAppPwdBtn", form =>
                {
                    freeEdition = new[] { Ui.Find<Label>(form, l => l.Name == "RemoteColourLbl").Enabled, Ui.Find<Button>(form, b => b.Name == "SetRemEncKeyBtn").Enabled };
                    Ui.Find<TabControl>(form).SelectedIndex = 2;
                }),
                Ui.Click<SetPasswordForm>("OK"),
                Ui.Click<SetPasswordForm>("OK", form => { titles[0] = form.Text; Ui.Boxes(form)[1].Text = "newpass"; Ui.Boxes(form)[0].Text = "other"; }),
                Ui.Click<SetPasswordForm>("OK", form => { titles[1] = form.Text; Ui.Boxes(form)[0].Text = "newpass"; }),
                Ui.Click<AppPreferencesForm>("SetLclEncKeyBtn"),
                Ui.Click<SetPasswordForm>("OK", form => { Ui.Boxes(form)[1].Text = "newlocal"; Ui.Boxes(form)[0].Text = "newlocal"; }),
                Ui.Click<AppPreferencesForm>("OK", form => Ui.Find<CheckBox>(form).Checked = false));
            // The click returns once the queued steps have set the password and local key and
            // closed the dialog with its check box cleared.
            Ui.Menu(main, "Tools", "Preferences").PerformClick();

            Assert.Equal(new[] { false, false }, freeEdition);
            Assert.Equal(new[] { "No password set", "Passwords fail to match" }, titles);
            // A new model reads the saved configuration, so the dialog must have written these
            // values.
            AppPreferencesModel restarted = new AppPreferencesModel();
            Assert.Equal("newpass", restarted.getPassword());
            Assert.Equal("newlocal", restarted.getKeyLocal());
            Assert.False(restarted.getDelInputFile());

            // A colour is kept at once, but a key set before it still waits for OK.
            Ui.Answer(
                Ui.Click<AppPreferencesForm>("SetLclEncKeyBtn", form => Ui.Find<TabControl>(form).SelectedIndex = 2),
                Ui.Click<SetPasswordForm>("OK", form => { Ui.Boxes(form)[1].Text = "changed"; Ui.Boxes(form)[0].Text = "changed"; }),
                Ui.On<AppPreferencesForm>(form => Ui.Raise(Ui.Find<Label>(form, l => l.Name == "LocalColourLbl"), "OnClick", EventArgs.Empty)),
                Ui.Click<Form>("OK"),
                Ui.Click<AppPreferencesForm>("Cancel"));
            Ui.Menu(main, "Tools", "Preferences").PerformClick();
            restarted = new AppPreferencesModel();
            // Cancel drops the key typed in this session, so the earlier key stays.
            Assert.Equal("newlocal", restarted.getKeyLocal());
            // The chosen colour is not checked exactly, only that it left the default.
            Assert.NotEqual(Color.Aqua, restarted.getBackgroundLocal());
            Ui.Close(main);
        }

        [Fact]
        public void ListShowsSizesInWholeKilobytesAndColoursByTheKeyThatOpensAFile()
        {
            Ui.NewHome();
            AppPreferencesModel prefs = new AppPreferencesModel();
            // Both keys are equal, so same.enc opens with either, and the test expects the local
            // colour.
            prefs.setKeyLocal("same");
            prefs.setKeyRemote("same");
            prefs.setBackgroundOther(Color.FromArgb(120, 120, 120));
            string[] files =
            {
                Ui.Write(Ui.Desktop("empty.txt"), ""),
                Ui.Write(Ui.Desktop("one.txt"), new string('x', 1000)),
                Ui.Write(Ui.Desktop("two.txt"), new string('x', 1001)),
                Ui.Encrypted(Ui.Desktop("same.txt"), "s", "same"),
                Ui.Encrypted(Ui.Desktop("other.txt"), "o", "okey"),
            };
            ListView list = new ListView();

            // Fresh managers and a detached progress bar keep the call away from any main window;
            // items are expected in the array's order.
            ListHelper.addFilesToRightPane(files, list, new IconListManager(new ImageList(), new ImageList()), new ExtensionListManager(), new ToolStripProgressBar(), prefs);

            // The fourth column is blank for an empty file and otherwise holds whole kilobytes
            // rounded up: 1000 bytes give 1 KB and 1001 bytes 2 KB.
            Assert.Equal(new[] { "", "1 KB", "2 KB" }, list.Items.Cast<ListViewItem>().Take(3).Select(i => i.SubItems[3].Text));
            Assert.Equal(Color.Aqua, list.Items[3].BackColor);
            Assert.Equal(Color.FromArgb(255, 50, 50), list.Items[3].ForeColor);
            Assert.Equal(Color.FromArgb(185, 185, 185), list.Items[4].ForeColor);
        }

        [Fact]
        public void PreferencesModelSavesAndReloads()
        {
            Ui.NewHome();
            AppPreferencesModel prefs = new AppPreferencesModel();
            Assert.Equal(new[] { Color.Aqua, Color.DarkCyan, Color.BlueViolet }, new[] { prefs.getBackgroundLocal(), prefs.getBackgroundRemote(), prefs.getBackgroundOther() });
            Assert.True(prefs.getDelInputFile());
            Assert.Null(prefs.getKeyLocal());

            prefs.setBackgroundLocal(Color.Red);
            prefs.setBackgroundRemote(Color.Green);
            prefs.setBackgroundOther(Color.Blue);
            prefs.setDelInputFile(false);
            prefs.setPassword("pwd");
            prefs.setKeyLocal("local");
            // An empty string is expected not to replace the stored local key, as the reload still
            // returns local.
            prefs.setKeyLocal("");
            prefs.setKeyRemote("remote");

            AppPreferencesModel reloaded = new AppPreferencesModel();
            Assert.Equal(new[] { Color.Red, Color.Green, Color.Blue }, new[] { reloaded.getBackgroundLocal(), reloaded.getBackgroundRemote(), reloaded.getBackgroundOther() });
            Assert.False(reloaded.getDelInputFile());
            Assert.Equal(new[] { "pwd", "local", "remote" }, new[] { reloaded.getPassword(), reloaded.getKeyLocal(), reloaded.getKeyRemote() });
        }

        [Fact]
        public void RegistryKeepsStringSettingsByExactName()
        {
            // A new GUID keeps values from earlier runs from being read.
            string name = "Setting" + Guid.NewGuid().ToString("N");
            Assert.Equal("none", RegistryAccess.GetStringRegistryValue(name, "none"));
            RegistryAccess.SetStringRegistryValue(name, "kept");
            Assert.Equal("kept", RegistryAccess.GetStringRegistryValue(name, "none"));
            // Lookup is case-sensitive, so the lower-case name gets the default.
            Assert.Equal("none", RegistryAccess.GetStringRegistryValue(name.ToLower(), "none"));
        }

        [Fact]
        public void ButtonGroupWrapsAroundBothWays()
        {
            ToolStripMenuItem[] items = { new ToolStripMenuItem("a"), new ToolStripMenuItem("b"), new ToolStripMenuItem("c") };
            AppButtonGroup group = new AppButtonGroup(2);
            foreach (ToolStripMenuItem item in items)
            {
                group.add(item);
            }

            // Stepping back from the start wraps to the last index, and stepping forward from
            // there wraps to the first.
            group.checkPreviousItem(null, null);
            Assert.Equal(2, group.SelectedIndex());
            group.checkNextItem(null, null);
            Assert.Equal(0, group.SelectedIndex());
            group.checkPreviousItem(null, null);
            Assert.Equal(2, group.SelectedIndex());
            Assert.Equal(new[] { false, false, true }, items.Select(i => i.Checked));

            // An item outside the group unchecks every member but leaves the selected index at 2.
            group.ButtonSelected(new ToolStripMenuItem("outside"), null);
            Assert.Equal(2, group.SelectedIndex());
            Assert.DoesNotContain(items, i => i.Checked);

            group.ButtonSelected(items[2], null);
            group.remove(items[0]);
            group.remove(items[1]);
            // With one item left at index 0, stepping back stays on it and checks it.
            group.checkPreviousItem(null, null);
            Assert.Equal(0, group.SelectedIndex());
            Assert.True(items[2].Checked);
        }
    }
}
