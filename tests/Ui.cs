using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Fortress;
using Fortress.Preferences;
using Fortress.startup;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fortress.Tests
{
    /// <summary>
    /// Drives Fortress as a user does: a HOME of the test's own, dialogs answered from a timer,
    /// commands reached through the menus.
    /// </summary>
    static class Ui
    {
        public static string Home;

        /// <summary>
        /// Empties the test run's HOME (Mono reads HOME once, at the start): no user configuration
        /// and an empty Desktop.
        /// </summary>
        public static string NewHome()
        {
            Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Assert.True(Home.StartsWith(Path.GetTempPath().TrimEnd('/')), "run the tests with HOME set to a new temporary folder, as the README does");
            File.Delete(ConfigFile());
            if (Directory.Exists(Desktop()))
            {
                Directory.Delete(Desktop(), true);
            }
            Directory.CreateDirectory(Desktop());
            return Home;
        }

        /// <summary>The user configuration file that the preferences model writes.</summary>
        public static string ConfigFile()
        {
            FieldInfo config = typeof(AppPreferencesModel).GetField("mxConfig", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((Configuration)config.GetValue(new AppPreferencesModel())).FilePath;
        }

        public static string Desktop(params string[] parts)
        {
            return Path.Combine(new[] { Home, "Desktop" }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Answers the dialogs that come up, in order: each step gets the modal form shown and
        /// returns false when that form is not its own. A step may open a dialog of its own: the
        /// next steps wait on a timer of their own, as a busy timer does not tick again.
        /// </summary>
        public static void Answer(params Func<Form, bool>[] steps)
        {
            foreach (System.Windows.Forms.Timer earlier in answering)
            {
                earlier.Dispose();
            }
            answering.Clear();
            Answer(steps.ToList(), DateTime.Now.AddSeconds(20));
        }

        private static System.Windows.Forms.Timer Answer(List<Func<Form, bool>> steps, DateTime end)
        {
            if (steps.Count == 0)
            {
                return null;
            }
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            answering.Add(timer);
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (shown != null && DateTime.Now > end)
                {
                    // A dialog that no step answers fails the test rather than holding it up.
                    shown.Close();
                }
                else if (shown != null)
                {
                    timer.Stop();
                    System.Windows.Forms.Timer rest = Answer(steps.Skip(1).ToList(), end);
                    if (steps[0](shown))
                    {
                        timer.Dispose();
                    }
                    else
                    {
                        if (rest != null)
                        {
                            rest.Dispose();
                        }
                        timer.Start();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        private static readonly List<System.Windows.Forms.Timer> answering = new List<System.Windows.Forms.Timer>();

        /// <summary>A step that acts on a form of type T.</summary>
        public static Func<Form, bool> On<T>(Action<T> act) where T : Form
        {
            return form =>
            {
                if (form is T)
                {
                    act((T)form);
                }
                return form is T;
            };
        }

        /// <summary>
        /// A step that fills a form of type T, then clicks the button with that text or name, once
        /// the button can be clicked (Mono enables a form again a moment after its dialog closes).
        /// </summary>
        public static Func<Form, bool> Click<T>(string button, Action<T> fill = null) where T : Form
        {
            return form =>
            {
                if (!(form is T))
                {
                    return false;
                }
                if (fill != null)
                {
                    fill((T)form);
                }
                Button target = Find<Button>(form, b => b.Text == button || b.Name == button);
                bool ready = target.CanSelect;
                if (ready)
                {
                    target.PerformClick();
                }
                return ready;
            };
        }

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            return All<T>(root).FirstOrDefault(c => match == null || match(c));
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T inner in All<T>(child))
                {
                    yield return inner;
                }
            }
        }

        public static TextBox[] Boxes(Control root)
        {
            return All<TextBox>(root).ToArray();
        }

        /// <summary>Fills the first-run dialog and clicks OK: password, local key, public key.</summary>
        public static Func<Form, bool> FirstRun(string password, string localKey, string publicKey)
        {
            return Click<startupform>("OK", form =>
            {
                Boxes(Find<PasswordPanel>(form))[0].Text = password;
                Boxes(Find<PasswordPanel>(form))[1].Text = password;
                Boxes(Find<LocalKeyPanel>(form))[0].Text = localKey;
                Boxes(Find<PublicKeyPanel>(form))[0].Text = publicKey;
            });
        }

        /// <summary>
        /// The main window after a first run on an emptied HOME, with the keys given; setup makes
        /// the files that the window should find.
        /// </summary>
        public static MainForm Start(int appType, Action setup = null, string localKey = "lkey", string publicKey = "pkey")
        {
            NewHome();
            if (setup != null)
            {
                setup();
            }
            Answer(FirstRun("secret", localKey, publicKey));
            MainForm main = new MainForm(appType);
            Assert.False(main.kill());
            main.Show();
            Pump();
            return main;
        }

        /// <summary>
        /// Closes the main window and stops its folder watchers, which the program leaves to its
        /// end; events of the next test's files would otherwise reach a window that is gone.
        /// </summary>
        public static void Close(MainForm main)
        {
            FieldInfo watchers = typeof(MainForm).GetField("mxaWatchers", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FileSystemWatcher watcher in (System.Collections.ArrayList)watchers.GetValue(main))
            {
                watcher.Dispose();
            }
            main.Dispose();
        }

        /// <summary>The tree node with that text, anywhere below the root.</summary>
        public static TreeNode Node(MainForm main, string text)
        {
            return Nodes(Tree(main).Nodes).First(n => n.Text == text);
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode inner in Nodes(node.Nodes))
                {
                    yield return inner;
                }
            }
        }

        public static string[] Names(MainForm main)
        {
            return List(main).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>Encrypts a file with a key, as another copy of the program would have.</summary>
        public static string Encrypted(string path, string text, string key)
        {
            new daldalin.FileEncryption(Write(path, text), key, true, false, null).encryptFile();
            return Path.ChangeExtension(path, "enc");
        }

        /// <summary>The text of an encrypted file, or null when the key does not open it.</summary>
        public static string Decrypted(string enc, string key)
        {
            daldalin.FileEncryption decryption = new daldalin.FileEncryption(enc, key, false, true, null);
            decryption.decryptFile();
            return decryption.getErrorCode() == 0 ? File.ReadAllText(decryption.getTempFileName()) : null;
        }

        /// <summary>Lets the message loop run until the condition holds (10 s at most).</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        public static void Pump()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static ToolStripMenuItem Menu(MainForm main, params string[] path)
        {
            ToolStripItemCollection items = main.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        public static ListView List(MainForm main)
        {
            return Find<ListView>(main);
        }

        public static TreeView Tree(MainForm main)
        {
            return Find<TreeView>(main);
        }

        /// <summary>Shows the folder's node in the list, as a click on it in the tree does.</summary>
        public static void Select(MainForm main, TreeNode node)
        {
            Tree(main).SelectedNode = node;
            Pump();
        }

        /// <summary>Selects the list items with those names and clicks on them.</summary>
        public static void SelectItems(MainForm main, MouseButtons button, params string[] names)
        {
            ListView list = List(main);
            foreach (ListViewItem item in list.Items)
            {
                item.Selected = names.Contains(item.Text);
            }
            Raise(list, "OnMouseClick", new MouseEventArgs(button, 1, 5, 5, 0));
        }

        public static void Raise(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        }

        public static string Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }
    }
}
