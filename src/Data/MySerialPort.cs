using System.IO.Ports;

namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 与电台通信的串口，WriFreq用到的成员都是SerialPort自带的
    /// </summary>
    public class MySerialPort : SerialPort
    {
    }
}
