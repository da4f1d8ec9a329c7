/*
 * Describes the radio itself; the read test expects a session to fill every member, the text ones
 * from bytes held in the radio's memory.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 电台信息：型号、频段、版本、序列号、嵌入信息
    /// </summary>
    public class DataRadioInfo
    {
        //0 MYT-390, 1 MYT-369, 2 MYT-390S
        public int Model { get; set; }
        public int FrequencyBand { get; set; }
        public string SoftwareVersion { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public string Embeddedinformation { get; set; } = "";
        //嵌入信息的分类
        public int Emb { get; set; }
    }
}
