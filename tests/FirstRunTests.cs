/*
 * Checks how the main form starts: first-run setup of the password and keys, the password prompt
 * on later starts, and the setup steps for each edition. Dialog answers are set up before the
 * MainForm constructor, which shows the dialogs itself. kill returns true when start-up was
 * cancelled and false when it went through.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Fortress.Preferences;
using Fortress.security;
using Fortress.startup;
using Fortress.tools;
using Xunit;

namespace Fortress.Tests
{
    public class FirstRunTests
    {
        [Fact]
        public void FirstRunKeepsToThePasswordUntilItMatchesThenStoresEverythingEncrypted()
        {
            Ui.NewHome();
            List<bool> onPasswordStep = new List<bool>();
            Color confirmBox = Color.Empty;
            // Answers in order: Next leaves the first panel, and OK with mismatched passwords
            // stays on the password panel. Next then moves on once the confirmation is corrected,
            // and after that the local and public keys are entered.
            Ui.Answer(
                Ui.Click<startupform>("Next"),
                Ui.Click<startupform>("OK", form =>
                {
                    onPasswordStep.Add(Ui.Find<PasswordPanel>(form).Visible);
                    Ui.Boxes(Ui.Find<PasswordPanel>(form))[0].Text = "secret";
                    Ui.Boxes(Ui.Find<PasswordPanel>(form))[1].Text = "other";
                }),
                Ui.Click<startupform>("Next", form =>
                {
                    onPasswordStep.Add(Ui.Find<PasswordPanel>(form).Visible);
                    // The confirmation box's colour is read before it is corrected; red marks the
                    // mismatch.
                    confirmBox = Ui.Boxes(Ui.Find<PasswordPanel>(form))[1].BackColor;
                    Ui.Boxes(Ui.Find<PasswordPanel>(form))[1].Text = "secret";
                }),
                Ui.Click<startupform>("Next", form => Ui.Boxes(Ui.Find<LocalKeyPanel>(form))[0].Text = "lkey"),
                Ui.Click<startupform>("OK", form => Ui.Boxes(Ui.Find<PublicKeyPanel>(form))[0].Text = "pkey"));

            MainForm main = new MainForm(Options.FULL_VERSION);

            Assert.False(main.kill());
            Assert.Equal(new[] { true, true }, onPasswordStep);
            Assert.Equal(Color.Red, confirmBox);
            AppPreferencesModel prefs = new AppPreferencesModel();
            Assert.Equal("secret", prefs.getPassword());
            Assert.Equal("lkey", prefs.getKeyLocal());
            Assert.Equal("pkey", prefs.getKeyRemote());
            // The stored config must not hold the password or the local key as plain text.
            string stored = File.ReadAllText(Ui.ConfigFile());
            Assert.DoesNotContain("secret", stored);
            Assert.DoesNotContain("lkey", stored);
            Ui.Close(main);
        }

        [Fact]
        public void CancelOnFirstRunEndsWithoutMainWindow()
        {
            Ui.NewHome();
            Ui.Answer(Ui.Click<startupform>("Cancel"));
            Assert.True(new MainForm(Options.DEMO_VERSION).kill());
            // After Cancel no password was stored, so getPassword returns null.
            Assert.Null(new AppPreferencesModel().getPassword());
        }

        [Fact]
        public void LaterStartAsksForThePasswordUntilItIsRight()
        {
            Ui.NewHome();
            new AppPreferencesModel().setPassword("secret");
            string title = null;
            Color box = Color.Empty;
            // A wrong password brings the prompt back titled Invalid Password with a red box.
            Ui.Answer(
                Ui.Click<AppSecurity>("OK", form => Ui.Boxes(form)[0].Text = "wrong"),
                Ui.Click<AppSecurity>("OK", form =>
                {
                    title = form.Text;
                    box = Ui.Boxes(form)[0].BackColor;
                    Ui.Boxes(form)[0].Text = "secret";
                }));

            MainForm main = new MainForm(Options.DEMO_VERSION);

            Assert.False(main.kill());
            Assert.Equal("Invalid Password", title);
            Assert.Equal(Color.Red, box);
            Ui.Close(main);

            // Cancel on the password prompt ends start-up.
            Ui.Answer(Ui.Click<AppSecurity>("Cancel"));
            Assert.True(new MainForm(Options.DEMO_VERSION).kill());
        }

        [Theory]
        [InlineData(Options.DEMO_VERSION, 1)]
        [InlineData(Options.FULL_VERSION, 2)]
        public void StartupStepsStopAtTheEditionsLastPanel(int appType, int lastPanel)
        {
            startupform form = new startupform(0, appType);
            Button next = Ui.Find<Button>(form, b => b.Text == "Next");
            Button back = Ui.Find<Button>(form, b => b.Text == "Back");
            form.Show();
            // Matching passwords are typed so that Next can leave the password panel; Back starts
            // disabled on the first panel.
            Ui.Boxes(Ui.Find<PasswordPanel>(form))[0].Text = "pwd";
            Ui.Boxes(Ui.Find<PasswordPanel>(form))[1].Text = "pwd";
            Assert.False(back.Enabled);

            // Three Next clicks are more than either edition has, so Next must end disabled on the
            // edition's last panel: LocalKeyPanel for the free edition and PublicKeyPanel for the
            // full one.
            for (int i = 0; i < 3; i++)
            {
                next.PerformClick();
            }

            Assert.False(next.Enabled);
            Assert.Equal(lastPanel == 2, Ui.Find<PublicKeyPanel>(form).Visible);
            Assert.Equal(lastPanel == 1, Ui.Find<LocalKeyPanel>(form).Visible);
            // Three Back clicks return to PasswordPanel in either edition, where Back is disabled
            // again.
            for (int i = 0; i < 3; i++)
            {
                back.PerformClick();
            }
            Assert.True(Ui.Find<PasswordPanel>(form).Visible);
            Assert.False(back.Enabled);
            form.Dispose();
        }
    }
}
