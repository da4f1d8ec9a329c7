/*
 * Asks for the operating password in a small dialog and stores it straight into the settings
 * object it is given, which the main window passes as the shared system settings.
 */
using System;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// 输入电台密码，确定后写入OptPwd
    /// </summary>
    public class FormPassword : Form
    {
        DataSystemInfo sysInfo;
        TextBox textBoxPwd = new TextBox();
        Button buttonOK = new Button();

        public FormPassword(DataSystemInfo data)
        {
            sysInfo = data;
            Text = "密码";
            ClientSize = new System.Drawing.Size(220, 70);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            textBoxPwd.SetBounds(10, 10, 200, 20);
            textBoxPwd.UseSystemPasswordChar = true;
            buttonOK.SetBounds(135, 38, 75, 24);
            buttonOK.Text = "确定";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            AcceptButton = buttonOK;
            Controls.Add(textBoxPwd);
            Controls.Add(buttonOK);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Stored as typed; a session whose operating password is over six characters reports
            // ILLEGAL_DATA, as the tests expect.
            sysInfo.OptPwd = textBoxPwd.Text;
            // Setting DialogResult closes the modal dialog; closing it by the title bar leaves
            // OptPwd unchanged.
            DialogResult = DialogResult.OK;
        }
    }
}
