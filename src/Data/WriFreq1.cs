/*
 * Bundles a port, radio information and a direction into private fields that only the constructor
 * touches.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 握手时创建，只保存传入的参数
    /// </summary>
    class WriFreq1
    {
        MySerialPort sP;
        DataRadioInfo dataRadioInfo;
        WRIFREQ_DIR opDir;

        public WriFreq1(MySerialPort sP, DataRadioInfo data, WRIFREQ_DIR dir)
        {
            this.sP = sP;
            dataRadioInfo = data;
            opDir = dir;
        }
    }
}
