/*
 * Holds the DTMF settings as integer codes that start at zero; one instance sits in the
 * application data beside the system settings and the channels.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// DTMF设置
    /// </summary>
    public class DataDTMF
    {
        public int SpeedSendDtmf { get; set; }
        public int DtmfPreloadTime { get; set; }
        public int FirstWordTime { get; set; }
        public int FirstWordDelayTime { get; set; }
        public int SideTone { get; set; }
        public int RemoteKillType { get; set; }
        public int AutoResponse { get; set; }
        public int CallGroupWord { get; set; }
        public int AutoResetTime { get; set; }
    }
}
