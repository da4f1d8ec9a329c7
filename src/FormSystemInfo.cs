/*
 * Shares one system-settings object, which the main window and the tests replace.
 */
using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    public class FormSystemInfo : Form
    {
        //当前的系统设置，握手时把其中的OptPwd作为密码发送
        public static DataSystemInfo systemInfoDat = new DataSystemInfo();
    }
}
