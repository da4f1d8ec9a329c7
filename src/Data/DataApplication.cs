/*
 * Holds one radio's whole data set. The constructor fills every part, so readers and the main
 * window's grids never meet a null part.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 一部电台的全部资料：电台信息、系统设置、16个信道和DTMF
    /// </summary>
    public class DataApplication
    {
        public DataRadioInfo dataRadioInfo;
        public DataSystemInfo dataSysInfor;
        public DataChannelInfo[] dataChannelInfor;
        public DataDTMF dataDtmf;

        public DataApplication()
        {
            dataRadioInfo = new DataRadioInfo();
            dataSysInfor = new DataSystemInfo();
            // The grid shows these slots as its rows, so sixteen is also the row count.
            dataChannelInfor = new DataChannelInfo[16];
            for (int i = 0; i < dataChannelInfor.Length; i++)
            {
                dataChannelInfor[i] = new DataChannelInfo();
            }
            dataDtmf = new DataDTMF();
        }
    }
}
