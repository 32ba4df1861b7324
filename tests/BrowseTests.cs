/*
 * Drives the main window with xUnit through its folder tree, file list, view button, context menu
 * and menus, and checks what the user sees. Each test starts a MainForm in one edition with
 * Ui.Start, and can first create files on the desktop through its callback. It then works the
 * controls directly, by raising their protected events, or by reflection on private members, and
 * ends with Ui.Close. Where the result comes later, as from the folder watcher, a decryption or an
 * opened program, the test polls with Ui.WaitFor instead of asserting at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Fortress.about;
using Fortress.help;
using Fortress.tools;
using Fortress.tree;
using Xunit;

namespace Fortress.Tests
{
    public class BrowseTests
    {
        [Fact]
        public void TreeAndListBrowseFoldersFilesAndDrives()
        {
            // The double-click on c.txt below waits for its text "see" to become "see+opened", so
            // opening the file is expected to append this value.
            Environment.SetEnvironmentVariable("FORTRESS_EDIT", "+opened");
            MainForm main = Ui.Start(Options.DEMO_VERSION, () =>
            {
                // The expected size "2 KB" for these 1500 bytes, about 1.46 KiB, means the list
                // rounds sizes up to whole kilobytes.
                Ui.Write(Ui.Desktop("work", "b.txt"), new string('x', 1500));
                Ui.Write(Ui.Desktop("work", "sub", "c.txt"), "see");
            });
            TreeNode root = Ui.Tree(main).Nodes[0];
            Assert.Equal("Desktop", root.Text);
            // The root's children come in a fixed order: the home folder, My Computer, then the
            // desktop's own folders such as "work".
            Assert.IsType<MyFolderTreeNode>(root.Nodes[0]);
            Assert.IsType<MyComputerTreeNode>(root.Nodes[1]);
            Assert.Equal("work", root.Nodes[2].Text);

            Ui.Select(main, root.Nodes[2]);
            // Folders are listed before files, so "sub" comes ahead of "b.txt".
            Assert.Equal(new[] { "sub", "b.txt" }, Ui.Names(main));
            ListViewItem file = Ui.List(main).Items[1];
            // The detail columns are name, type name, last write time and size; "TXT File" is the
            // name ExtensionListManager gives ".txt".
            Assert.Equal(new[] { "b.txt", "TXT File", File.GetLastWriteTime(Ui.Desktop("work", "b.txt")).ToString(), "2 KB" },
                         file.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            // The status bar's first item shows the folder that the list shows.
            Assert.Equal(Ui.Desktop("work"), Ui.Find<StatusStrip>(main).Items[0].Text);

            Ui.SelectItems(main, MouseButtons.Left, "sub");
            // Double-clicking a folder in the list selects its node in the tree, which then fills
            // the list with that folder's contents.
            Ui.Raise(Ui.List(main), "OnDoubleClick", EventArgs.Empty);
            Ui.Pump();
            Assert.Equal("sub", Ui.Tree(main).SelectedNode.Text);
            Assert.Equal(new[] { "c.txt" }, Ui.Names(main));

            Ui.SelectItems(main, MouseButtons.Left, "c.txt");
            Ui.Raise(Ui.List(main), "OnDoubleClick", EventArgs.Empty);
            // The file is opened by another program, so its new text is polled for.
            Assert.True(Ui.WaitFor(() => File.ReadAllText(Ui.Desktop("work", "sub", "c.txt")) == "see+opened"));

            Ui.Select(main, root.Nodes[1]);
            // My Computer lists the drives in the order DriveInfo.GetDrives returns them.
            Assert.Equal(DriveInfo.GetDrives().Select(d => d.Name), Ui.Names(main));
            Ui.Close(main);
        }

        [Fact]
        public void ViewMenuSetsEachViewAndViewButtonStepsThroughThem()
        {
            MainForm main = Ui.Start(Options.DEMO_VERSION);
            ListView list = Ui.List(main);
            ToolStripSplitButton viewButton = Ui.Find<ToolStrip>(main, t => t.Items.OfType<ToolStripSplitButton>().Any()).Items.OfType<ToolStripSplitButton>().Single();
            // The views in the order of the drop-down items.
            View[] views = { View.Tile, View.Details, View.List, View.LargeIcon, View.SmallIcon };

            Assert.Equal(new[] { "Tile", "Details", "List", "Large Icons", "Small Icons" }, viewButton.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            for (int i = 0; i < views.Length; i++)
            {
                viewButton.DropDownItems[i].PerformClick();
                Assert.Equal(views[i], list.View);
                Assert.True(((ToolStripMenuItem)viewButton.DropDownItems[i]).Checked);
            }
            // After the first loop the view is Small Icons, so the first button click wraps to
            // Tile and each further click steps to the next view.
            for (int i = 0; i < views.Length; i++)
            {
                viewButton.PerformButtonClick();
                Assert.Equal(views[i], list.View);
            }
            Ui.Close(main);
        }

        [Fact]
        public void WatcherShowsCreatedRenamedAndDeletedFiles()
        {
            // The folder exists before the start so that the tree has a node for it.
            MainForm main = Ui.Start(Options.DEMO_VERSION, () => Directory.CreateDirectory(Ui.Desktop("watched")));
            Ui.Select(main, Ui.Node(main, "watched"));

            Ui.Write(Ui.Desktop("watched", "new.txt"), "n");
            Assert.True(Ui.WaitFor(() => Ui.Names(main).SequenceEqual(new[] { "new.txt" })));
            File.Move(Ui.Desktop("watched", "new.txt"), Ui.Desktop("watched", "renamed.txt"));
            Assert.True(Ui.WaitFor(() => Ui.Names(main).SequenceEqual(new[] { "renamed.txt" })));
            // Each item's Tag holds the full path, which AppOptions.setOptions reads back when it
            // checks the selection.
            Assert.Equal(Ui.Desktop("watched", "renamed.txt"), Ui.List(main).Items[0].Tag);
            File.Delete(Ui.Desktop("watched", "renamed.txt"));
            Assert.True(Ui.WaitFor(() => Ui.Names(main).Length == 0));
            Ui.Close(main);
        }

        [Fact]
        public void UpdateListTellsCreateDeleteAndRenameByWhichNamesAreGiven()
        {
            MainForm main = Ui.Start(Options.DEMO_VERSION, () => Ui.Write(Ui.Desktop("d", "a.txt"), "a"));
            Ui.Select(main, Ui.Node(main, "d"));
            string a = Ui.Desktop("d", "a.txt"), b = Ui.Desktop("d", "b.txt");
            // UpdateList is private, so it is reached by reflection with the old name, new name,
            // old path and new path.
            MethodInfo update = typeof(MainForm).GetMethod("UpdateList", BindingFlags.NonPublic | BindingFlags.Instance);
            Action<string, string, string, string> call = (oldName, newName, oldPath, newPath) => update.Invoke(main, new object[] { oldName, newName, oldPath, newPath });

            // None of these three calls changes the list: an old name without its path, an old
            // path without its name, and a rename whose old path lies in another folder.
            call("a.txt", "", "", b);
            call("", "b.txt", a, "");
            call("a.txt", "b.txt", Ui.Desktop("other", "a.txt"), b);
            Assert.Equal(new[] { "a.txt" }, Ui.Names(main));

            // A rename with both names and both paths replaces the item.
            call("a.txt", "b.txt", a, b);
            Assert.Equal(new[] { "b.txt" }, Ui.Names(main));
            // A create gives only the new name and path; Ui.Write returns the path it wrote.
            call("", "c.txt", "", Ui.Write(Ui.Desktop("d", "c.txt"), "c"));
            Assert.Equal(new[] { "b.txt", "c.txt" }, Ui.Names(main));
            call("", "c", "", Ui.Write(Ui.Desktop("d", "c"), "c"));
            // "c" comes after "c.txt" although it sorts before it, so a created item is added at
            // the end of the list.
            Assert.Equal(new[] { "b.txt", "c.txt", "c" }, Ui.Names(main));
            call("c", "", Ui.Desktop("d", "c"), "");
            Assert.Equal(new[] { "b.txt", "c.txt" }, Ui.Names(main));
            call("b.txt", "", b, "");
            Assert.Equal(new[] { "c.txt" }, Ui.Names(main));
            Ui.Close(main);
        }

        [Fact]
        public void ContextMenuOffersTheCommandsOfTheMenuAndToolbar()
        {
            MainForm main = Ui.Start(Options.DEMO_VERSION, () =>
            {
                Ui.Write(Ui.Desktop("f", "a.txt"), "a");
                Ui.Encrypted(Ui.Desktop("f", "l.txt"), "l", "lkey");
            });
            Ui.Select(main, Ui.Node(main, "f"));
            // The context menu is a private field, so it is read by reflection.
            ContextMenuStrip menu = (ContextMenuStrip)typeof(MainForm).GetField("RightClickMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            ToolStripMenuItem encrypt = (ToolStripMenuItem)menu.Items[1];
            Func<ToolStripMenuItem, bool[]> states = item => item.DropDownItems.Cast<ToolStripItem>().Select(i => i.Enabled).ToArray();

            Ui.SelectItems(main, MouseButtons.Right, "a.txt");
            Assert.True(menu.Visible);
            Assert.Equal(new[] { "Open", "Encrypt", "Decrypt" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(new[] { "Use Local Key", "Use Public Key", "Enter a New Key" }, encrypt.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.Equal(states(Ui.Menu(main, "File", "Encrypt")), states(encrypt));
            // In the free edition only "Use Local Key" is enabled for a plain file, matching the
            // File menu's Encrypt items.
            Assert.Equal(new[] { true, false, false }, states(encrypt));
            Assert.False(menu.Items[2].Enabled);
            menu.Close();

            // The file encrypted with "lkey" is listed as "l.enc"; decrypting it must bring back
            // "l.txt" and remove the ".enc" file.
            Ui.SelectItems(main, MouseButtons.Right, "l.enc");
            Assert.False(encrypt.Enabled);
            Assert.True(menu.Items[2].Enabled);
            menu.Items[2].PerformClick();
            Assert.True(Ui.WaitFor(() => File.Exists(Ui.Desktop("f", "l.txt")) && !File.Exists(Ui.Desktop("f", "l.enc"))));
            Ui.Close(main);
        }

        [Fact]
        public void HelpAboutAndPurchase()
        {
            MainForm full = Ui.Start(Options.FULL_VERSION);
            // The full edition offers no Purchase item.
            Assert.DoesNotContain(Ui.Menu(full, "Help").DropDownItems.Cast<ToolStripItem>(), i => i.Text == "Purchase");
            Ui.Close(full);

            MainForm main = Ui.Start(Options.DEMO_VERSION);
            Ui.Menu(main, "Help", "Help").PerformClick();
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is HelpForm && f.Visible);
            Ui.Menu(main, "Help", "About").PerformClick();
            Form about = Application.OpenForms.Cast<Form>().Single(f => f is AboutForm);
            Assert.Contains("Free version", Ui.Find<Label>(about).Text);
            Assert.Contains("Version " + typeof(MainForm).Assembly.GetName().Version, Ui.Find<Label>(about).Text);

            Ui.Menu(main, "Help", "Purchase").PerformClick();
            // Purchase leaves the window title on the free edition.
            Assert.EndsWith("**FREE VERSION**", main.Text);
            // ToArray copies the forms first, because disposing one removes it from
            // Application.OpenForms while it is enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != main).ToArray())
            {
                form.Dispose();
            }
            Ui.Close(main);
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            MainForm main = Ui.Start(Options.DEMO_VERSION);
            ToolStripMenuItem exit = Ui.Menu(main, "File", "Exit");
            // Exit carries Alt+X as its shortcut.
            Assert.Equal(Keys.Alt | Keys.X, exit.ShortcutKeys);
            exit.PerformClick();
            Assert.True(Ui.WaitFor(() => main.IsDisposed));
            Ui.Close(main);

            // Application.Exit leaves a quit message that would end the next message loop at
            // once: a short dialog takes it up, so that later tests' dialogs stay open.
            using (Form drain = new Form())
            {
                Ui.Answer(form => { form.Close(); return true; });
                drain.ShowDialog();
            }
        }
    }
}
