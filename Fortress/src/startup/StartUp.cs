/*
 * Shows the start-up dialog modally and reshows it until the user's OK passes the password check
 * or the dialog closes with another result. On success it copies the password and both keys into
 * the preferences model. The panel the dialog opens on depends on whether the model already holds
 * a password.
 */
using System.Windows.Forms;
using Fortress.Preferences;
using Fortress.tools;

namespace Fortress.startup
{
    public class StartUp
    {
        private startupform xForm;
        private AppPreferencesModel mxPrefsModel;
        /// <summary>
        /// This stays at 0 unless no password is stored, in which case the password panel is
        /// chosen.
        /// </summary>
        private int miStartPanel;

        public StartUp(AppPreferencesModel xPrefsModel,int iAppType)
        {
            mxPrefsModel = xPrefsModel;
            determineStartPanel();
            xForm = new startupform(miStartPanel, iAppType);
        }

        public bool showForm(Form xOwner)
        {
            bool flag = false;
            // After a failed check the same form is shown again. A form closed from ShowDialog is
            // hidden rather than disposed, so what was typed into it survives.
            xForm.ShowDialog(xOwner);
            while (xForm.DialogResult == DialogResult.OK)
            {
                if (xForm.checkPwd())
                {
                    flag = true;
                    break;
                }
                xForm.ShowDialog(xOwner);
            }
            if (flag)
            {
                mxPrefsModel.setPassword(xForm.getPassword());
                mxPrefsModel.setKeyLocal(xForm.getKeyLocal());
                mxPrefsModel.setKeyRemote(xForm.getKeyPublic());
            }
            return flag;
        }

        private void determineStartPanel()
        {
            string passwordInPrefs = mxPrefsModel.getPassword();
            if (passwordInPrefs == null || passwordInPrefs.Length == 0)
            {
                miStartPanel = Options.APPLICATION_PASSWORD_PANEL;
            }
        }
    }
}
