/*
 * Holds the radio-wide settings and passwords that the system property grid edits. The main window
 * also points the shared FormSystemInfo field at this object, so a password typed in the password
 * dialog lands here. The write test expects a write to copy ProgramPwd into OptPwd.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// 系统设置和密码
    /// </summary>
    public class DataSystemInfo
    {
        //编程密码
        public string ProgramPwd { get; set; } = "";
        //握手时发送的密码
        public string OptPwd { get; set; } = "";
        //密码加密标志
        public int Pd { get; set; }
        public int ToT { get; set; }
        public int TOTAlarm { get; set; }
        public int TOTKeyAgain { get; set; }
        public int ToTResume { get; set; }
        public int Sql { get; set; }
        public int VoxLv { get; set; }
        public int VoxDelay { get; set; }
        public int Save { get; set; }
        public int Beep { get; set; }
        public int Voice { get; set; }
        public int Tail { get; set; }
        public int Jmp { get; set; }
        public int Scanmode { get; set; }
        public int PriorCh { get; set; }
        public int PF1Short { get; set; }
        public int PF1Long { get; set; }
        public int PF2Short { get; set; }
        public int PF2Long { get; set; }
        public int PF3Short { get; set; }
        public int PF3Long { get; set; }
    }
}
