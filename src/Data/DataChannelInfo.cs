/*
 * Holds one channel as the main window's grid edits it. Frequencies are text, tones are text
 * starting at "Off", and every other setting is an integer code starting at zero.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 一个信道：收发频率、亚音和配置位
    /// </summary>
    public class DataChannelInfo
    {
        /// <summary>
        /// Empty text marks an unused slot; the read test expects an unprogrammed channel to come
        /// back as empty text.
        /// </summary>
        public string RxFreq { get; set; } = "";
        public string TxFreq { get; set; } = "";
        public string RxCtsDcs { get; set; } = "Off";
        public string TxCtsDcs { get; set; } = "Off";
        public int PowerMode { get; set; }
        public int BandWide { get; set; }
        public int ScanAdd { get; set; }
        public int AutoScan { get; set; }
        public int OptSignal { get; set; }
        public int PttID { get; set; }
        public int Cepstrum { get; set; }
        public int EscapeNet { get; set; }
        public int BusyLock { get; set; }
        public int SqueryMode { get; set; }
        public int Compand { get; set; }
        public int Scram { get; set; }
        public int JmpFreq { get; set; }
        public int AutoCall { get; set; }
    }
}
