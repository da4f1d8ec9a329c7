/*
 * Runs a programming session with a radio over a serial port: a handshake, then reading the
 * radio's memory into a DataApplication or writing one into it, block by block. DoIt and DoIt1
 * call handShake and then one of the read, write or check loops. Each loop is a switch over the
 * shared state field and polls the port while flagTransmitting is set. A 300 ms timer counts
 * timesForRetry down; at zero it ends the loop or, in some handshake cases, switches to the Q75
 * handshake or the next port. Decoders fill bufForData from reply bytes, and encoders build the
 * outgoing dat2 frame.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

#pragma warning disable CS0414 // 未使用的字段
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Each instance holds the state of one session. Addresses, echo offsets, counters, checksums
    /// and flags persist in fields between DoIt or DoIt1 calls and are reset only where a method
    /// does so explicitly. The constructor enables the retry timer, so its countdown runs from
    /// construction; handShake restarts the timer when it sends the start command.
    /// </summary>
    class WriFreq
    {
        MySerialPort sP;
        /// <summary>
        /// Elapsed runs on a thread-pool thread, alongside whichever polling loop is running on the
        /// caller's thread. The two sides coordinate only through state, flagRetry, timesForRetry
        /// and flagTransmitting.
        /// </summary>
        System.Timers.Timer timer;
        bool F;
        /// <summary>
        /// With Interval 300 and AutoReset true, Timer_Elapsed runs every 300 ms until a DoIt
        /// method's finally block stops it. Each step of progress sets timesForRetry back to 5, so
        /// five ticks without progress, about 1.5 s, reach the give-up branch of Timer_Elapsed.
        /// </summary>
        private void TimerInit()
        {
            timer = new System.Timers.Timer();
            //实例化Timer类，设置间隔时间为300（300ms）；   可在这里修改间隔时间  
            timer.Interval = 300;
            //到达时间的时候执行事件；  
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            //设置是执行一次（false）还是一直执行(true or false)；   
            timer.AutoReset = true;
            //是否执行System.Timers.Timer.Elapsed事件；   
            timer.Enabled = true;
        }
        DataApplication dataApplication = new DataApplication();
        byte counts = 0;
        /// <summary>
        /// Cleared by readInfo or readInfo1 only when the embedded-text check rejects the radio.
        /// DoIt reads it after a failed read to return ILLEAGE_MODEL instead of FAIL. Nothing in
        /// this class sets it back to true.
        /// </summary>
        public bool model_pd = true;
        bool single_comport = true;
        /// <summary>
        /// Starts at 96 and only writeInfo raises it, in steps of 2 up to 100. Nothing in this
        /// class lowers it, so a second write on one instance goes through the progress states
        /// without waiting.
        /// </summary>
        public int progressV = 96;
        //以下变量为启动握手指令信息
        int handshake_cmd_len = 0;
        /// <summary>
        /// handshake_cmd_len and the fields below are echo offsets. When the handshake finds that
        /// each command comes back on the port before its reply, they hold the lengths of the
        /// matching commands; otherwise they are 0. Every loop adds the offset for the command it
        /// just sent to the reply indices it reads. handShake must therefore set them before any
        /// read, write or check runs, and they keep those values for later calls.
        /// </summary>
        int handshakeQ75_cmd_len = 0;
        //以下变量为读频指令信息;
        int read_cmd_total_len = 0;
        int read_checkkey_cmd_len = 0;
        int read_finish_cmd_len = 0;
        /// <summary>
        /// Used as an index, not a length. The Q75 states look for 0x06 at
        /// bufForReceiveData[read_ok_len], which is 1 when the one-byte writeQ75_next comes back
        /// first and 0 when it does not.
        /// </summary>
        int read_ok_len = 0;
        int readQ75_cmd_total_len = 0;
        //以下变量为写频指令信息;
        int write_cmd_total_len = 0;
        int write_checkkey_cmd_len = 0;
        int write_finish_cmd_len = 0;
        /// <summary>
        /// STATE_Q75_HANDSHAKE4 waits for exactly 8 plus this many bytes: 9 with an echo, 8
        /// without.
        /// </summary>
        int writeQ75_radio_len = 0;
        int writeQ75_cmd_total_len = 0;
        int writeQ75_next_len = 0;

        // 57600 read cmd
        byte[] read_cmd = { 0x24, 0x05, 0x01, 0x52, 0x00, 0x00, 0x08 };
        /// <summary>
        /// Both read frames carry the block address big-endian in bytes 4 and 5. read_cmd2 starts
        /// at 0x03E0 (992), matching eepAddr1's initial value, and read_cmd starts at 0, matching
        /// eepAddr. The loops rewrite those two bytes after each block, so the arrays keep the last
        /// address between calls; for 1000 (0x03E8) the bytes become 0x03 and 0xE8.
        /// </summary>
        byte[] read_cmd2 = { 0x24, 0x05, 0x01, 0x52, 0x03, 0xE0, 0x08 };
        byte[] buf1 = new byte[8];

        //启动指令
        byte[] handshake = { 0x24, 0x0A, 0x01, 0x02, 0x43, 0x4F, 0x4E, 0x4E, 0x45, 0x43, 0x54, 0x02 };
        //( $、08、01、R(0x52)、X(58)、Y(59)、@(40)、1(31)、6(36)、00 )
        public byte[] checkkey_read = { 0x24, 0x08, 0x01, 0x52, 0x58, 0x59, 0x40, 0x31, 0x36, 0x00 }; 
        //( $、08、01、W(0x57)、X(58)、Y(59)、@(40)、1(31)、6(36)、00 )
        byte[] checkkey_write = { 0x24, 0x08, 0x01, 0x57, 0x58, 0x59, 0x40, 0x31, 0x36, 0x00 };

        /// <summary>
        /// After the last block the loops send the matching finish frame, wait for 4 plus the echo
        /// length bytes, and treat 0x06 at index 3 plus that length as success. The check-key
        /// arrays above are changed at run time: on the DoIt path, STATE_HANDSHAKE4 overwrites
        /// their bytes 4 to 9 with the password.
        /// </summary>
        byte[] read_finish_cmd = { 0x24, 0x05, 0x01, 0x52, 0x45, 0x4E, 0x44 };
        byte[] write_finish_cmd = { 0x24, 0x05, 0x01, 0x57, 0x45, 0x4E, 0x44 };

        //Q75机型//57600 read cmd
        byte[] readQ75_cmd = { 0x52, 0x00, 0x00, 0x10 };
        /// <summary>
        /// Q75 read frames hold the address big-endian in bytes 1 and 2. readQ75_cmd2 is sent once,
        /// from STATE_Q75_HANDSHAKE7. readQ75_cmd starts at address 0, and readInfo rewrites its
        /// bytes 1 and 2 with eepAddr after each 16-byte block.
        /// </summary>
        byte[] readQ75_cmd2 = { 0x52, 0x02, 0xF0, 0x10 };
        byte[] bufQ1 = new byte[16];


        //启动指令                              
        byte[] handshakeQ75 = { 0x50, 0x52, 0x58, 0x55, 0x52, 0x41, 0x4D };
        public byte[] checkkey_readQ75 = { 0x52, 0x02, 0xF0, 0x10 };
        byte[] writeQ75_radio = { 0x02 };
        /// <summary>
        /// Sent after each Q75 data reply; the next state reads what is pending and checks for 0x06
        /// at read_ok_len. Only the length of readQ75_ok is read, as read_ok_len.
        /// </summary>
        byte[] writeQ75_next = { 0x06 };
        byte[] readQ75_ok = { 0x06 };
        byte[] readQ75_finish_cmd = { 0x45 };

        // Q75机器写指令的参数
        byte[] datQ1 = { 0x57, 0x00, 0x00, 0x10, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        /// <summary>
        /// Only datQ2's length is read, as writeQ75_cmd_total_len.
        /// </summary>
        byte[] datQ2 = { 0x57, 0x00, 0x00, 0x10, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

        // 19200 buffer for read info
        byte[] dat1 = { 0x24, 0x0D, 0x01, 0x57, 0x00, 0x00, 0x08, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        // 19200 buffer for write info
        byte[] dat2 = { 0x24, 0x0D, 0x01, 0x57, 0x00, 0x00, 0x08, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
        // tabel for handshake
        byte[] TabelHandShake1 = { 0x50, 0x52, 0x4F, 0x47, 0x52, 0x41, 0x4d, 0x23 };//"PROGRAM#"
        byte[] TabelHandShake2 = { 0x49, 0x4E, 0x46, 0x4F, 0x52, 0x41, 0x4d, 0x23 };//"INFORAM#"
        byte[] TabelHandShake3 = { 0x52, 0x02, 0xF0, 0x06 };
        /// <summary>
        /// Running sums compared by checkinfo. checksum1 adds bytes 7 to 14 of every frame
        /// writeInfo sends, and checksum2 adds the 8 data bytes of every block checkinfo reads
        /// back. Neither is reset in this class, so both accumulate over the life of the instance.
        /// </summary>
        int checksum1 = 0;
        int checksum2 = 0;
        // table for send end internetworking
        byte[] TabelEndCommucation = { 0x45, 0x4E, 0x44, 0x23 };//"END#"
        // receive data package
        byte[] bufForReceiveData = new byte[206];
        /// <summary>
        /// Target of every decoder. For a read, the constructor gives it a new DataApplication, so
        /// decoded values go there rather than into the caller's object. For a write it is the
        /// caller's object, the same one as appData.
        /// </summary>
        public DataApplication bufForData = null;
        /// <summary>
        /// Source of the data being written. writeInfo and writeInfo1 encode from it, checkFreqBand
        /// compares the radio's band against it, and DoIt copies its ProgramPwd into the password
        /// used by the verifying handshake.
        /// </summary>
        private DataApplication appData = null;
        DataApplication dataApp = new DataApplication();
        /// <summary>
        /// Block address for the full read, write and check loops and for the Q75 read. It starts
        /// at 0 and advances by 8, or by 16 on the Q75 path. checkinfo is the only method that sets
        /// it back to 0, so a second read or write on one instance continues from the last address.
        /// </summary>
        public ushort eepAddr = 0x0000;
        /// <summary>
        /// Block address for the serial-number and embedded-information blocks, 992 to 1016 (0x3E0
        /// to 0x3F8). readInfo1, readInfo and writeInfo1 start from its current value and leave it
        /// at 1016; only checkinfo resets it to 0x3E0.
        /// </summary>
        public ushort eepAddr1 = 0x3E0;
        /// <summary>
        /// Channel index for decoding and encoding. readInfo and writeInfo move it after each
        /// channel's configuration block, and the Q75 read moves it after each channel block. It is
        /// never reset, so it keeps counting across calls.
        /// </summary>
        int numOfChannel = 0;
        int checknumOfChannel = 0;
        /// <summary>
        /// 1 for DoIt1 and 2 for DoIt. It is read only in STATE_HANDSHAKE4, to choose between the
        /// check keys as initialized and the keys filled with the password.
        /// </summary>
        int radioinfo1 = 0;
        MySerialPort sp = null;
        /// <summary>
        /// Set by the constructor. DoIt switches it to DIR_READ after a successful write, before
        /// the verifying handshake, and it stays DIR_READ afterwards.
        /// </summary>
        public WRIFREQ_DIR opDir = WRIFREQ_DIR.DIR_READ;
        /// <summary>
        /// Current step of whichever loop is running. Each loop switches on it, and during the
        /// handshake Timer_Elapsed also reads and sets it.
        /// </summary>
        public STATE state = STATE.STATE_HANDSHAKE1;
        /// <summary>
        /// Keeps every polling loop running. The loops clear it on success, and Timer_Elapsed
        /// clears it when retries run out, which ends the loop with a failure result.
        /// </summary>
        public bool flagTransmitting = false;
        /// <summary>
        /// Set by Timer_Elapsed on each tick. The read, write and check loops clear it in their
        /// else branch without resending anything. Timer_Elapsed clears it again itself unless the
        /// count has just reached zero.
        /// </summary>
        bool flagRetry = false;
        /// <summary>
        /// Set by Timer_Elapsed when the standard handshake gives up and it switches to the Q75
        /// handshake. readInfo then starts at STATE_Q75_READ1 instead of STATE_READR1. handShake
        /// clears it on entry.
        /// </summary>
        bool flagReadProtocol = false;
        /// <summary>
        /// Ticks left before giving up. Each tick decrements it, and each step of progress sets it
        /// back, usually to 5.
        /// </summary>
        int timesForRetry = 5;
        /// <summary>
        /// Set to 1 by checkFreqBand and never set back to 0 in this class.
        /// </summary>
        int freqBandMismatch = 0;
        int jmp = 0;
        public int totel1 = 100;
        public int totel2 = 96;
        /// <summary>
        /// Incremented once per block that readInfo, writeInfo or checkinfo advances past; never
        /// reset here.
        /// </summary>
        public int totel = 0;
        WriFreq1 wF1 = null;


        /// <summary>
        /// The index is the code: 0 to 9 map to their digits, 10 to 13 to A to D, 14 to * and 15 to
        /// #. The DTMF decoders index it, and setDTMFWord2Hex produces the same codes.
        /// </summary>
        char[] TABLE_DTMF_WORD = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', '*', '#' };

        /// <summary>
        /// For DIR_READ, decoded data goes into a new DataApplication in bufForData, while appData
        /// keeps the caller's object. For DIR_WRITE both refer to the caller's object, so the model
        /// and band checks in the handshake compare the radio against the data being written. The
        /// retry timer starts here.
        /// </summary>
        public WriFreq(MySerialPort sP, DataApplication data, WRIFREQ_DIR dir)
        {

            sp = sP;
            if (dir == WRIFREQ_DIR.DIR_READ)
            {
                appData = data;
                bufForData = new DataApplication();
                opDir = WRIFREQ_DIR.DIR_READ;
            }
            else
            {
                bufForData = data;
                appData = data;
                opDir = WRIFREQ_DIR.DIR_WRITE;
            }
            TimerInit();
        }
        /// <summary>
        /// XORs buf[offset] through buf[len] inclusive, so len is an end index rather than a count:
        /// with offset 0 and len 2, three bytes are combined.
        /// </summary>
        private byte xorChecksum(byte[] buf, int offset, int len)
        {
            byte ckSum = buf[offset];
            for (int i = (offset + 1); i < (len + 1); i++)
            {
                ckSum = (byte)(ckSum ^ (buf[i]));
            }
            return ckSum;
        }

        /// <summary>
        /// 读写电台附加信息（序列号、嵌入信息）
        /// </summary>
        /// <returns></returns>
        public RESULT_STATE DoIt1()
        {
            // Runs the handshake and then reads or writes only the four serial-number and
            // embedded-information blocks from eepAddr1, returning SUCCESS, FAIL, ILLEGAL_DATA or
            // the handshake's own failure result.
            RESULT_STATE result = RESULT_STATE.SUCCESS;
            // radioinfo1 1 makes STATE_HANDSHAKE4 send checkkey_read or checkkey_write as
            // initialized, with no password inserted and no refusal on a band mismatch.
            radioinfo1 = 1;           

            flagTransmitting = true;

            try
            {
                if ((result = handShake()) == RESULT_STATE.SUCCESS)
                {
                    if (opDir == WRIFREQ_DIR.DIR_READ)
                    {
                        state = STATE.STATE_READ1;
                        if (readInfo1())
                        {
                            return RESULT_STATE.SUCCESS;

                        }
                        return RESULT_STATE.FAIL;
                    }
                    else
                    {
                        state = STATE.STATE_WRITE1;
                        if (writeInfo1())
                        {
                            return RESULT_STATE.SUCCESS;
                        }
                        return RESULT_STATE.FAIL;
                    }
                }
                else
                {
                    return result;
                }
            }
            // 执行过程中发生异常
            catch
            {
                // Any exception from the port, a decoder or an encoder ends the session here with
                // ILLEGAL_DATA.
                return RESULT_STATE.ILLEGAL_DATA;
            }
            // 会话结束，停止重试定时器
            finally
            {
                // Stops the ticks once the session is over; the next handShake restarts the timer
                // when it sends the start command.
                timer.Stop();
            }
        }


        /// <summary>
        /// Full session. A read fills bufForData with channels, system settings, serial number and
        /// embedded information. A write sends channels and system settings, then runs the
        /// handshake again as a read and lets checkinfo compare checksums of what was sent and what
        /// was read back.
        /// </summary>
        public RESULT_STATE DoIt()
        {
            RESULT_STATE result = RESULT_STATE.SUCCESS;
            // radioinfo1 2 makes STATE_HANDSHAKE4 fill the check key with the password and refuse
            // a write to a radio of a different band.
            radioinfo1 = 2;

            flagTransmitting = true;

            try
            {
                // A handshake result other than SUCCESS is returned as is: FAIL, ILLEAGE_MODEL,
                // ILLEAGE_PWD or ILLEAGE_FREDBAND.
                if ((result = handShake()) == RESULT_STATE.SUCCESS)
                {
                    if (opDir == WRIFREQ_DIR.DIR_READ)
                    {
                        // readInfo chooses its own start state from flagReadProtocol, so this
                        // value is replaced on entry.
                        state = STATE.STATE_READR1;
                        
                        //读取基本信息

                        if (readInfo())
                        {
                            return RESULT_STATE.SUCCESS;
                        }
                        // model_pd is false only when the embedded-text check rejected the radio,
                        // so this separates a rejected radio from a plain failure.
                        if (!model_pd)
                        {
                            return RESULT_STATE.ILLEAGE_MODEL;
                        }
                        return RESULT_STATE.FAIL;
                    }
                    else//写入
                    {
                        state = STATE.STATE_WRITE1;
                        if (writeInfo())
                        {
                            // The 1200 ms sleep separates the write's finish from the second
                            // handshake. The flags are set again because writeInfo cleared
                            // flagTransmitting on success.
                            System.Threading.Thread.Sleep(1200);
                            flagTransmitting = true;
                            flagRetry = false;
                            opDir = WRIFREQ_DIR.DIR_READ;
                            // The write has just stored ProgramPwd in the radio, so the verifying
                            // handshake must send that new password in checkkey_read instead of
                            // the one used to start the write.
                            FormSystemInfo.systemInfoDat.OptPwd = appData.dataSysInfor.ProgramPwd;
                            if ((result = handShake()) == RESULT_STATE.SUCCESS)
                            {
                                state = STATE.STATE_CHECK1;
                                flagTransmitting = true;
                                flagRetry = false;
                                if (checkinfo())
                                {
                                    return RESULT_STATE.SUCCESS;
                                }
                                return RESULT_STATE.FAIL;
                            }
                            return RESULT_STATE.FAIL;
                        }
                        return RESULT_STATE.FAIL;
                    }

                }
                else
                {
                    return result;
                }
            }
            // 执行过程中发生异常
            catch
            {
                return RESULT_STATE.ILLEGAL_DATA;
            }
            // 会话结束，停止重试定时器
            finally
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// 握手
        /// </summary>
        /// <returns></returns>
        private RESULT_STATE handShake()
        {
            int count = 0;
            // Each handShake starts with a fresh count of 5, the port list from its first entry,
            // the standard protocol and the first send state. flagRetry and the echo offsets are
            // not reset here.
            timesForRetry = 5;
            pIdx = 0;
            flagReadProtocol = false;
            state = STATE.STATE_HANDSHAKE1;
            // The body runs only while flagRetry is clear; while it is set the loop spins until
            // Timer_Elapsed clears it. The loop ends, returning FAIL, once flagTransmitting has
            // been cleared.
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_HANDSHAKE1:    //发送启动指令
                            // Stopping and restarting the timer around the send gives the reply a
                            // full 300 ms before the next tick.
                            timer.Stop();
                            sp.Write(handshake, 0, handshake.Length);
                            state = STATE.STATE_HANDSHAKE2;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_HANDSHAKE2:    //等待启动指令应答
                            // Bytes are taken one per pass until a 0x24 arrives, and any other
                            // byte is dropped. After that, count stays 1 for the rest of this
                            // call, so later passes go straight to the length checks.
                            if (count == 0 && sp.BytesToRead > 0)
                            {
                                sp.Read(bufForReceiveData, 0, 1);
                                if (bufForReceiveData[0] != 0x24)
                                {
                                    break;
                                }
                                else
                                {
                                    count = 1;
                                }
                            }
                            // 27 or more bytes means the cable echoed the 12-byte command back
                            // before the reply. The reply's fields then sit after the echo, so the
                            // command lengths are stored and later code adds them as offsets into
                            // every reply. The echo's leading 0x24 was taken above, so CONNECT
                            // sits at 3 to 9 and the reply's 0x24 and length at 11 and 12. The
                            // count is taken once, so both lengths are judged on the same bytes.
                            int received = sp.BytesToRead;
                            if (received >= 0x1b)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3] == 0x43 && bufForReceiveData[4] == 0x4f
                                    && bufForReceiveData[5] == 0x4e && bufForReceiveData[6] == 0x4e
                                    && bufForReceiveData[7] == 0x45 && bufForReceiveData[8] == 0x43
                                    && bufForReceiveData[9] == 0x54 && bufForReceiveData[handshake.Length - 1] == 0x24
                                    && bufForReceiveData[handshake.Length] == 0x0e)
                                {
                                    handshake_cmd_len = handshake.Length;
                                    read_cmd_total_len = read_cmd.Length;
                                    read_checkkey_cmd_len = checkkey_read.Length;
                                    read_finish_cmd_len = read_finish_cmd.Length;
                                    write_cmd_total_len = dat2.Length;
                                    write_checkkey_cmd_len = checkkey_write.Length;
                                    write_finish_cmd_len = write_finish_cmd.Length;
                                    single_comport = true;
                                    state = STATE.STATE_HANDSHAKE3;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("握手失败");
                                }
                            }
                            // 如果是单线 就不接收后面内容
                            else if (received >= 0x0f)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[0] == 0x0e)
                                {
                                    // Without an echo every offset is 0. The reply's first byte
                                    // was already taken above, so in both cases reply byte k,
                                    // counting that first byte as 0, sits at index
                                    // handshake_cmd_len - 1 + k. The later indices
                                    // handshake_cmd_len + 2, + 9 and + 11 rely on this.
                                    handshake_cmd_len = 0;
                                    read_cmd_total_len = 0;
                                    read_checkkey_cmd_len = 0;
                                    read_finish_cmd_len = 0;
                                    write_cmd_total_len = 0;
                                    write_checkkey_cmd_len = 0;
                                    write_finish_cmd_len = 0;
                                    single_comport = false;
                                    state = STATE.STATE_HANDSHAKE3;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("握手失败");
                                }

                            }
                            break;
                        case STATE.STATE_HANDSHAKE3:    //检查设备型号
                            wF1 = new WriFreq1(sP, dataApp.dataRadioInfo, WRIFREQ_DIR.DIR_READ);
                            int count1 = 0;
                            int finish_flag_error_num = 2;
                            string m1 = "MYT-390";
                            string m2 = "MYT-369";
                            string m3 = "MYT-390S";
                            // model starts from the stored value: that of a new object on a read,
                            // the caller's on a write.
                            int model = bufForData.dataRadioInfo.Model;
                            byte[] asciiBytes1 = System.Text.Encoding.ASCII.GetBytes(m1);
                            byte[] asciiBytes2 = System.Text.Encoding.ASCII.GetBytes(m2);
                            byte[] asciiBytes3 = System.Text.Encoding.ASCII.GetBytes(m3);
                            int m1_len = asciiBytes1.Length;
                            int m2_len = asciiBytes2.Length;
                            int m3_len = asciiBytes3.Length;
                            // Each loop compares one name with reply bytes from handshake_cmd_len
                            // + 2, sets model to that name's index on every matching byte, and
                            // adds one to count1 at the first mismatch. Example: for a reply
                            // holding m2, m1 matches five bytes and then differs, so count1
                            // becomes 1. m2 then matches fully and model becomes 1, and the m3
                            // loop is skipped.
                            if (opDir == WRIFREQ_DIR.DIR_READ)
                            {
                                if (count1 == 0)
                                {
                                    for (int i = handshake_cmd_len + 0x03; i < handshake_cmd_len + 0x03 + m1_len; i++)
                                    {
                                        if (asciiBytes1[i - (handshake_cmd_len + 0x03)] == bufForReceiveData[i - 1])
                                        {
                                            model = 0;
                                            continue;
                                        }
                                        count1++;//判读标识次数
                                        break;
                                    }
                                }
                                if (count1 == 1)
                                {
                                    for (int i = handshake_cmd_len + 0x03; i < handshake_cmd_len + 0x03 + m2_len; i++)
                                    {
                                        if (asciiBytes2[i - (handshake_cmd_len + 0x03)] == bufForReceiveData[i - 1])
                                        {
                                            model = 1;
                                            continue;
                                        }
                                        count1++;
                                        break;
                                    }
                                }

                                if (count1 == 2)
                                {
                                    for (int i = handshake_cmd_len + 0x03; i < handshake_cmd_len + 0x03 + m3_len; i++)
                                    {
                                        if (asciiBytes3[i - (handshake_cmd_len + 0x03)] == bufForReceiveData[i - 1])
                                        {
                                            model = 2;
                                            continue;
                                        }
                                        count1++;
                                        break;
                                    }
                                }

                                // Two or more failed names end the handshake with ILLEAGE_MODEL
                                // unless model is 0. With fewer, the model found is stored and the
                                // handshake goes on.
                                if (count1 >= finish_flag_error_num)
                                {
                                    //不为任何型号，直接返回
                                    if (model != 0)
                                    {
                                        return RESULT_STATE.ILLEAGE_MODEL;
                                    }
                                }
                                bufForData.dataRadioInfo.Model = model;
                                state = STATE.STATE_HANDSHAKE4;
                            }
                            else if (opDir == WRIFREQ_DIR.DIR_WRITE)
                            {
                                // On a write the radio must hold the exact name for the model
                                // stored in the data being written, compared over that name's
                                // length, and a mismatch ends the session. A stored model other
                                // than 0, 1 or 2 passes without a check.
                                if (model == 0)
                                {
                                    for (int i = handshake_cmd_len + 0x03; i < handshake_cmd_len + 0x03 + m1_len; i++)
                                    {
                                        if (asciiBytes1[i - (handshake_cmd_len + 0x03)] != bufForReceiveData[i - 1])
                                        {
                                            flagTransmitting = false;
                                            return RESULT_STATE.ILLEAGE_MODEL;
                                        }
                                    }
                                }

                                if (model == 1)
                                {
                                    for (int i = handshake_cmd_len + 0x03; i < handshake_cmd_len + 0x03 + m2_len; i++)
                                    {
                                        if (asciiBytes2[i - (handshake_cmd_len + 0x03)] != bufForReceiveData[i - 1])
                                        {
                                            flagTransmitting = false;
                                            return RESULT_STATE.ILLEAGE_MODEL;
                                        }
                                    }
                                }

                                if (model == 2)
                                {
                                    for (int i = handshake_cmd_len + 0x03; i < handshake_cmd_len + 0x03 + m3_len; i++)
                                    {
                                        if (asciiBytes3[i - (handshake_cmd_len + 0x03)] != bufForReceiveData[i - 1])
                                        {
                                            flagTransmitting = false;
                                            return RESULT_STATE.ILLEAGE_MODEL;
                                        }
                                    }
                                }
                                state = STATE.STATE_HANDSHAKE4;
                            }
                            break;
                        case STATE.STATE_HANDSHAKE4:	//检查软件版本号、频段								
                            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                            // Decodes the software version from the reply into bufForData, then
                            // decodes or compares the band and picks the check key to send.
                            byte[] buffer = new byte[6];
                            // Copies reply bytes 11 to 16, after any echo, into buffer[0..5].
                            for (int i = 0x03; i < 0x09; i++)
                            {
                                buffer[i - 0x03] = bufForReceiveData[handshake_cmd_len + i + 0x08];
                            }
                            explainRadioVersion(buffer);
                            // On the DoIt1 path the band is decoded or compared, but a mismatch
                            // does not stop a write; the other branch inserts the password and
                            // refuses a write to a different band.
                            if (radioinfo1 == 1)
                            {
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {                                    
                                    explainFreqBand(bufForReceiveData);
                                    sp.Write(checkkey_read, 0, checkkey_read.Length);

                                }
                                else
                                {
                                    checkFreqBand(bufForReceiveData, appData.dataRadioInfo);
                                    sp.Write(checkkey_write, 0, checkkey_write.Length);
                                }
                            }
                            else
                            {

                                // The password comes from FormSystemInfo.systemInfoDat.OptPwd. Its
                                // ASCII bytes fill check-key bytes from 4 onward, and the rest up
                                // to byte 9 is zeroed: a three-character password fills bytes 4 to
                                // 6 and leaves zeros at 7 to 9. More than six characters runs past
                                // the ten-byte array, and the exception ends DoIt with
                                // ILLEGAL_DATA.
                                byte[] buffer2 = asciiEncoding.GetBytes(FormSystemInfo.systemInfoDat.OptPwd);
                                if (opDir == WRIFREQ_DIR.DIR_READ)
                                {
                                    explainFreqBand(bufForReceiveData);
                                    for (int i = 0; i < buffer2.Length; i++)
                                    {
                                        checkkey_read[i + 4] =
                                                        buffer2[i];
                                    }
                                    for (int i = 0; i < (6 - buffer2.Length); i++)
                                    {
                                        checkkey_read[(buffer2.Length) + i + 4] = 0;
                                    }
                                    sp.Write(checkkey_read, 0, checkkey_read.Length);
                                }
                                else
                                {
                                    checkFreqBand(bufForReceiveData, appData.dataRadioInfo);
                                    // checkFreqBand sets freqBandMismatch to 1 when byte 9 of the
                                    // reply (after any echo) differs from the band stored in the
                                    // data being written. A write to a radio of another band is
                                    // refused here.
                                    if (freqBandMismatch == 1)
                                    {
                                        //频段不符
                                        return RESULT_STATE.ILLEAGE_FREDBAND;
                                    }
                                    for (int i = 0; i < buffer2.Length; i++)
                                    {
                                        checkkey_write[i + 4] =
                                                        buffer2[i];
                                    }
                                    for (int i = 0; i < (6 - buffer2.Length); i++)
                                    {
                                        checkkey_write[buffer2.Length + i + 4] = 0;
                                    }
                                    sp.Write(checkkey_write, 0, checkkey_write.Length);
                                }
                            }
                            // The timer restarts for the check-key reply with a fresh count; if no
                            // acceptable reply arrives within five ticks, the session ends.
                            state = STATE.STATE_HANDSHAKE5;
                            timesForRetry = 5;
                            flagRetry = false;
                            timer.Start();
                            break;
                        //根据密码是否正确而选择上下载还是回复错误信息到应用
                        case STATE.STATE_HANDSHAKE5:

                            // The check-key reply needs at least 4 bytes past the echoed key: 14
                            // in all with an echo, 4 without. 0x06 at index 3 after the echo means
                            // the password was accepted, and anything else ends the session with
                            // ILLEAGE_PWD.
                            int len2 = 0;
                            if (opDir == WRIFREQ_DIR.DIR_READ)
                            {
                                len2 = read_checkkey_cmd_len;
                            }
                            else
                            {
                                len2 = write_checkkey_cmd_len;
                            }
                            if (sp.BytesToRead >= (4 + len2))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + len2] == 0x06)
                                {
                                    timesForRetry = 5;
                                    flagRetry = false;
                                    return RESULT_STATE.SUCCESS;
                                }
                                else//密码错误
                                {
                                    FormPassword pwdForm = new FormPassword(bufForData.dataSysInfor);
                                    System.Windows.Forms.MessageBox.Show("读频密码对比失败");
                                    flagTransmitting = false;
                                    return RESULT_STATE.ILLEAGE_PWD;
                                }
                            }
                            break;
                        // Entered when Timer_Elapsed switches to the Q75 handshake, and again on
                        // each tick while its reply is awaited, so the command is resent every 300
                        // ms.
                        case STATE.STATE_Q75_HANDSHAKE1:
                            //Q75机型和对讲机不一样
                            sp.Write(handshakeQ75, 0, handshakeQ75.Length);
                            state = STATE.STATE_Q75_HANDSHAKE2;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_Q75_HANDSHAKE2: //等待启动指令应答
                            // 8 or more bytes is the echoed 7-byte command plus the reply. A
                            // single byte of 0x06 is the reply without an echo. The count is
                            // taken once, as in STATE_HANDSHAKE2.
                            int receivedQ75 = sp.BytesToRead;
                            if (receivedQ75 >= 0x08)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // With an echo, bytes 0 to 6 must equal handshakeQ75 and byte 7
                                // must be 0x06. Success sets every offset, standard and Q75, to
                                // its command's length, so the Q75 read loop can index past each
                                // echo.
                                if (bufForReceiveData[0] == 0x50 && bufForReceiveData[1] == 0x52 && bufForReceiveData[2] == 0x58
                                    && bufForReceiveData[3] == 0x55 && bufForReceiveData[4] == 0x52 && bufForReceiveData[5] == 0x41
                                    && bufForReceiveData[6] == 0x4d && bufForReceiveData[handshakeQ75.Length] == 0x06)
                                {
                                    handshakeQ75_cmd_len = handshakeQ75.Length;
                                    readQ75_cmd_total_len = readQ75_cmd.Length;
                                    read_cmd_total_len = read_cmd.Length;
                                    read_checkkey_cmd_len = checkkey_read.Length;
                                    read_finish_cmd_len = read_finish_cmd.Length;
                                    read_ok_len = readQ75_ok.Length;
                                    writeQ75_cmd_total_len = datQ2.Length;
                                    write_cmd_total_len = dat2.Length;
                                    writeQ75_radio_len = writeQ75_radio.Length;
                                    writeQ75_next_len = writeQ75_next.Length;
                                    write_checkkey_cmd_len = checkkey_write.Length;
                                    write_finish_cmd_len = write_finish_cmd.Length;
                                    single_comport = true;
                                    state = STATE.STATE_Q75_HANDSHAKE3;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("握手失败");
                                }
                            }
                            // 如果是单线 就不接收后面内容
                            else if (receivedQ75 >= 0x01)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // Without an echo the whole reply is a single 0x06 at index 0, and
                                // every offset becomes 0.
                                if (bufForReceiveData[0] == 0x06)
                                {
                                    handshakeQ75_cmd_len = 0;
                                    readQ75_cmd_total_len = 0;
                                    read_cmd_total_len = 0;
                                    read_checkkey_cmd_len = 0;
                                    read_finish_cmd_len = 0;
                                    read_ok_len = 0;
                                    writeQ75_cmd_total_len = 0;
                                    write_cmd_total_len = 0;
                                    write_checkkey_cmd_len = 0;
                                    write_finish_cmd_len = 0;
                                    writeQ75_radio_len = 0;
                                    writeQ75_next_len = 0;
                                    single_comport = false;
                                    state = STATE.STATE_Q75_HANDSHAKE3;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("握手失败");
                                }

                            }
                            break;
                        case STATE.STATE_Q75_HANDSHAKE3:
                            // The remaining Q75 steps alternate sending and receiving: send
                            // writeQ75_radio and take its 8-byte answer, send writeQ75_next and
                            // check for 0x06, send readQ75_cmd2 and take its block, then send
                            // writeQ75_next and check for 0x06 again before succeeding.
                            sp.Write(writeQ75_radio, 0, writeQ75_radio.Length);
                            state = STATE.STATE_Q75_HANDSHAKE4;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_Q75_HANDSHAKE4:
                            // Requires exactly 8 pending bytes after any echo, and marks the radio
                            // as model 2. If more or fewer bytes are waiting, the state waits until
                            // the timer retries.
                            if (sp.BytesToRead == 0x08 + writeQ75_radio_len)
                            {
                                bufForData.dataRadioInfo.Model = 2;
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                state = STATE.STATE_Q75_HANDSHAKE5;
                                flagRetry = false;
                                timer.Start();
                            }
                            break;
                        case STATE.STATE_Q75_HANDSHAKE5:
                            sp.Write(writeQ75_next, 0, writeQ75_next.Length);
                            state = STATE.STATE_Q75_HANDSHAKE6;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_Q75_HANDSHAKE6:
                            // Reads whatever is pending, which may be nothing, and then checks the
                            // buffer's byte at read_ok_len. Without 0x06 the state stays here and
                            // reads again on the next pass, until the count runs out.
                            sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                            if (bufForReceiveData[read_ok_len] == 0x06)
                            {
                                state = STATE.STATE_Q75_HANDSHAKE7;
                                flagRetry = false;
                                timer.Start();
                            }
                            break;
                        case STATE.STATE_Q75_HANDSHAKE7:
                            sp.Write(readQ75_cmd2, 0, readQ75_cmd2.Length);
                            state = STATE.STATE_Q75_HANDSHAKE8;
                            timesForRetry = 5;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_Q75_HANDSHAKE8:
                            // Exactly 20 bytes after any echo: the 4-byte command plus 16 data bytes.
                            if (sp.BytesToRead == 0x14 + readQ75_cmd_total_len)
                            {
                                // The 16 data bytes of this block are taken off the port but not
                                // decoded.
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                state = STATE.STATE_Q75_HANDSHAKE9;
                                timesForRetry = 5;
                                flagRetry = false;
                                timer.Start();
                            }
                            break;
                        case STATE.STATE_Q75_HANDSHAKE9:
                            sp.Write(writeQ75_next, 0, writeQ75_next.Length);
                            state = STATE.STATE_Q75_HANDSHAKE10;
                            flagRetry = false;
                            timer.Start();
                            break;
                        case STATE.STATE_Q75_HANDSHAKE10:
                            sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                            if (bufForReceiveData[read_ok_len] == 0x06)
                            {
                                timesForRetry = 5;
                                flagRetry = false;
                                // Success here leaves flagReadProtocol set, which makes readInfo
                                // use the Q75 read states.
                                return RESULT_STATE.SUCCESS;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // Reached when Timer_Elapsed has cleared flagTransmitting after retries ran out.
            return RESULT_STATE.FAIL;
        }
        /// <summary>
        /// 读取电台资料
        /// </summary>
        /// <returns></returns>
        private bool readInfo1()
        {
            // Reads four blocks from eepAddr1 with read_cmd2: 992 and 1000 hold the serial number,
            // 1008 and 1016 the embedded information. It then sends the finish frame and
            // classifies the embedded text into Emb. buffer and buffer2 carry the first block of
            // each pair until the second one arrives.
            byte[] buffer = new byte[8];
            byte[] buffer2 = new byte[8];
            
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_READ1:
                            // Sends read_cmd.Length bytes of read_cmd2; both arrays are seven
                            // bytes long, so the whole frame goes out.
                            sp.Write(read_cmd2, 0, read_cmd.Length);
                            state = STATE.STATE_READ2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ2:
                            if (sp.BytesToRead >= 15 + read_cmd_total_len)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);                                

                                // A block reply is 7 header bytes and 8 data bytes after any echo,
                                // so the wait is for 15 bytes, or 22 with the seven-byte frame
                                // echoed. Data is copied from index 7 plus the echo offset: 7 to
                                // 14, or 14 to 21.
                                if (eepAddr1 < 1024)
                                {
                                    if (eepAddr1 == 992)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                    }
                                    //序列号后半部分
                                    if (eepAddr1 == 1000)
                                    {                                       
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer2[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                        explainRadioInfo(buffer, buffer2);
                                    }

                                    //嵌入信息
                                    if (eepAddr1 == 1008)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {                                            
                                            buffer[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                    }
                                    if (eepAddr1 == 1016)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer2[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                        explainInsertData(buffer, buffer2);
                                    }
                                }
                                // The address moves 8 per block through 992, 1000, 1008 and 1016,
                                // and after 1016 has been read the finish frame follows. After
                                // 1008, for example, the next address 1016 (0x03F8) goes into
                                // read_cmd2 bytes 4 and 5 as 0x03 and 0xF8.
                                if (eepAddr1 < 1016)
                                {
                                    eepAddr1 = (ushort)(eepAddr1 + 8);
                                    read_cmd2[4] = (byte)(eepAddr1 >> 8);
                                    read_cmd2[5] = (byte)(eepAddr1);
                                    state = STATE.STATE_READ1;
                                }
                                else
                                {
                                    state = STATE.STATE_READR3;
                                }
                                timesForRetry = 5;
                                flagRetry = false;
                            }
                            break;
                        case STATE.STATE_READR3:
                            sp.Write(read_finish_cmd, 0, read_finish_cmd.Length);
                            state = STATE.STATE_READR4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READR4:
                            if (sp.BytesToRead >= (4 + read_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + read_finish_cmd_len] == 0x06)
                                {
                                    // Matches the embedded text against three names and stores 1,
                                    // 2 or 3 in Emb. Each loop sets model on every matching byte
                                    // and counts one failure at the first mismatch, so a partial
                                    // match leaves that name's index. Text read back as m2's seven
                                    // characters plus a zero byte matches all 8 bytes in the first
                                    // loop and gives Emb 1. Empty text runs no comparisons and
                                    // leaves Emb as it was.
                                    int num_err = 0;
                                    int model_check_num = 3;
                                    string m1 = "";
                                    string m2 = "CCTX-11\0";
                                    string m3 = "CCTX-618";
                                    string m4 = "MYT-390\0";
                                    int model = bufForData.dataRadioInfo.Emb;
                                    byte[] asciiBytes1 = System.Text.Encoding.ASCII.GetBytes(m2);
                                    byte[] asciiBytes2 = System.Text.Encoding.ASCII.GetBytes(m3);
                                    byte[] asciiBytes3 = System.Text.Encoding.ASCII.GetBytes(m4);
                                    byte[] asciiBytes4 = System.Text.Encoding.ASCII.GetBytes(m1);
                                    byte[] asciiBytes5 = System.Text.Encoding.ASCII.GetBytes(bufForData.dataRadioInfo.Embeddedinformation);
                                    int m1_len = asciiBytes1.Length;
                                    int m2_len = asciiBytes2.Length;
                                    int m3_len = asciiBytes3.Length;
                                    if (num_err == 0)
                                    {
                                        // The loop runs over the length of the embedded text, up
                                        // to the eight bytes of a name.
                                        for (int i = 0; i < Math.Min(asciiBytes5.Length, m1_len); i++)
                                        {
                                            if (asciiBytes1[i] == asciiBytes5[i])
                                            {
                                                model = 1;
                                                continue;
                                            }
                                            num_err++;
                                            break;
                                        }
                                    }
                                    if (num_err == 1)
                                    {
                                        for (int i = 0; i < Math.Min(asciiBytes5.Length, m2_len); i++)
                                        {
                                            if (asciiBytes2[i] == asciiBytes5[i])
                                            {
                                                model = 2;
                                                continue;
                                            }
                                            num_err++;
                                            break;
                                        }
                                    }
                                    if (num_err == 2)
                                    {
                                        for (int i = 0; i < Math.Min(asciiBytes5.Length, m3_len); i++)
                                        {
                                            if (asciiBytes3[i] == asciiBytes5[i])
                                            {
                                                model = 3;
                                                continue;
                                            }
                                            num_err++;
                                            break;
                                        }
                                    }
                                    // Reached when all three names fail. != here compares the two
                                    // array references, which are separate arrays, so model
                                    // becomes 0 and num_err stays 3. Text such as ABC therefore
                                    // yields Emb 0 and a true result.
                                    if (num_err == 3)
                                    {
                                        if (asciiBytes4 != asciiBytes5)
                                        {
                                            model = 0;
                                        }
                                        else
                                        {
                                            num_err++;
                                            break;
                                        }
                                    }
                                    if (num_err > model_check_num)
                                    {
                                        //不为任何型号，直接返回
                                        if (model != 0)
                                        {
                                            model_pd = false;
                                            return false;
                                        }
                                    }
                                    bufForData.dataRadioInfo.Emb = model;
                                    return true;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("发送结束读频指令失败");
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // A timer tick only clears flagRetry here and nothing is resent, so a lost
                    // reply is waited for until timesForRetry reaches zero; the other loops behave
                    // the same way.
                    flagRetry = false;
                }
            }
            // false means the timer ended the session before a finish reply carrying 0x06 arrived.
            return false;
        }

        private bool readInfo()
        {
            // Full read. It first reads the four serial and embedded blocks from eepAddr1 with
            // read_cmd2 and classifies the embedded text. It then reads every block from eepAddr
            // with read_cmd, covering channels, system settings and the serial and embedded blocks
            // again, and sends the finish frame. After a Q75 handshake the Q75 states run instead.
            byte[] buffer = new byte[8];
            byte[] buffer2 = new byte[8];
            byte[] bufferQ1 = new byte[16];
            if (!flagReadProtocol)
            {
                state = STATE.STATE_READR1;
            }
            else
            {
                state = STATE.STATE_Q75_READ1;
            }
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        //先读取序列号和嵌入信息
                        case STATE.STATE_READR1:
                            sp.Write(read_cmd2, 0, read_cmd2.Length);
                            state = STATE.STATE_READR2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READR2:
                            if (sp.BytesToRead >= 15 + read_cmd_total_len)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);


                                if (eepAddr1 < 1024)
                                {
                                    if (eepAddr1 == 992)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                                 buffer[i - read_cmd_total_len] =
                                                 bufForReceiveData[i + 7];                                            
                                        }
                                    }
                                    if (eepAddr1 == 1000)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer2[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                        explainRadioInfo(buffer, buffer2);
                                    }
                                    //嵌入信息
                                    if (eepAddr1 == 1008)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }

                                    }
                                    else if (eepAddr1 == 1016)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer2[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }

                                        explainInsertData(buffer, buffer2);
                                    }
                                }
                                if (eepAddr1 < 1016)
                                {
                                    eepAddr1 = (ushort)(eepAddr1 + 8);
                                    read_cmd2[4] = (byte)(eepAddr1 >> 8);
                                    read_cmd2[5] = (byte)(eepAddr1);
                                    state = STATE.STATE_READR1;
                                }
                                else
                                {
                                    state = STATE.STATE_READR3;
                                }
                                timesForRetry = 5;
                                flagRetry = false;
                            }
                            break;
                        case STATE.STATE_READR3:
                            int num_err = 0;
                            // Classifies the embedded information into Emb using the same rule as
                            // readInfo1, up to the eight bytes of a name here too.
                            int model_check_num = 3;

                            string m2 = "CCTX-11\0";
                            string m3 = "CCTX-618";
                            string m4 = "MYT-390\0";
                            int model = bufForData.dataRadioInfo.Emb;
                            byte[] asciiBytes1 = System.Text.Encoding.ASCII.GetBytes(m2);
                            byte[] asciiBytes2 = System.Text.Encoding.ASCII.GetBytes(m3);
                            byte[] asciiBytes3 = System.Text.Encoding.ASCII.GetBytes(m4);
                            byte[] asciiBytes5 = System.Text.Encoding.ASCII.GetBytes(bufForData.dataRadioInfo.Embeddedinformation);
                            int m1_len = asciiBytes1.Length;
                            int m2_len = asciiBytes2.Length;
                            int m3_len = asciiBytes3.Length;
                            int m5_len = asciiBytes5.Length;
                            if (num_err == 0)
                            {
                                for (int i = 0; i < Math.Min(m5_len, m1_len); i++)
                                {
                                    if (asciiBytes1[i] == asciiBytes5[i])
                                    {
                                        model = 1;
                                        continue;
                                    }
                                    num_err++;
                                    break;
                                }
                            }
                            if (num_err == 1)
                            {
                                for (int i = 0; i < Math.Min(m5_len, m2_len); i++)
                                {
                                    if (asciiBytes2[i] == asciiBytes5[i])
                                    {
                                        model = 2;
                                        continue;
                                    }
                                    num_err++;
                                    break;
                                }
                            }
                            if (num_err == 2)
                            {
                                for (int i = 0; i < Math.Min(m5_len, m3_len); i++)
                                {
                                    if (asciiBytes3[i] == asciiBytes5[i])
                                    {
                                        model = 3;
                                        continue;
                                    }
                                    num_err++;
                                    break;
                                }
                            }

                            // There is no step for num_err 3 here. Text that matches none of the
                            // names gives num_err 3, which does not exceed model_check_num, so Emb
                            // keeps the index of the last partial match, or its earlier value if
                            // no first byte matched.
                            if (num_err > model_check_num)
                            {
                                //不为任何型号，直接返回
                                if (model != 0)
                                {
                                    model_pd = false;
                                    return false;
                                }
                            }
                            bufForData.dataRadioInfo.Emb = model;
                            // After classification the main read begins at eepAddr's current
                            // value, which is 0 unless an earlier call on this instance moved it.
                            state = STATE.STATE_READ1;                            
                            timesForRetry = 5;
                            flagRetry = false;
                            break;

                        case STATE.STATE_READ1:
                            sp.Write(read_cmd, 0, read_cmd.Length);
                            state = STATE.STATE_READ2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ2:
                            // The 10 ms sleeps in these states space out the polling of
                            // BytesToRead.
                            System.Threading.Thread.Sleep(10);
                            if (sp.BytesToRead >= 15 + read_cmd_total_len)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // Channel area, 0x000 to 0x0F8. Each channel takes 16 bytes: a
                                // frequency block at n*16 and a configuration block at n*16+8,
                                // which is why bit 3 of the address picks the decoder.
                                // numOfChannel moves only after a configuration block, so both
                                // blocks of a channel use the same index, and 16 channels fit.
                                if (eepAddr < 0x100)
                                {//信道数据
                                    for( int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                    {
                                        buffer[i - read_cmd_total_len] = 
                                              bufForReceiveData[i + 7];
                                    }
                                    // Example: at 0x48 bit 3 is set, so this is the configuration
                                    // block of channel 4 (0x48 / 16 = 4), and numOfChannel goes
                                    // from 4 to 5.
                                    if ((eepAddr & 0x08) == 0x08)//信道配置
                                    {
                                        //解析CTCSS/CDCSS,输出功率,带宽,扫描添加等
                                        getChannelCFG_HexToStr(numOfChannel++, buffer);
                                    }
                                    else//收发频率
                                    {
                                        //0xff表示信道不存在
                                        if (!(buffer[0] == 0xff))
                                        {
                                            // A first byte of 0xFF leaves the channel's
                                            // frequencies in bufForData unchanged. writeInfo
                                            // produces such a block for a channel whose RxFreq is
                                            // empty.
                                            getFreqImf_HexToStr((numOfChannel), buffer);
                                        }                                        
                                    }
                                }
                                else if (eepAddr <= 0x230)
                                {//系统菜单
                                    // System area, 0x200 to 0x230. Blocks 0x208 to 0x220 are
                                    // decoded only when their first byte is not 0xFF; 0x228 and
                                    // 0x230 are read but not decoded.
                                    for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                    {
                                        buffer[i - read_cmd_total_len] =
                                              bufForReceiveData[i + 7];
                                    }                                    
                                    if (eepAddr == 0x200)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer[i - read_cmd_total_len] =
                                                  bufForReceiveData[i + 7];
                                        }
                                        //编程密码6位，第7字节为加密标志
                                        explainProgramPwd(buffer);
                                        
                                        // A nonzero byte 6 in the password block turns model 0
                                        // into model 2.
                                        if (bufForData.dataSysInfor.Pd != 0 && bufForData.dataRadioInfo.Model == 0)
                                        {
                                            bufForData.dataRadioInfo.Model = 2;
                                        }                                       

                                    }
                                    else if (eepAddr == 0x208)
                                    {
                                        //解析数据
                                        if (buffer[0] == 0xff)
                                        {

                                        }
                                        else
                                        {
                                            //TOT、静噪、声控等                                            
                                            explainSystemData1(buffer);
                                        }
                                    }
                                    else if (eepAddr == 0x210)
                                    {
                                        //解析数据
                                        if (buffer[0] == 0xff)
                                        {

                                        }
                                        else
                                        {
                                            //提示音、语音、尾音抑制、跳转                                           
                                            explainSystemData2(buffer);
                                        }


                                    }
                                    else if (eepAddr == 0x218)
                                    {
                                        //解析数据
                                        if (buffer[0] == 0xff)
                                        {

                                        }
                                        else
                                        {
                                            //扫描模式、优先信道
                                            explainSystemData3(buffer);
                                        }
                                    }
                                    else if (eepAddr == 0x220)
                                    {
                                        //解析数据
                                        if (buffer[0] == 0xff)
                                        {

                                        }
                                        else
                                        {
                                            //PF1短按/长按
                                            //PF2短按/长按
                                            //PF3短按/长按
                                            explainSystemData4(buffer);
                                        }
                                    }
                                }
                                else if (eepAddr <= 1024)//序列号和嵌入信息
                                {
                                    // The serial and embedded blocks are decoded again here,
                                    // replacing the values read at the start of this call.
                                    if (eepAddr == 992)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                    }
                                    if (eepAddr == 1000)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer2[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                        explainRadioInfo(buffer, buffer2);
                                    }
                                    if (eepAddr == 1008)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                    }
                                    else if (eepAddr == 1016)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer2[i - read_cmd_total_len] =
                                                bufForReceiveData[i + 7];
                                        }
                                        explainInsertData(buffer, buffer2);
                                    }
                                }
                                // The addresses have gaps. After 0x0F8 the next address 0x100
                                // becomes 0x200, after 0x230 the next address 0x238 becomes 0x3E0,
                                // and after 1016 (0x3F8) the read finishes. That is 32 channel
                                // blocks, 7 system blocks and 4 info blocks, 43 in all.
                                if (eepAddr < 1016)
                                {
                                    eepAddr = (ushort)(eepAddr + 8);
                                    if (eepAddr == 0x100)
                                    {
                                        eepAddr = 0x200;
                                    }
                                    if (eepAddr == 0x238)
                                    {
                                        eepAddr = 0x3E0;
                                    }
                                    read_cmd[4] = (byte)(eepAddr >> 8);
                                    read_cmd[5] = (byte)(eepAddr);
                                    totel++;
                                    state = STATE.STATE_READ1;
                                }
                                else
                                {
                                    state = STATE.STATE_READ3;
                                }

                                timesForRetry = 5;
                                flagRetry = false;
                            }
                            break;
                        case STATE.STATE_READ3:
                            System.Threading.Thread.Sleep(10);
                            sp.Write(read_finish_cmd, 0, read_finish_cmd.Length);
                            state = STATE.STATE_READ4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_READ4:
                            System.Threading.Thread.Sleep(10);
                            if (sp.BytesToRead >= (4 + read_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + read_finish_cmd_len] == 0x06)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("发送结束读频指令失败");
                                }
                            }
                            break;
                        case STATE.STATE_Q75_READ1:
                            // Q75 cycle for each 16-byte block: send readQ75_cmd, take and decode
                            // the reply, send writeQ75_next, wait for 0x06, and repeat.
                            sp.Write(readQ75_cmd, 0, readQ75_cmd.Length);
                            state = STATE.STATE_Q75_READ2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_Q75_READ2:
                            System.Threading.Thread.Sleep(10);
                            //接收数据
                            if (sp.BytesToRead >= 19 + readQ75_cmd_total_len)
                            {
                                // A Q75 block reply carries 4 header bytes before its 16 data
                                // bytes, after any echo, so data is copied from index 4 plus
                                // readQ75_cmd_total_len.
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);

                                //信道数据
                                if ((eepAddr > 0 && (eepAddr < 272)))
                                {

                                    // Addresses 16 to 256 hold one channel each, 16 channels in
                                    // all; the block at address 0 is read but not decoded. Channel
                                    // n sits at (n + 1) * 16, so 0x30 holds channel 2.
                                    for (int i = readQ75_cmd_total_len; i < 16 + readQ75_cmd_total_len; i++)
                                    {
                                        bufferQ1[i - readQ75_cmd_total_len] =
                                            bufForReceiveData[i + 4];
                                    }

                                    getFreqImf_HexToStr_Q75(numOfChannel++, bufferQ1);
                                }
                                else if (eepAddr == 304)
                                {

                                    for (int i = readQ75_cmd_total_len; i < 16 + readQ75_cmd_total_len; i++)
                                    {
                                        bufferQ1[i - readQ75_cmd_total_len] =
                                            bufForReceiveData[i + 4];
                                    }
                                    eepAddr130_Q75(bufferQ1);
                                }
                                else if (eepAddr == 288)
                                {

                                    for (int i = readQ75_cmd_total_len; i < 16 + readQ75_cmd_total_len; i++)
                                    {
                                        bufferQ1[i - readQ75_cmd_total_len] =
                                            bufForReceiveData[i + 4];
                                    }
                                    eepAddr120_Q75(bufferQ1);
                                }
                                else if (eepAddr == 368)
                                {

                                    for (int i = readQ75_cmd_total_len; i < 16 + readQ75_cmd_total_len; i++)
                                    {
                                        bufferQ1[i - readQ75_cmd_total_len] =
                                            bufForReceiveData[i + 4];
                                    }
                                    // Bytes 14 and 15 of the block at 368 (0x170) hold one bit per
                                    // channel and are applied to the numOfChannel channels read so
                                    // far, 16 after a full channel pass.
                                    byte[] scanBitmap = new byte[2];
                                    scanBitmap[0] = bufferQ1[14];
                                    scanBitmap[1] = bufferQ1[15];
                                    eepAddr170_Q75(numOfChannel, scanBitmap);


                                }

                                // The address advances only once the block's full reply is in;
                                // until then this state waits, as the timer counts down retries.
                                eepAddr = (ushort)(eepAddr + 16);
                                readQ75_cmd[1] = (byte)(eepAddr >> 8);
                                readQ75_cmd[2] = (byte)(eepAddr);
                                totel++;
                                state = STATE.STATE_Q75_READ3;
                                timesForRetry = 5;
                                flagRetry = false;
                            }
                            break;
                        case STATE.STATE_Q75_READ3://写数据
                            System.Threading.Thread.Sleep(10);
                            sp.Write(writeQ75_next, 0, writeQ75_next.Length);
                            state = STATE.STATE_Q75_READ4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_Q75_READ4://读数据
                            System.Threading.Thread.Sleep(10);
                            sp.Read(bufForReceiveData, 0, sp.BytesToRead);//读取
                            // The next block is requested only after 0x06 comes back. Because
                            // eepAddr was already advanced, the read finishes once it has passed
                            // 0x3F0, which makes 64 blocks from 0x000 to 0x3F0.
                            if (bufForReceiveData[read_ok_len] == 0x06)
                            {
                                if (eepAddr <= 0x3f0)
                                    state = STATE.STATE_Q75_READ1;
                                else
                                    state = STATE.STATE_Q75_READ5;
                            }
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_Q75_READ5://写数据
                            System.Threading.Thread.Sleep(10);
                            // The finish frame is sent without waiting for an answer, and the read
                            // counts as complete.
                            sp.Write(readQ75_finish_cmd, 0, readQ75_finish_cmd.Length);
                            flagTransmitting = false;
                            return true;
                        default:
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }
        /// <summary>
        /// 写入电台资料
        /// </summary>
        /// <returns></returns>
        private bool writeInfo1()
        {
            // Writes the four serial and embedded blocks from eepAddr1 in dat2, waiting for 0x06
            // after each, and then sends the write finish frame. The serial number is 12 bytes
            // spread over 992 and 1000, and the embedded information 16 bytes over 1008 and 1016.
            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_WRITE1:

                            //填充数据
                            if ((eepAddr1 >= 992 && eepAddr1 < 1024))
                            {
                                // Both images are rebuilt for every block. setInsertData pads to
                                // 16 bytes and setRadioInfo1 to 12 bytes with zeros; longer text
                                // throws, and DoIt1 returns ILLEGAL_DATA.
                                byte[] val = setInsertData(appData.dataRadioInfo);
                                byte[] rdata = setRadioInfo1(appData.dataRadioInfo);

                                switch (eepAddr1)
                                {
                                    case 992:
                                        for (int i = 0; i < 0x08; i++)
                                        {
                                            dat2[(i + 4 + 3)] = rdata[i];
                                        }
                                        break;
                                    case 1000:
                                        // Only serial bytes 8 to 11 go into dat2 bytes 7 to 10;
                                        // bytes 11 to 14 keep the 0xFF that came from dat1.
                                        for (int i = 0; i < 0x04; i++)
                                        {
                                            dat2[(i + 4 + 3)] = rdata[(i + 0x08)];
                                        }
                                        break;
                                    case 1008:
                                        for (int i = 0; i < 0x08; i++)
                                        {
                                            dat2[(i + 4 + 3)] = 
                                                val[(i )];
                                        }
                                        break;
                                    case 1016:
                                        for (int i = 0x08; i < 0x10; i++)
                                        {
                                            dat2[(i - 0x08 + 4 + 3)] =
                                                val[(i)];
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The address goes big-endian into bytes 4 and 5 after the data is
                            // filled in; 1000 (0x03E8) becomes 0x03 and 0xE8.
                            dat2[4] = (byte)(eepAddr1 >> 8);
                            dat2[5] = (byte)(eepAddr1);
                            sp.Write(dat2, 0, dat2.Length);
                            state = STATE.STATE_WRITE2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITE2:
                            // The write reply needs 4 bytes past the echoed 15-byte frame (19 in
                            // all), or 4 without an echo. 0x06 at index 3 after the echo
                            // acknowledges the block; without it the state waits until the count
                            // runs out.
                            if (sp.BytesToRead >= (4 + write_cmd_total_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + write_cmd_total_len] == 0x06)
                                {
                                    if (eepAddr1 <= 1008)
                                    {
                                        //初始化dat2
                                        for (int i = 0; i < dat1.Length; i++)
                                        {
                                            // dat2 is restored from dat1 after each acknowledged
                                            // block, so the next block starts with the header and
                                            // 0xFF data bytes. Encoders OR bits into some bytes
                                            // and leave others untouched, so without this one
                                            // block's data would carry over into the next.
                                            dat2[i] = dat1[i];
                                        }
                                        eepAddr1 = (ushort)(eepAddr1 + 8);
                                        state = STATE.STATE_WRITE1;
                                    }
                                    else
                                    {
                                        state = STATE.STATE_WRITE3;
                                    }
                                    timesForRetry = 5;
                                    flagRetry = false;
                                }
                            }
                            break;
                        case STATE.STATE_WRITE3:
                            sp.Write(write_finish_cmd, 0, write_finish_cmd.Length);
                            state = STATE.STATE_WRITE4;
                            timesForRetry = 5;
                            flagRetry = false;

                            break;
                        case STATE.STATE_WRITE4:
                            // A finish reply without 0x06 shows a message, and the state keeps
                            // waiting here.
                            if (sp.BytesToRead >= (4 + write_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + write_finish_cmd_len] == 0x06)
                                {
                                    flagTransmitting = false;                                    
                                    return true;
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("发送结束写频指令失败");
                                    state = STATE.STATE_WRITE4;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Full write from eepAddr: 32 channel blocks at 0x000 to 0x0F8, then 7 system blocks at
        /// 0x200 to 0x230, each sent in dat2 and acknowledged with 0x06, followed by the progress
        /// steps and the finish frame. The data bytes of every frame sent are added to checksum1
        /// for checkinfo.
        /// </summary>
        private bool writeInfo() {
            while (flagTransmitting) {  
                if (!flagRetry) {

                    switch (state)
                    {
                        case STATE.STATE_WRITE1:                            
                            //填充数据
                            System.Threading.Thread.Sleep(10);
                            // Channel n is written as a frequency block at n*16 and a
                            // configuration block at n*16+8, the same layout readInfo decodes, so
                            // appData.dataChannelInfor must hold at least 16 entries.
                            if (eepAddr >= 0x0000 && eepAddr < 0x100)
                            {
                                if ((eepAddr & 0x08) == 0x08)
                                {
                                    //设置CTCSS/CDCSS
                                    byte[] temp = caculateSubAudio(
                                        appData.dataChannelInfor[numOfChannel].RxCtsDcs);
                                    // Configuration layout, decoded by getChannelCFG_HexToStr:
                                    // bytes 7-8 RxCtsDcs, 9-10 TxCtsDcs; byte 11 PowerMode,
                                    // BandWide, ScanAdd, AutoScan, OptSignal, PttID and JmpFreq;
                                    // byte 12 Cepstrum, EscapeNet, BusyLock and SqueryMode; byte
                                    // 13 Compand, Scram and AutoCall; byte 14 left at 0xFF.
                                    dat2[(0+4+3)] = temp[0];
                                    dat2[(1+4+3)] = temp[1];
                                    temp = caculateSubAudio(
                                        appData.dataChannelInfor[numOfChannel].TxCtsDcs);
                                    dat2[(2+4+3)]= temp[0];
                                    dat2[(3 + 4 + 3)] = temp[1];
                                    // Bytes 11 to 13 are zeroed before the flags are ORed in,
                                    // since dat1 leaves them at 0xFF and OR cannot clear a bit.
                                    // Example: PowerMode 1 and BandWide 0 give byte 11 with bit 7
                                    // set and bit 6 clear.
                                    dat2[0x05 + 3 + 3] = 0;
                                    dat2[0x06 + 3 + 3] = 0;
                                    dat2[0x07 + 3 + 3] = 0;
                                    //设置输出功率、带宽、扫描添加等
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].PowerMode << 7);
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].BandWide << 6);
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].ScanAdd << 5);
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].AutoScan << 4);
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].OptSignal << 2);
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].PttID << 1);
                                    dat2[0x05 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].Cepstrum << 7);
                                    dat2[0x05 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].EscapeNet << 6);
                                    dat2[0x05 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].BusyLock << 4);
                                    dat2[0x05 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].SqueryMode);
                                    dat2[0x06 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].Compand << 7);
                                    dat2[0x06 + 4 + 3] |=
                                        (byte)(appData.dataChannelInfor[numOfChannel].Scram << 6);
                                    dat2[0x04 + 4 + 3] |=
                                        (byte)appData.dataChannelInfor[numOfChannel].JmpFreq;
                                    dat2[0x06 + 4 + 3] |=
                                        (byte)appData.dataChannelInfor[numOfChannel].AutoCall;
                                    // The index moves after the configuration block, so the next
                                    // frequency block belongs to the next channel.
                                    numOfChannel++;
                                }
                                else
                                {
                                    //设置收发频率
                                    if (appData.dataChannelInfor[numOfChannel].RxFreq != "")
                                    {
                                        // An empty RxFreq skips encoding and leaves the data bytes
                                        // at 0xFF, which readInfo treats as no channel.
                                        // Frequencies go out as four little-endian bytes from
                                        // caculateFreqForTx.
                                        byte[] temp = caculateFreqForTx(appData.dataChannelInfor[numOfChannel].RxFreq);
                                        dat2[0x00 + 4 + 3] = temp[0];
                                        dat2[0x01 + 4 + 3] = temp[1];
                                        dat2[0x02 + 4 + 3] = temp[2];
                                        dat2[0x03 + 4 + 3] = temp[3];
                                        temp = caculateFreqForTx(appData.dataChannelInfor[numOfChannel].TxFreq);
                                        dat2[0x04 + 4 + 3] = temp[0];
                                        dat2[0x05 + 4 + 3] = temp[1];
                                        dat2[0x06 + 4 + 3] = temp[2];
                                        dat2[0x07 + 4 + 3] = temp[3];
                                    }
                                }

                            }
                            else if (eepAddr >= 0x200 && eepAddr < 0x300)
                            {
                                switch (eepAddr)
                                {
                                    case 0x200:
                                        loadProgramPwd(dat2, appData.dataSysInfor);
                                        // Byte 13 of the password block comes from
                                        // FormRadioInformation.myt390s: 1 when it is 2, otherwise
                                        // 0. readInfo and checkinfo read this byte back as Pd.
                                        if (FormRadioInformation.myt390s == 2)
                                        {
                                            dat2[4 + 3 + 0x06] = 1;
                                        }
                                        else
                                            dat2[4 + 3 + 0x06] = 0;
                                        break;
                                    case 0x208:
                                        loadSystemData1(dat2, appData.dataSysInfor);
                                        break;
                                    case 0x210:
                                        loadSystemData2(dat2, appData.dataSysInfor);
                                        break;
                                    case 0x218:
                                        loadSystemData3(dat2, appData.dataSysInfor);
                                        break;
                                    case 0x220:
                                        loadSystemData4(dat2, appData.dataSysInfor);
                                        break;
                                    // 0x228 and 0x230 have no case of their own and go out with
                                    // all data bytes at 0xFF.
                                    default:
                                        break;
                                }
                            }
                            // Sums data bytes 7 to 14 as sent. checkinfo adds the same 8 bytes of
                            // each block it reads back into checksum2, and the two totals must
                            // match.
                            for (int i = 7; i < dat2.Length; i++)
                            {
                                checksum1 += dat2[i];
                            }
                            dat2[4] = (byte)(eepAddr >> 8);
                            dat2[5] = (byte)(eepAddr);
                            sp.Write(dat2, 0, dat2.Length);
                            state = STATE.STATE_WRITE2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITE2:
                            if (sp.BytesToRead >= (4 + write_cmd_total_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[3 + write_cmd_total_len] == 0x06)
                                {
                                    // Advances 8 per acknowledged block, jumping from 0x100 to
                                    // 0x200; once 0x230 has been acknowledged the finish steps
                                    // follow. 32 + 7 = 39 frames are sent in all.
                                    if (eepAddr < 0x230)
                                    { 
                                        eepAddr += 8; totel++;
                                        if (eepAddr == 0x100)
                                        {
                                            eepAddr = 0x200;
                                        }
                                        //初始化dat2
                                        for (int i = 0; i < dat1.Length; i++)
                                        {
                                            dat2[i] = dat1[i];
                                        }                                        
                                        state = STATE.STATE_WRITE1;
                                    }
                                    else
                                    {
                                        state = STATE.STATE_WRITE3;
                                    }

                                    timesForRetry = 2;
                                    flagRetry = false;
                                }
                            }
                            break;
                        case STATE.STATE_WRITE3:
                            System.Threading.Thread.Sleep(10);
                            // Each pass raises progressV by 2 until it reaches 98 (0x62). From 96,
                            // one pass gives 98 and the next pass sends the finish frame; a value
                            // of 98 or more on entry sends it at once.
                            if (progressV < 0x62)
                            {
                                progressV += 2;
                                state = STATE.STATE_WRITE3;//进度显示到98
                            }
                            else
                            {
                                sp.Write(write_finish_cmd, 0, write_finish_cmd.Length);
                                state = STATE.STATE_WRITE4;
                            }
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_WRITE4:
                            // One more pass takes progressV from 98 to 100, and only then is the
                            // finish reply checked.
                            if (progressV < 100)
                            {
                                progressV += 2;
                                state = STATE.STATE_WRITE4;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(10);
                                if (sp.BytesToRead >= (4 + write_finish_cmd_len))
                                {
                                    sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                    if (bufForReceiveData[3 + write_finish_cmd_len] == 0x06)
                                    {
                                        state = STATE.STATE_HANDSHAKE1;
                                        flagTransmitting = false;

                                        return true;
                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show("发送结束写频指令失败");
                                        state = STATE.STATE_WRITE4;
                                    }
                                }
                                break;
                            }
                            //应答首字节为0x41时同样视为写入成功
                            if (sp.BytesToRead >= 1)
                            {
                                // Runs only on passes that raise progressV, because the branch
                                // above ends in break.
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                if (bufForReceiveData[0] == 0x41)
                                {
                                    flagTransmitting = false;                                 

                                    return true;

                                }
                            }
                            break;
                    }
                }
                else {  
                    flagRetry = false;  }  }  
            return false;  }

        /// <summary>
        /// 写完后检查写入状态
        /// </summary>
        /// <returns></returns>
        private bool checkinfo()
        {
            // Verifies a write. It resets both addresses, reads back 0x000 to 0x0F8 and 0x200 to
            // 0x230 with read_cmd (the same 39 blocks writeInfo sent), adds each block's 8 data
            // bytes to checksum2, and then sends the read finish frame. read_cmd's address bytes
            // are not rewritten before the first request, so that request goes to the address they
            // hold, which is 0 unless readInfo ran on this instance.
            eepAddr1 = 0x3E0;
            eepAddr = 0x000;
            byte[] buffer = new byte[8];

            while (flagTransmitting)
            {
                if (!flagRetry)
                {
                    switch (state)
                    {
                        case STATE.STATE_CHECK1:
                            sp.Write(read_cmd, 0, read_cmd.Length);
                            state = STATE.STATE_CHECK2;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_CHECK2:
                            System.Threading.Thread.Sleep(10);
                            if (sp.BytesToRead >= 15 + read_cmd_total_len)
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // Every block up to 0x230 refreshes buffer before it is summed.
                                // The password block also applies the Pd model rule used in
                                // readInfo.
                                if (eepAddr < 256)
                                {
                                    for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                    {
                                        buffer[i - read_cmd_total_len] =
                                            bufForReceiveData[i + 7];
                                    }
                                }
                                else if (eepAddr <= 0x230)
                                {//系统菜单
                                    for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                    {
                                        buffer[i - read_cmd_total_len] =
                                              bufForReceiveData[i + 7];
                                    }
                                    if (eepAddr == 0x200)
                                    {
                                        for (int i = read_cmd_total_len; i < 8 + read_cmd_total_len; i++)
                                        {
                                            buffer[i - read_cmd_total_len] =
                                                  bufForReceiveData[i + 7];
                                        }
                                        if (bufForData.dataSysInfor.Pd != 0 && bufForData.dataRadioInfo.Model == 0)
                                        {
                                            bufForData.dataRadioInfo.Model = 2;
                                        }
                                    }
                                }
                                for (int i = 0; i < 8; i++)
                                {
                                    checksum2 += buffer[i];
                                }
                                // 560 is 0x230. The jump from 0x100 to 0x200 matches writeInfo, so
                                // both sides cover the same 39 blocks.
                                if (eepAddr < 560)
                                {
                                    eepAddr = (ushort)(eepAddr + 8);
                                    if (eepAddr == 0x100)
                                    {
                                        eepAddr = 0x200;
                                    }
                                    read_cmd[4] = (byte)(eepAddr >> 8);
                                    read_cmd[5] = (byte)(eepAddr);
                                    totel++;
                                    state = STATE.STATE_CHECK1;
                                }
                                else
                                {
                                    state = STATE.STATE_CHECK3;
                                }

                                timesForRetry = 5;
                                flagRetry = false;
                            }
                            break;
                        case STATE.STATE_CHECK3:
                            System.Threading.Thread.Sleep(10);
                            sp.Write(read_finish_cmd, 0, read_finish_cmd.Length);
                            state = STATE.STATE_CHECK4;
                            timesForRetry = 5;
                            flagRetry = false;
                            break;
                        case STATE.STATE_CHECK4:
                            System.Threading.Thread.Sleep(10);
                            if (sp.BytesToRead >= (4 + read_finish_cmd_len))
                            {
                                sp.Read(bufForReceiveData, 0, sp.BytesToRead);
                                // Both conditions must hold: the finish reply carries 0x06 and the
                                // two totals match. On either failure a message is shown, and the
                                // state stays here until the count runs out and false is returned.
                                if (bufForReceiveData[3 + read_finish_cmd_len] == 0x06 && checksum1 == checksum2)
                                {
                                    flagTransmitting = false;
                                    return true;
                                }
                                else
                                {
                                    
                                    if (checksum1 != checksum2)
                                    {
                                        System.Windows.Forms.MessageBox.Show("校验失败");
                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show("发送结束读频指令失败");
                                    }                                   
                                }
                            }
                            break;
                    }
                }
                else
                {
                    flagRetry = false;
                }
            }
            return false;
        }

        /// <summary>
        /// 计算标准频率
        /// </summary>
        /// <param name="dat"></param>
        /// <returns></returns>
        private string caculateFreq(byte[] dat)
        {
            // A little-endian four-byte value printed in decimal with a point after the third
            // digit: 446006250 becomes 446.006250. A top byte of 0xFF gives an empty string. A
            // value under 100 has too few digits for Insert, which throws, and the catch also
            // gives an empty string.
            uint freq = 0;
            if (dat[3] != 0xFF)
            {
                freq = dat[3];
                freq = freq << 8 | dat[2];
                freq = freq << 8 | dat[1];
                freq = freq << 8 | dat[0];
                string str;
                try
                {
                    str = freq.ToString().
                        Insert(3, ".");
                }
                catch
                {
                    str = "";
                }
                return str;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 将收到的信息转换为实际的string形式
        /// </summary>
        /// <param name="dat"></param>
        private void getFreqImf_HexToStr(int no_ch, byte[] dat)
        {
            // A frequency block holds the receive frequency in bytes 0 to 3 and the transmit
            // frequency in bytes 4 to 7, each decoded by caculateFreq.
            byte[] rx = new byte[4] { dat[0], dat[1], dat[2], dat[3] };
            byte[] tx = new byte[4] { dat[4], dat[5], dat[6], dat[7] };
            bufForData.dataChannelInfor[no_ch].RxFreq = caculateFreq(rx);
            bufForData.dataChannelInfor[no_ch].TxFreq = caculateFreq(tx);
        }
        private SUBAUDIO_TYPE getTypeOfSubaudio(byte dat)
        {
            // Bit 7 of a tone's high byte selects CDCSS. The Off pattern 0xFF 0xFF also has it set
            // and is handled by caculateCDCSS.
            if ((dat & 0x80) == 0x80)
                return SUBAUDIO_TYPE.CDCSS;
            else
                return SUBAUDIO_TYPE.CTCSS;
        }

        private string caculateCTCSS(byte[] dat)
        {
            uint ctcss = 0;
            string str;
            if (dat[0] != 0xff && dat[1] != 0xff)
            {
                // Four BCD digits, high byte first, with one decimal place. Low and high bytes
                // 0x85, 0x08 give 885, printed as 88.5; 0x30, 0x12 give 1230, printed as 123.0. A
                // value below 10 has too few digits for Insert, which throws.
                ctcss = (uint)(((dat[1] >> 4) & 0x0f) * 1000 + (dat[1] & 0x0f) * 100);
                ctcss = (uint)(ctcss + ((dat[0] >> 4) & 0x0f) * 10 + (dat[0] & 0x0f));
                if (ctcss < 1000)
                {
                    str = ctcss.ToString().Insert(2, ".");
                }
                else
                {
                    str = ctcss.ToString().Insert(3, ".");
                }
                return str;
            }
            else
            {
                return "Off";
            }
        }

        private string caculateCDCSS(byte[] dat)
        {
            bool inverted = false;
            if (dat[1] != 0xff && dat[0] != 0xff)
            {
                // Inversion needs both bits 7 and 6 of the high byte; bit 7 alone gives N. The
                // code has three digits: hundreds from the high byte's low nibble, tens and units
                // from the low byte's nibbles, zero-padded. Low and high bytes 0x23, 0x80 give
                // D023N, and 0x23, 0xC0 give D023I.
                if ((dat[1] & 0xc0) == 0xc0)
                {
                    inverted = true;
                }
                string d;
                ushort cdcss = 0;
                cdcss = (ushort)((dat[1] & 0x0f) * 100 + ((dat[0] >> 4) & 0x0f) * 10 + (dat[0] & 0x0f));
                d = cdcss.ToString();
                if (d.Length == 2)
                {
                    d = "D0" + d;
                }
                else if (d.Length == 1)
                {
                    d = "D00" + d;
                }
                else
                {
                    d = "D" + d;
                }
                if (inverted)
                {
                    d += "I";
                }
                else
                {
                    d += "N";
                }
                return d;
            }
            else
            {
                return "Off";
            }
        }
        private void getChannelCFG_HexToStr(int no_ch, byte[] dat)
        {
            byte[] ctcss_dcs = new byte[2] { dat[0], dat[1] };
            byte[] ctcss_dcs2 = new byte[2] { dat[2], dat[3] };
            // Configuration block bytes: 0-1 receive tone, 2-3 transmit tone, 4 cfg, 5 cfgHz, 6
            // cfgCDZ. The bit positions are the ones writeInfo ORs in, so each value round-trips
            // through both methods.
            byte cfg = dat[4];
            byte cfgHz = dat[5];
            byte cfgCDZ = dat[6];
            //解析
            if (this.getTypeOfSubaudio(ctcss_dcs[1]) == SUBAUDIO_TYPE.CTCSS)
            {
                bufForData.dataChannelInfor[no_ch].RxCtsDcs = caculateCTCSS(ctcss_dcs);
            }
            else
            {
                bufForData.dataChannelInfor[no_ch].RxCtsDcs = caculateCDCSS(ctcss_dcs);
            }
            if (this.getTypeOfSubaudio(ctcss_dcs2[1]) == SUBAUDIO_TYPE.CTCSS)
            {
                bufForData.dataChannelInfor[no_ch].TxCtsDcs = caculateCTCSS(ctcss_dcs2);
            }
            else
            {
                bufForData.dataChannelInfor[no_ch].TxCtsDcs = caculateCDCSS(ctcss_dcs2);
            }
            bufForData.dataChannelInfor[no_ch].PowerMode = (cfg & 0x80) >> 7;
            bufForData.dataChannelInfor[no_ch].BandWide = (cfg & 0x40) >> 6;
            bufForData.dataChannelInfor[no_ch].ScanAdd = (cfg & 0x20) >> 5;
            bufForData.dataChannelInfor[no_ch].AutoScan = (cfg & 0x10) >> 4;
            bufForData.dataChannelInfor[no_ch].OptSignal = (cfg & 0x0c) >> 2;
            bufForData.dataChannelInfor[no_ch].PttID = (cfg & 0x02) >> 1;
            bufForData.dataChannelInfor[no_ch].Cepstrum = (cfgHz & 0x80) >> 7;
            bufForData.dataChannelInfor[no_ch].EscapeNet = (cfgHz & 0x40) >> 6;
            bufForData.dataChannelInfor[no_ch].BusyLock = (cfgHz & 0x10) >> 4;
            bufForData.dataChannelInfor[no_ch].SqueryMode = cfgHz & 0x0f;
            bufForData.dataChannelInfor[no_ch].Compand = (cfgCDZ & 0x80) >> 7;
            bufForData.dataChannelInfor[no_ch].Scram = (cfgCDZ & 0x40) >> 6;
            bufForData.dataChannelInfor[no_ch].JmpFreq = cfg & 0x01;
            bufForData.dataChannelInfor[no_ch].AutoCall = cfgCDZ & 0x0f;
        }
        private string caculateFreq_Q75(byte[] buffer)
        {
            string str;
            int rsl = 0;

            // Q75 frequencies are eight BCD digits stored low byte first, and the loop walks from
            // byte 3 down, adding two digits per byte. Bytes 0x50, 0x62, 0x60, 0x44 give 44606250,
            // printed as 446.06250.
            for (ushort i = 0; i < 0x04; i++)
            {
                rsl = rsl * 100 + ((buffer[(0x04 - i - 1)] >> 4) & 0x0f) * 10 + (buffer[(0x04 - i - 1)] & 0x0f);
            }
            try
            {
                str = rsl.ToString().
                    Insert(3, ".");
            }
            catch
            {
                str = "";
            }
            return str;
        }
        private void getFreqImf_HexToStr_Q75(int no_ch, byte[] dat)
        {
            byte[] rx = new byte[4] { dat[0], dat[1], dat[2], dat[3] };
            byte[] tx = new byte[4] { dat[4], dat[5], dat[6], dat[7] };
            // Q75 channel block: bytes 0-3 receive and 4-7 transmit frequency, 8-9 and 10-11
            // receive and transmit tones, 12 and 13 flag bytes.
            byte[] ctcss_dcs = new byte[2] { dat[8], dat[9] };
            byte[] ctcss_dcs2 = new byte[2] { dat[0x0a], dat[0x0b] };
            byte cfg_cfgHz = dat[0x0c];
            byte cfgCDZ = dat[0x0d];
            byte icon_offset = dat[0x0e];
            bufForData.dataChannelInfor[no_ch].RxFreq = this.caculateFreq_Q75(rx);
            bufForData.dataChannelInfor[no_ch].TxFreq = this.caculateFreq_Q75(tx);
            //亚音解析
            if (this.getTypeOfSubaudio_Q75(ctcss_dcs[1]) == SUBAUDIO_TYPE.CTCSS)
            {
                bufForData.dataChannelInfor[no_ch].RxCtsDcs = caculateCTCSS_Q75(ctcss_dcs);
            }
            else
            {
                bufForData.dataChannelInfor[no_ch].RxCtsDcs = caculateCDCSS_Q75(ctcss_dcs);
            }
            if (this.getTypeOfSubaudio_Q75(ctcss_dcs2[1]) == SUBAUDIO_TYPE.CTCSS)
            {
                bufForData.dataChannelInfor[no_ch].TxCtsDcs = caculateCTCSS_Q75(ctcss_dcs2);
            }
            else
            {
                bufForData.dataChannelInfor[no_ch].TxCtsDcs = caculateCDCSS_Q75(ctcss_dcs2);
            }
            //功率高低
            // On this protocol a set bit 0 means low power, so the stored value is the inverse of
            // the bit.
            bufForData.dataChannelInfor[no_ch].PowerMode = (cfgCDZ & 0x01) != 0 ? 0 : 1;
            // BandWide is bit 3 of byte 12; BusyLock takes bits 4 and 5, so it ranges from 0 to 3;
            // JmpFreq is bit 4 of byte 13.
            bufForData.dataChannelInfor[no_ch].BandWide = (cfg_cfgHz & 0x08) >> 3;
            bufForData.dataChannelInfor[no_ch].BusyLock = (cfg_cfgHz & 0x30) >> 4;
            bufForData.dataChannelInfor[no_ch].JmpFreq = (cfgCDZ & 0x10) >> 4;
        }
        private SUBAUDIO_TYPE getTypeOfSubaudio_Q75(byte dat)
        {
            // On the Q75 path bit 5 of the high byte selects CDCSS, where the standard path uses
            // bit 7.
            if ((dat & 0x20) == 0x20)
                return SUBAUDIO_TYPE.CDCSS;
            else
                return SUBAUDIO_TYPE.CTCSS;
        }

        private string caculateCTCSS_Q75(byte[] dat)
        {
            uint ctcss = 0;
            string str;
            if (dat[0] != 0xff && dat[1] != 0xff)
            {
                // Nibble weights of 4096, 256, 16 and 1 make this the plain 16-bit binary value
                // rather than BCD: low and high bytes 0x75, 0x03 give 885, printed as 88.5.
                ctcss = (uint)(((dat[1] >> 4) & 0x0f) * 4096 + (dat[1] & 0x0f) * 256 + ((dat[0] >> 4) & 0x0f) * 16 + (dat[0] & 0x0f));
                if (ctcss < 1000)
                {
                    str = ctcss.ToString().Insert(2, ".");
                }
                else
                {
                    str = ctcss.ToString().Insert(3, ".");
                }
                return str;
            }
            else
            {
                return "Off";
            }
        }

        private string caculateCDCSS_Q75(byte[] dat)
        {
            bool inverted = false;
            if (dat[1] != 0xff && dat[0] != 0xff)
            {
                if ((dat[1] & 0x80) == 0x80)
                {
                    inverted = true;
                }
                string d;
                int cdcss = 0;
                // Only the low byte carries the code. It is printed in octal and zero-padded to
                // three digits: 0x13 is 19, which is 23 in octal, giving D023. Bit 7 of the high
                // byte selects I.
                cdcss = (((dat[0] >> 4) & 0x0f) * 16 + (dat[0] & 0x0f));

                d = System.Convert.ToString(cdcss, 8);
                if (d.Length == 2)
                {
                    d = "D0" + d;
                }
                else if (d.Length == 1)
                {
                    d = "D00" + d;
                }
                else
                {
                    d = "D" + d;
                }
                if (inverted)
                {
                    d += "I";
                }
                else
                {
                    d += "N";
                }
                return d;
            }
            else
            {
                return "Off";
            }
        }
        private void eepAddr130_Q75(byte[] dat)
        {
            // Byte 4 is Sql; byte 5 holds VoxDelay in its high nibble and VoxLv in its low nibble;
            // bit 4 of byte 6 is Beep.
            bufForData.dataSysInfor.Sql = dat[4];

            bufForData.dataSysInfor.VoxDelay = (dat[0x05] & 0xf0) >> 4;

            bufForData.dataSysInfor.VoxLv = dat[0x05] & 0x0f;

            bufForData.dataSysInfor.Beep = (dat[0x06] & 0x10) >> 4;
        }
        private void eepAddr120_Q75(byte[] dat)
        {
            // Byte 15 carries Voice in bits 2 and 3 and Save in bit 0.
            bufForData.dataSysInfor.Voice = (dat[15] & 0x0c) >> 2;
            bufForData.dataSysInfor.Save = dat[15] & 0x01;
        }
        private void eepAddr170_Q75(int no_ch, byte[] dat)
        {
            
            // One bit per channel: channel i uses bit i % 8 of byte i / 8, so channel 10 is byte
            // 1, bit 2. A set bit gives ScanAdd 0 and a clear bit gives 1. The array has two
            // bytes, so a no_ch above 16 indexes past it.
            for (int i = 0; i < no_ch; i++)
            {
                byte bitIndex = (byte)(i % 8);
                byte byteIndex = (byte)(i / 8);
                if ((dat[byteIndex] & (0x01 << bitIndex)) != 0)
                {
                    bufForData.dataChannelInfor[i].ScanAdd = 0;
                }
                else
                {
                    bufForData.dataChannelInfor[i].ScanAdd = 1;
                }
            }
        }

        /// <summary>
        /// 发射超时计时器TOT、报警、TOT重启、收发恢复、静噪、声控等级、声控延时、省电
        /// </summary>
        /// <param name="data"></param>
        private void explainSystemData1(byte[] data)
        {
            bufForData.dataSysInfor.ToT = data[(0)];
            bufForData.dataSysInfor.TOTAlarm = data[1];
            bufForData.dataSysInfor.TOTKeyAgain = data[(2)];
            bufForData.dataSysInfor.ToTResume = data[(3)];


            bufForData.dataSysInfor.Sql = data[(4)];
            bufForData.dataSysInfor.VoxLv = data[(5)];
            // The radio stores VoxDelay one higher than the value kept here: a byte of 3 gives 2,
            // and loadSystemData1 adds the 1 back.
            bufForData.dataSysInfor.VoxDelay = data[(6)] - 1;
            bufForData.dataSysInfor.Save = data[(7)];
        }

        /// <summary>
        /// 提示音：开/关
        ///语音报话方式
        ///尾音抑制
        ///跳转
        /// </summary>
        /// <param name="data"></param>
        private void explainSystemData2(byte[] data)
        {

            // Byte 0 packs Beep in bit 7, Voice in bits 5 and 6, and Tail in bits 0 to 2; Jmp is
            // bits 0 and 1 of byte 1. loadSystemData2 packs them the same way.
            bufForData.dataSysInfor.Beep = (data[0] & 0x80) >> 7;
            bufForData.dataSysInfor.Voice = (data[0] & 0x60) >> 5;
            bufForData.dataSysInfor.Tail = data[0] & 0x07;

            bufForData.dataSysInfor.Jmp = data[1] & 0x03;


        }
        /// <summary>
        /// 扫描模式，优先信道
        /// </summary>
        /// <param name="data"></param>
        private void explainSystemData3(byte[] data)
        {
            bufForData.dataSysInfor.Scanmode = data[0];
            bufForData.dataSysInfor.PriorCh = data[1];
        }
        /// <summary>
        /// PF按键短按/长按功能
        /// </summary>
        /// <param name="data"></param>
        private void explainSystemData4(byte[] data)
        {
            bufForData.dataSysInfor.PF1Short = data[0];
            bufForData.dataSysInfor.PF1Long = data[1];
            bufForData.dataSysInfor.PF2Short = data[2];
            bufForData.dataSysInfor.PF2Long = data[3];
            bufForData.dataSysInfor.PF3Short = data[4];
            bufForData.dataSysInfor.PF3Long = data[5];
        }
        private void explainProgramPwd(byte[] data)
        {
            int i = 0;
            string str = "";
            byte[] bufferS = new byte[6];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            // Takes up to six bytes and stops at the first zero, so a zero at index 2 gives a
            // two-character string. i ends as the count taken, and a block starting with zero
            // gives an empty password.
            for (i = 0; i < 6; i++)
            {
                if (data[i] == 0)
                {
                    break;
                }
                else
                {
                    bufferS[i] = data[i];
                }
            }
            if (i > 0)
            {
                str = asciiEncoding.GetString(bufferS, 0, i);
            }
            bufForData.dataSysInfor.ProgramPwd = str;
            bufForData.dataSysInfor.OptPwd = str;
            // ProgramPwd and OptPwd both take the decoded password, and byte 6 goes to Pd
            // unchanged.
            bufForData.dataSysInfor.Pd = data[6];//密码是否加密
        }
        /// <summary>
        /// 解析DTMF设置
        /// </summary>
        /// <param name="data"></param>
        private void explainDTMFData1(byte[] data)
        {
            // Offsets match loadDTMFData1: three values are stored minus 1 and DtmfPreloadTime
            // minus 5. Byte 4 packs SideTone in bit 7, RemoteKillType in bit 6 and AutoResponse in
            // bits 4 and 5.
            bufForData.dataDtmf.SpeedSendDtmf = data[0 + 0] - 1;
            bufForData.dataDtmf.DtmfPreloadTime = data[1 + 0] - 5;
            bufForData.dataDtmf.FirstWordTime = data[2 + 0] - 1;
            bufForData.dataDtmf.FirstWordDelayTime = data[3 + 0] - 1;
            bufForData.dataDtmf.SideTone = (data[4 + 0] & 0x80) >> 7;

            bufForData.dataDtmf.RemoteKillType = (data[4 + 0] & 0x40) >> 6;
            bufForData.dataDtmf.AutoResponse = (data[4 + 0] & 0x30) >> 4;

            bufForData.dataDtmf.CallGroupWord = data[5 + 0];
            bufForData.dataDtmf.AutoResetTime = data[6 + 0];
        }
        private string explainDTMFWordData(byte[] data1, byte[] data2)
        {
            // data1[0] is the digit count; up to seven codes follow in data1 and the rest come
            // from data2[0]. A count of 10 takes data1[1..7] and then data2[0..2]. Codes map
            // through TABLE_DTMF_WORD; a code outside the table throws, and the catch returns the
            // string built so far.
            int imax = data1[0];
            string str = "";
            try
            {
                if (imax > 7)
                {
                    int i = 1;
                    for (; i < 8; i++)
                    {
                        str += TABLE_DTMF_WORD[data1[i]];
                    }
                    for (i = 0; i < ((imax + 1) - 8); i++)
                    {
                        str += TABLE_DTMF_WORD[data2[i]];
                    }
                }
                else if (imax > 0)
                {
                    int i = 1;
                    for (; i < (imax + 1); i++)
                    {
                        str += TABLE_DTMF_WORD[data1[i]];
                    }
                }
                else
                {
                    str = "";
                }
            }
            catch
            {

            }
            return str;

        }
        private string explainStorageData(byte[] data1, byte[] data2)
        {
            string str = "";
            try
            {
                // Up to 16 codes, eight per array, ending at the first 0xFF; a code outside the
                // table ends decoding with the text built so far.
                for (int i = 0; i < 0x08; i++)
                {
                    if (data1[i] == 0xff)
                    {
                        return str;
                    }
                    else
                    {
                        str +=
                            TABLE_DTMF_WORD[data1[i]];
                    }
                }
                for (int i = 0; i < 0x08; i++)
                {
                    if (data2[i] == 0xff)
                    {
                        return str;
                    }
                    else
                    {
                        str +=
                            TABLE_DTMF_WORD[data2[i]];
                    }
                }
            }
            catch
            {

            }
            return str;
        }
        private void explainInsertData(byte[] data1,byte[] data2)
        {
            int i = 0;
            string str = "";
            byte[] bufferS = new byte[16];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            // Copies printable bytes (32 to 126) of the first half until the first other byte,
            // then copies the second half the same way from index 8. The length comes from where
            // the second loop stops, so it is at least 8. A stored name of seven characters plus a
            // zero, with a zeroed second half, decodes to those seven characters and one zero
            // byte, the form the names in readInfo are written in.
            for (i = 0; i < 8; i++)
            {
                if (data1[i] < 32 || data1[i] > 126)
                {
                    bufferS[i] = 0;
                    break;
                }
                else
                {
                    bufferS[i] = data1[i];
                }
            }
            for (i = 8; i < 16; i++)
            {
                if (data2[i - 8] < 32 || data2[i - 8] > 126)
                {
                    break;
                }
                else
                {
                    bufferS[i] =
                        data2[i - 8];
                }
            }
            if (i > 0)
            {
                str = asciiEncoding.GetString(bufferS, 0, i);
            }
            bufForData.dataRadioInfo.Embeddedinformation = str;
        }
        private void explainRadioVersion(byte[] data)
        {
            int i = 0;
            string str = "";
            byte[] bufferS = new byte[16];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            // Takes up to six printable bytes and stops at the first other byte; the string's
            // length is that count.
            for (i = 0; i < 6; i++)
            {
                if (data[i] < 32 || data[i] > 126)
                {
                    bufferS[i] = 0;
                    break;
                }
                else
                {
                    bufferS[i] = data[i];
                }
            }
            if (i > 0)
            {
                str = asciiEncoding.GetString(bufferS, 0, i);
            }
            bufForData.dataRadioInfo.SoftwareVersion = str;
        }
        /// <summary>
        /// 解析握手应答中的频段
        /// </summary>
        /// <param name="data"></param>
        private void explainFreqBand(byte[] data)
        {
            // Reads reply byte 10 (index handshake_cmd_len + 9). Values 0 to 3 are stored, and any
            // other value leaves FrequencyBand unchanged; the >= 0 test always holds for a byte.
            if ((data[handshake_cmd_len + 9] >= 0) && data[handshake_cmd_len + 9] < 4)
            {
                bufForData.dataRadioInfo.FrequencyBand = data[handshake_cmd_len + 9];
            }
        }
        private void explainRadioInfo(byte[] data1,byte[] data2)
        {
            #region
            int i = 0;
            string str = "";
            byte[] bufferS = new byte[16];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            // Serial number: up to 8 printable bytes from data1, then up to 4 from data2 starting
            // at index 8. As in explainInsertData, the length comes from the second loop, so the
            // result is 8 to 12 characters, with zero bytes filling any gap left by a short first
            // half.
            for (i = 0; i < 8; i++)
            {
                if (data1[i] < 32 || data1[i] > 126)
                {
                    break;
                }
                else
                {
                    bufferS[i] = data1[i];
                }
            }
            for (i = 8; i < 12; i++)
            {
                if (data2[i - 8] < 32 || data2[i - 8] > 126)
                {
                    break;
                }
                else
                {
                    bufferS[i] =data2[i - 8];
                }
            }
            if (i > 0)
            {
                str = asciiEncoding.GetString(bufferS, 0, i);
            }
            bufForData.dataRadioInfo.SerialNumber = str;
            #endregion
        }
        byte[] caculateFreqForTx(string freq)
        {
            byte[] datas = new byte[4];
            uint value = 0;

            try
            {
                // Parses a decimal frequency and scales it by 1,000,000 before splitting it into
                // four little-endian bytes: 446.00625 becomes 446006250, which caculateFreq prints
                // back as 446.006250. Text that does not parse, including an empty string, gives
                // four 0xFF bytes.
                double val = double.Parse(freq);
                value = (uint)Math.Round(val * 1000000);
                datas[3] = (byte)(value >> 24);
                datas[2] = (byte)(value >> 16);
                datas[1] = (byte)(value >> 8);
                datas[0] = (byte)(value);
            }
            catch
            {

                datas[0] = 0xFF;
                datas[1] = 0xFF;
                datas[2] = 0xFF;
                datas[3] = 0xFF;
            }
            return datas;
        }
        byte[] caculateSubAudio(string strDat)
        {
            byte[] dat = new byte[2];
            if ('D' == strDat[0] && 5 == strDat.Length)
            {
                int a1 = Int32.Parse(strDat[1].ToString());
                int a2 = Int32.Parse(strDat[2].ToString());
                int a3 = Int32.Parse(strDat[3].ToString());
                int value = (a1 << 8) | (a2 << 4) | (a3);
                if ('N' == strDat[4])
                {
                    dat[1] = (byte)((value >> 8) | 0x80);
                    dat[0] = (byte)(value);
                }
                else
                {
                    dat[1] = (byte)((value >> 8) | 0xC0);
                    dat[0] = (byte)(value);
                }
            }
            else if ("OFF" == strDat || "Off" == strDat || "关" == strDat)
            {
                dat[0] = 0xFF;
                dat[1] = 0xFF;
            }
            else
            {
                // Removes the point assumed to sit one place from the end and stores four BCD
                // digits: 88.5 becomes 885, with low byte 0x85 and high byte 0x08. Text that is
                // too short or not numeric throws from Remove or ushort.Parse.
                int dotIndex = strDat.Length - 2;
                strDat =strDat.Remove(dotIndex, 1);
                ushort ctcssValue = ushort.Parse(strDat);
                byte bit0 = (byte)(ctcssValue % 10);
                byte bit1 = (byte)((ctcssValue % 100) / 10);
                byte bit2 = (byte)((ctcssValue % 1000) / 100);
                byte bit3 = (byte)(ctcssValue / 1000);
                dat[0] = (byte)((bit1 << 4) | bit0);
                dat[1] = (byte)((bit3 << 4) | bit2);
            }
            return dat;
        }
        private void loadSystemData1(byte[] buffer,DataSystemInfo data)
        {
            //TOT Timer 15-300s
            buffer[7] = (byte)data.ToT;
            //Warning period1-10s
            buffer[8] = (byte)data.TOTAlarm;
            //TOT resume5-45s 5s recycle
            buffer[9] = (byte)data.TOTKeyAgain;
            //Rec resume5-30s 5s recycle
            buffer[10] = (byte)data.ToTResume;
            //Squech0-9
            buffer[11] = (byte)data.Sql;
            // Mic sens0.9
            buffer[12] = (byte)data.VoxLv;
            //Vox delay0.5-2.0
            buffer[13] = (byte)(data.VoxDelay + 1);
            // Bytes 7 to 14 match data bytes 0 to 7 in explainSystemData1; Save goes in the last
            // byte.
            buffer[14] = (byte)data.Save;
        }
        private void loadSystemData2(byte[] buffer, DataSystemInfo data)
        {
            // Byte 7 is cleared before packing, so dat1's 0xFF does not survive. A value wider
            // than its field runs into the neighbouring bits: Voice 4 sets bit 7, the Beep bit.
            buffer[7] = 0;
            buffer[7] |= (byte)(data.Beep << 7);
            buffer[7] |= (byte)(data.Voice << 5);
            buffer[7] |= (byte)(data.Tail);
            buffer[8] = 0;
            buffer[8] |= (byte)(data.Jmp);
        }
        private void loadSystemData3(byte[] buffer,DataSystemInfo data)
        {
            //扫描模式、优先信道
            buffer[7] = (byte)data.Scanmode;
            // Bytes 9 to 14 are set to zero rather than left at 0xFF.
            buffer[8] = (byte)data.PriorCh;
            buffer[9] = 0;
            buffer[10] = 0;
            buffer[11] = 0;
            buffer[12] = 0;
            buffer[13] = 0;
            buffer[14] = 0;
        }
        private void loadSystemData4(byte[] buffer, DataSystemInfo data)
        {
            buffer[7] = (byte)data.PF1Short;
            buffer[8] = (byte)data.PF1Long;
            buffer[9] = (byte)data.PF2Short;
            buffer[10] = (byte)data.PF2Long;
            buffer[11] = (byte)data.PF3Short;
            buffer[12] = (byte)data.PF3Long;
            // Bytes 13 and 14 are set to 0xFF explicitly.
            buffer[13] = 0xff;
            buffer[14] = 0xff;
        }
        /// <summary>
        /// 写入编程密码
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="data"></param>
        private void loadProgramPwd(byte[] buffer, DataSystemInfo data)
        {
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            // Zeroes bytes 7 to 12 and copies the password's ASCII bytes from byte 7 on, so up to
            // six characters fit the range explainProgramPwd reads. writeInfo sets byte 13
            // afterwards, replacing a seventh character. More than eight characters runs past dat2
            // and throws.
            byte[] asciiBytes = asciiEncoding.GetBytes(data.ProgramPwd);
            buffer[7] = 0;
            buffer[8] = 0;
            buffer[9] = 0;
            buffer[10] = 0;
            buffer[11] = 0;
            buffer[12] = 0;
            for (int i = 0; i < asciiBytes.Length; i++)
            {
                buffer[(i + 4 + 3)] = asciiBytes[i];
            }
        }
        private void loadDTMFData1(byte[] buffer,DataDTMF data)
        {
            // Reverses explainDTMFData1: three values go out plus 1 and DtmfPreloadTime plus 5,
            // byte 11 is cleared before the bits are packed, and byte 14 is 0xFF.
            buffer[7] = (byte)(data.SpeedSendDtmf + 1);
            buffer[8] = (byte)(data.DtmfPreloadTime + 5);
            buffer[9] = (byte)(data.FirstWordTime + 1);
            buffer[10] = (byte)(data.FirstWordDelayTime + 1);
            buffer[11] = 0;
            buffer[11] |= (byte)(data.SideTone << 7);
            buffer[11] |= (byte)(data.RemoteKillType << 6);
            buffer[11] |= (byte)(data.AutoResponse << 4);
            buffer[12] = (byte)(data.CallGroupWord);
            buffer[13] = (byte)(data.AutoResetTime);
            buffer[14] = 0xff;
        }

        private byte[] setDTMFWord2Hex(string str)
        {
            byte[] dataT1 ={ 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
            // Byte 0 is the length, and each character's code follows: digits give 0 to 9, A to D
            // give 10 to 13 (A, 0x41, minus 0x37 is 10), * gives 14 and # gives 15, matching
            // TABLE_DTMF_WORD. Other characters leave 0xFF, and more than ten characters run past
            // the 11-byte array.
            dataT1[0] = (byte)str.Length;
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            byte[] tBuffer = asciiEncoding.GetBytes(str);
            for (int i = 0; i < str.Length; i++)
            {
                if ((tBuffer[i] >= 0x30) && (tBuffer[i] <= 0x39))
                {
                    dataT1[i + 1] = (byte)(tBuffer[i] - 0x30);
                }
                else if ((tBuffer[i] >= 0x41) && (tBuffer[i] <= 0x44))
                {
                    dataT1[i + 1] = (byte)(tBuffer[i] - 0x37);
                }
                else if (tBuffer[i] == 0x2a)
                {
                    dataT1[i + 1] = 14;
                }
                else if (tBuffer[i] == 0x23)
                {
                    dataT1[i + 1] = 15;
                }
            }
            return dataT1;
        }
        private byte[] setAutoDialStorage(string str)
        {
            byte[] dataT ={ 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            byte[] tBuffer = asciiEncoding.GetBytes(str);
            // Sixteen code slots prefilled with 0xFF. Digits map to 0 to 9, and every other
            // character is reduced by 0x37, which lands inside the table only for A to F.
            for (int i = 0; i < str.Length; i++)
            {
                if ((tBuffer[i] >= 0x30) && (tBuffer[i] <= 0x39))
                {
                    dataT[i] = (byte)(tBuffer[i] - 0x30);
                }
                else
                {
                    dataT[i] = (byte)(tBuffer[i] - 0x37);
                }
            }
            return dataT;
        }
        private byte[] setInsertData(DataRadioInfo data)
        {
            // A zero-padded 16-byte image of the embedded text; text longer than 16 ASCII bytes
            // throws.
            byte[] buffer = new byte[16];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            byte[] datb = asciiEncoding.GetBytes(data.Embeddedinformation);
            for (int i = 0; i < datb.Length; i++)
            {
                buffer[i] = datb[i];
            }
            return buffer;
        }
        private byte[] setRadioInfo1(DataRadioInfo data)
        {
            // A zero-padded 12-byte image of the serial number, which writeInfo1 splits 8 + 4 over
            // two blocks.
            byte[] buffer = new byte[12];
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            byte[] datb = asciiEncoding.GetBytes(
                data.SerialNumber);
            for (int i = 0; i < datb.Length; i++)
            {
                buffer[i] = datb[i];
            }
            return buffer;
        }
        private void checkFreqBand(byte[] buffer,DataRadioInfo data)
        {
            //频段比较，不相等则标记频段不符
            if (buffer[handshake_cmd_len + 9] != (byte)data.FrequencyBand)
            {
                freqBandMismatch = 1;
            }
        }
      
        private void CloseComPort()
        {
            if (sp.IsOpen)
            {
                sp.Close();
            }
        }
        private bool ConfigComPort(string pName)
        {
            // Returns false when Open throws, leaving the port closed with these settings applied.
            sp.PortName = pName;
            sp.BaudRate = 9600; //波特率，可自行设置
            sp.DataBits = 8;
            sp.Parity = Parity.None;
            sp.StopBits = StopBits.One;
            sp.WriteBufferSize = 1024;
            sp.ReadBufferSize = 1024;
            sp.DtrEnable = true;
            sp.RtsEnable = true;
            try
            {
                sp.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Static, so all instances share one position in the port list. handShake resets it to 0
        /// on entry, and Timer_Elapsed advances it past each port it tries.
        /// </summary>
        private static int pIdx = 0;
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The port list is read on every tick but used only when the handshake moves to
            // another port.
            string[] ports = SerialPort.GetPortNames();
            // A tick does nothing while flagRetry is still set. The read, write and check loops
            // clear it on their next pass, and the branches below clear it themselves except when
            // the session ends.
            if (!flagRetry)
            {
                flagRetry = true;
                // With timesForRetry at 5, the fifth consecutive tick without progress takes it to
                // 0.
                if ((--timesForRetry) == 0)
                {
                    // The fallback applies only while a handshake reply is awaited and
                    // FormRadioInformation.myt390s is 2; in every other case reaching zero ends
                    // the session.
                    if ((state == STATE.STATE_HANDSHAKE2 ||
                         state == STATE.STATE_Q75_HANDSHAKE2)
                        && FormRadioInformation.myt390s == 2)
                    {
                        // On the first exhaustion it switches to the Q75 handshake with a fresh
                        // count; readInfo later sees flagReadProtocol and uses the Q75 read.
                        if (!flagReadProtocol)
                        {
                            flagReadProtocol = true;
                            timesForRetry = 5;
                            flagRetry = false;
                            state = STATE.STATE_Q75_HANDSHAKE1;
                        }
                        else
                        {
                            // On the second exhaustion, after the Q75 handshake has also failed,
                            // it closes the port and opens the next name in the list through
                            // ConfigComPort, restarting at the standard handshake. Once pIdx has
                            // passed the last name, the session ends.
                            flagReadProtocol = false;
                            this.CloseComPort();
                            if (pIdx < ports.Length)
                            {
                                if (ConfigComPort(ports[pIdx++]))
                                {
                                    timesForRetry = 5;
                                    flagRetry = false;
                                    state = STATE.STATE_HANDSHAKE1;
                                }
                            }
                            else
                            {
                                flagTransmitting = false;
                            }
                        }
                    }
                    else
                    {
                        flagTransmitting = false;
                    }
                }
                else
                {
                    // Before zero, a handshake still waiting for its reply goes back to its send
                    // state, so the command is resent on each tick: sent once, then up to four
                    // more times before the count reaches 0.
                    if (state == STATE.STATE_HANDSHAKE2)
                    {
                        state = STATE.STATE_HANDSHAKE1;
                    }
                    if (state == STATE.STATE_Q75_HANDSHAKE2)
                    {
                        state = STATE.STATE_Q75_HANDSHAKE1;
                    }
                    flagRetry = false;
                }
            }
        }
    }
}
