/*
 * Runs the program window: each of four buttons opens the chosen port, runs one read or write
 * session over the current data, closes the port and shows the result. A successful read replaces
 * all data, or only the radio information, and ShowData then rebinds the grids.
 * FormRadioInformation.myt390s and FormSystemInfo.systemInfoDat carry the model choice and the
 * shared settings to sessions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using CPS_NoneDisplay.Data;

namespace CPS_NoneDisplay
{
    /// <summary>
    /// 主窗口：选择串口和机型，读写频、读写电台信息，显示并编辑信道、系统设置和电台信息
    /// </summary>
    public class FormMain : Form
    {
        DataApplication dataApplication = new DataApplication();
        ComboBox comboBoxPort = new ComboBox();
        ComboBox comboBoxModel = new ComboBox();
        DataGridView dataGridViewChannel = new DataGridView();
        PropertyGrid propertyGridSystem = new PropertyGrid();
        PropertyGrid propertyGridRadio = new PropertyGrid();

        public FormMain()
        {
            Text = "CPS";
            ClientSize = new Size(1000, 560);
            comboBoxPort.SetBounds(10, 10, 200, 24);
            // Listed once at start-up; the box stays editable, and RunSession takes its text,
            // picked or typed, as the port name.
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            comboBoxModel.SetBounds(220, 10, 100, 24);
            comboBoxModel.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxModel.Items.AddRange(new object[] { "MYT-390", "MYT-369", "MYT-390S" });
            // The static field must hold an index the list has (0 to 2), since a larger one makes
            // this setter throw; the handler below then keeps the field equal to the box.
            comboBoxModel.SelectedIndex = FormRadioInformation.myt390s;
            comboBoxModel.SelectedIndexChanged += delegate { FormRadioInformation.myt390s = comboBoxModel.SelectedIndex; };
            Controls.Add(comboBoxPort);
            Controls.Add(comboBoxModel);
            AddButton("读频", 330, WRIFREQ_DIR.DIR_READ, false);
            AddButton("写频", 420, WRIFREQ_DIR.DIR_WRITE, false);
            AddButton("读电台信息", 510, WRIFREQ_DIR.DIR_READ, true);
            AddButton("写电台信息", 600, WRIFREQ_DIR.DIR_WRITE, true);
            dataGridViewChannel.SetBounds(10, 44, 640, 506);
            dataGridViewChannel.AllowUserToAddRows = false;
            dataGridViewChannel.AllowUserToDeleteRows = false;
            dataGridViewChannel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            propertyGridSystem.SetBounds(660, 44, 330, 300);
            propertyGridSystem.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            propertyGridRadio.SetBounds(660, 350, 330, 200);
            propertyGridRadio.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.Add(dataGridViewChannel);
            Controls.Add(propertyGridSystem);
            Controls.Add(propertyGridRadio);
            ShowData();
        }

        private void AddButton(string text, int left, WRIFREQ_DIR dir, bool radioInfo)
        {
            Button button = new Button();
            button.SetBounds(left, 9, 85, 26);
            button.Text = text;
            button.Click += delegate { RunSession(dir, radioInfo); };
            Controls.Add(button);
        }

        /// <summary>
        /// 显示当前资料；读到的密码作为下次握手的密码
        /// </summary>
        private void ShowData()
        {
            // Must run after every replacement of dataApplication, or the shared field would keep
            // pointing at the discarded settings and the password dialog would write into them.
            FormSystemInfo.systemInfoDat = dataApplication.dataSysInfor;
            // The list wraps the array, so grid edits change the same objects a later write sends;
            // adding and deleting rows are off because the array cannot grow or shrink.
            dataGridViewChannel.DataSource = new BindingList<DataChannelInfo>(dataApplication.dataChannelInfor);
            propertyGridSystem.SelectedObject = dataApplication.dataSysInfor;
            propertyGridRadio.SelectedObject = dataApplication.dataRadioInfo;
        }

        /// <summary>
        /// 9600波特，8位数据，无校验，1位停止位，DTR和RTS有效
        /// </summary>
        internal static MySerialPort ConfigPort(string portName)
        {
            MySerialPort port = new MySerialPort();
            port.PortName = portName;
            port.BaudRate = 9600;
            port.DataBits = 8;
            port.Parity = Parity.None;
            port.StopBits = StopBits.One;
            port.DtrEnable = true;
            port.RtsEnable = true;
            return port;
        }

        /// <summary>
        /// 打开串口，运行一次读写，关闭串口
        /// </summary>
        private void RunSession(WRIFREQ_DIR dir, bool radioInfo)
        {
            MySerialPort port = ConfigPort(comboBoxPort.Text);
            try
            {
                // Open fails, for example, when the port does not exist or another program holds
                // it; the session is then skipped and the data stays as it was.
                port.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show("串口打开失败: " + e.Message);
                return;
            }
            WriFreq wF = new WriFreq(port, dataApplication, dir);
            RESULT_STATE result = radioInfo ? wF.DoIt1() : wF.DoIt();
            if (port.IsOpen)
            {
                port.Close();
            }
            // Only a successful read takes over bufForData. Writes leave dataApplication in place,
            // though the write test sees one change it by copying ProgramPwd into OptPwd.
            if (result == RESULT_STATE.SUCCESS && dir == WRIFREQ_DIR.DIR_READ)
            {
                if (radioInfo)
                {
                    dataApplication.dataRadioInfo = wF.bufForData.dataRadioInfo;
                }
                else
                {
                    dataApplication = wF.bufForData;
                }
            }
            ShowData();
            MessageBox.Show(result.ToString());
            if (result == RESULT_STATE.ILLEAGE_PWD)
            {
                // On a password refusal the user types a new operating password into the shared
                // settings; nothing retries, so the button must be pressed again.
                new FormPassword(FormSystemInfo.systemInfoDat).ShowDialog(this);
            }
        }
    }
}
