/*
 * Names the direction, outcome and protocol states of a programming session; a session is built
 * with a WRIFREQ_DIR, and the main window shows the RESULT_STATE it gets by name.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 读频或写频
    /// </summary>
    public enum WRIFREQ_DIR
    {
        DIR_READ,
        DIR_WRITE
    }

    /// <summary>
    /// 一次读写频的结果
    /// </summary>
    public enum RESULT_STATE
    {
        /// <summary>
        /// The tests expect FAIL when nothing answers and ILLEGAL_DATA for an operating password
        /// over six characters. They expect the model and band refusals when a write meets another
        /// model or band, before any memory changes.
        /// </summary>
        SUCCESS,
        FAIL,
        ILLEGAL_DATA,
        ILLEAGE_MODEL,
        ILLEAGE_PWD,
        ILLEAGE_FREDBAND
    }

    /// <summary>
    /// 亚音类型
    /// </summary>
    public enum SUBAUDIO_TYPE
    {
        CTCSS,
        CDCSS
    }

    /// <summary>
    /// WriFreq状态机的状态
    /// </summary>
    public enum STATE
    {
        STATE_HANDSHAKE1,
        STATE_HANDSHAKE2,
        STATE_HANDSHAKE3,
        STATE_HANDSHAKE4,
        STATE_HANDSHAKE5,
        STATE_READ1,
        STATE_READ2,
        STATE_READ3,
        STATE_READ4,
        STATE_READR1,
        STATE_READR2,
        STATE_READR3,
        STATE_READR4,
        STATE_WRITE1,
        STATE_WRITE2,
        STATE_WRITE3,
        STATE_WRITE4,
        STATE_CHECK1,
        STATE_CHECK2,
        STATE_CHECK3,
        STATE_CHECK4,
        STATE_Q75_HANDSHAKE1,
        STATE_Q75_HANDSHAKE2,
        STATE_Q75_HANDSHAKE3,
        STATE_Q75_HANDSHAKE4,
        STATE_Q75_HANDSHAKE5,
        STATE_Q75_HANDSHAKE6,
        STATE_Q75_HANDSHAKE7,
        STATE_Q75_HANDSHAKE8,
        STATE_Q75_HANDSHAKE9,
        STATE_Q75_HANDSHAKE10,
        STATE_Q75_READ1,
        STATE_Q75_READ2,
        STATE_Q75_READ3,
        STATE_Q75_READ4,
        STATE_Q75_READ5
    }
}
