/*
 * Drives WriFreq sessions end to end against the test radio over a virtual cable. Each test fills
 * the radio's memory or the program's data, runs one session, and checks the result and the other
 * side. Both protocols are covered, the framed one and the unframed one spoken for model name Q75,
 * plus refusals and a silent line. The program's static fields are shared, so they are reset
 * around each test, and the assembly attribute runs tests one at a time.
 */
using System;
using System.Text;
using CPS_NoneDisplay.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so the constructor and
    /// Dispose both reset the shared fields to an empty operating password and model index 0.
    /// </summary>
    public class WriFreqTests : IDisposable
    {
        public WriFreqTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            FormSystemInfo.systemInfoDat = new DataSystemInfo();
            FormRadioInformation.myt390s = 0;
        }

        static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// Packs a receive and a transmit frequency as two four-byte integers in machine byte
        /// order, one 8-byte row; for example, 446006250 is expected back as "446.006250".
        /// </summary>
        static byte[] Hz(uint rx, uint tx)
        {
            byte[] bytes = new byte[8];
            BitConverter.GetBytes(rx).CopyTo(bytes, 0);
            BitConverter.GetBytes(tx).CopyTo(bytes, 4);
            return bytes;
        }

        /// <summary>
        /// Runs once plain and once with the test radio echoing each command ahead of its answer,
        /// so the reader must cope with its own command bytes coming back first.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadsTheWholeRadio(bool echo)
        {
            using (Bench bench = new Bench("MYT-390", 2, echo))
            {
                // Channel 0 spans two rows, frequencies at 0x000 and tones and settings at 0x008;
                // channel 1 starts at 0x010, so each channel takes 16 bytes.
                bench.Put(0x000, Hz(446006250, 446106250));
                bench.Put(0x008, 0x85, 0x08, 0x23, 0x80, 0xA6, 0x53, 0x42, 0xFF);
                bench.Put(0x010, Hz(145500000, 145500000));
                bench.Put(0x018, 0x54, 0xC7, 0xFF, 0xFF, 0x40, 0x00, 0x00, 0xFF);
                // The test radio accepts a handshake whose six password bytes match the first six
                // here; the same bytes are expected back as both ProgramPwd and OptPwd.
                bench.Put(0x200, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x00, 0xFF);
                // Settings bytes map to fields in order, but not every one raw: the seventh byte,
                // 3, is expected as VoxDelay 2.
                bench.Put(0x208, 4, 2, 3, 1, 5, 6, 3, 1);
                bench.Put(0x210, 0xA3, 0x02);
                bench.Put(0x218, 1, 5);
                bench.Put(0x220, 1, 2, 3, 4, 5, 6);
                // The serial number sits at 992 and the embedded text at 1008; the zero inside the
                // text's eight bytes is expected to stay in Embeddedinformation.
                bench.Put(992, Ascii("SN0123456789"));
                bench.Put(1008, Ascii("CCTX-11\0"));
                FormSystemInfo.systemInfoDat.OptPwd = "123456";

                // The program end is opened only after the radio thread has started; read results
                // are taken from bufForData.
                WriFreq wF = bench.Session(new DataApplication(), WRIFREQ_DIR.DIR_READ);
                Assert.Equal(RESULT_STATE.SUCCESS, wF.DoIt());

                DataApplication d = wF.bufForData;
                DataChannelInfo ch = d.dataChannelInfor[0];
                Assert.Equal(new object[] { "446.006250", "446.106250", "88.5", "D023N" },
                    new object[] { ch.RxFreq, ch.TxFreq, ch.RxCtsDcs, ch.TxCtsDcs });
                Assert.Equal(new[] { 1, 0, 1, 0, 1, 1, 0, 1, 1, 3, 0, 1, 0, 2 },
                    new[] { ch.PowerMode, ch.BandWide, ch.ScanAdd, ch.AutoScan, ch.OptSignal, ch.PttID, ch.Cepstrum,
                        ch.EscapeNet, ch.BusyLock, ch.SqueryMode, ch.Compand, ch.Scram, ch.JmpFreq, ch.AutoCall });
                ch = d.dataChannelInfor[1];
                Assert.Equal(new object[] { "145.500000", "D754I", "Off", 1 },
                    new object[] { ch.RxFreq, ch.RxCtsDcs, ch.TxCtsDcs, ch.BandWide });
                // Slot 2 stays 0xFF from the test radio's start, and an unprogrammed channel is
                // expected as empty text.
                Assert.Equal("", d.dataChannelInfor[2].RxFreq);

                DataSystemInfo s = d.dataSysInfor;
                Assert.Equal(new object[] { "123456", "123456", 0 }, new object[] { s.ProgramPwd, s.OptPwd, s.Pd });
                Assert.Equal(new[] { 4, 2, 3, 1, 5, 6, 2, 1, 1, 1, 3, 2, 1, 5, 1, 2, 3, 4, 5, 6 },
                    new[] { s.ToT, s.TOTAlarm, s.TOTKeyAgain, s.ToTResume, s.Sql, s.VoxLv, s.VoxDelay, s.Save,
                        s.Beep, s.Voice, s.Tail, s.Jmp, s.Scanmode, s.PriorCh,
                        s.PF1Short, s.PF1Long, s.PF2Short, s.PF2Long, s.PF3Short, s.PF3Long });

                DataRadioInfo r = d.dataRadioInfo;
                Assert.Equal(new object[] { 0, 2, "V1.0", "SN0123456789", "CCTX-11\0", 1 },
                    new object[] { r.Model, r.FrequencyBand, r.SoftwareVersion, r.SerialNumber, r.Embeddedinformation, r.Emb });
            }
        }

        /// <summary>
        /// Writes a data set, then checks the test radio's memory byte for byte, including slots
        /// and fields the data left at defaults, so any change to the write layout fails here.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WritesTheWholeRadioAndVerifiesIt(bool echo)
        {
            using (Bench bench = new Bench("MYT-390", 1, echo))
            {
                DataApplication data = new DataApplication();
                data.dataRadioInfo.FrequencyBand = 1;
                DataChannelInfo ch = data.dataChannelInfor[0];
                // Typed with five decimals, yet expected in memory as exact hertz, 446006250.
                ch.RxFreq = "446.00625";
                ch.TxFreq = "446.10625";
                ch.RxCtsDcs = "88.5";
                ch.TxCtsDcs = "D023N";
                ch.PowerMode = 1;
                ch.ScanAdd = 1;
                ch.SqueryMode = 3;
                ch.AutoCall = 2;
                ch = data.dataChannelInfor[1];
                ch.RxFreq = "145.5";
                ch.TxFreq = "145.5";
                ch.RxCtsDcs = "D754I";
                ch.BandWide = 1;
                data.dataSysInfor.ProgramPwd = "654321";
                data.dataSysInfor.ToT = 4;
                data.dataSysInfor.VoxDelay = 2;
                data.dataSysInfor.Beep = 1;
                data.dataSysInfor.Jmp = 2;
                data.dataSysInfor.PriorCh = 5;
                data.dataSysInfor.PF3Long = 6;
                FormSystemInfo.systemInfoDat = data.dataSysInfor;

                WriFreq wF = bench.Session(data, WRIFREQ_DIR.DIR_WRITE);
                Assert.Equal(RESULT_STATE.SUCCESS, wF.DoIt());

                Assert.Equal(Hz(446006250, 446106250), bench.Get(0x000, 8));
                Assert.Equal(new byte[] { 0x85, 0x08, 0x23, 0x80, 0xA0, 0x03, 0x02, 0xFF }, bench.Get(0x008, 8));
                Assert.Equal(Hz(145500000, 145500000), bench.Get(0x010, 8));
                Assert.Equal(new byte[] { 0x54, 0xC7, 0xFF, 0xFF, 0x40, 0x00, 0x00, 0xFF }, bench.Get(0x018, 8));
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, bench.Get(0x020, 8));
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x00, 0x00, 0xFF }, bench.Get(0x028, 8));
                Assert.Equal(new byte[] { 0x36, 0x35, 0x34, 0x33, 0x32, 0x31, 0x00, 0xFF }, bench.Get(0x200, 8));
                // Fields left at zero give zero bytes, and VoxDelay 2 becomes byte 3, the reverse
                // of the read test's mapping.
                Assert.Equal(new byte[] { 4, 0, 0, 0, 0, 0, 3, 0 }, bench.Get(0x208, 8));
                Assert.Equal(new byte[] { 0x80, 0x02 }, bench.Get(0x210, 2));
                Assert.Equal(new byte[] { 0, 5, 0, 0, 0, 0, 0, 0 }, bench.Get(0x218, 8));
                Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 6, 0xFF, 0xFF }, bench.Get(0x220, 8));
                // The write is expected to copy the program password into OptPwd, so the next
                // session presents the password just written.
                Assert.Equal("654321", FormSystemInfo.systemInfoDat.OptPwd);
            }
        }

        /// <summary>
        /// DoIt1 covers only the radio information; the test radio's second model name is expected
        /// back as Model 1, with Emb 2 for this text.
        /// </summary>
        [Fact]
        public void ReadsTheRadioInformation()
        {
            using (Bench bench = new Bench("MYT-369", 0))
            {
                bench.Put(992, Ascii("SN0123456789"));
                bench.Put(1008, Ascii("CCTX-618"));
                bench.Put(1016, new byte[8]);

                WriFreq wF = bench.Session(new DataApplication(), WRIFREQ_DIR.DIR_READ);
                Assert.Equal(RESULT_STATE.SUCCESS, wF.DoIt1());

                DataRadioInfo r = wF.bufForData.dataRadioInfo;
                Assert.Equal(new object[] { 1, "SN0123456789", "CCTX-618", 2 },
                    new object[] { r.Model, r.SerialNumber, r.Embeddedinformation, r.Emb });
            }
        }

        [Fact]
        public void WritesTheRadioInformation()
        {
            using (Bench bench = new Bench("MYT-390", 0))
            {
                DataApplication data = new DataApplication();
                data.dataRadioInfo.SerialNumber = "SN0123456789";
                data.dataRadioInfo.Embeddedinformation = "CCTX-618";

                WriFreq wF = bench.Session(data, WRIFREQ_DIR.DIR_WRITE);
                Assert.Equal(RESULT_STATE.SUCCESS, wF.DoIt1());

                // Expected layout: the serial number at 992, four untouched 0xFF bytes at 1004,
                // then the embedded text at 1008 padded with zeros to 16 bytes.
                Assert.Equal("SN0123456789", Encoding.ASCII.GetString(bench.Get(992, 12)));
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, bench.Get(1004, 4));
                Assert.Equal("CCTX-618\0\0\0\0\0\0\0\0", Encoding.ASCII.GetString(bench.Get(1008, 16)));
            }
        }

        /// <summary>
        /// Covers the unframed protocol plain, with echo, and with the test radio waiting 50 ms
        /// before each block answer, so the reader must wait out slow replies.
        /// </summary>
        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 0)]
        [InlineData(false, 50)]
        public void ReadsASecondProtocolRadio(bool echo, int replyDelay)
        {
            using (Bench bench = new Bench("Q75", 0, echo, replyDelay))
            {
                // 信道0在0x010：BCD频率，亚音（二进制），配置
                bench.Put(0x010, 0x50, 0x62, 0x00, 0x44, 0x50, 0x62, 0x00, 0x44,
                    0x75, 0x03, 0x13, 0xA0, 0x18, 0x11, 0x00, 0xFF);
                bench.Put(0x020, 0x00, 0x50, 0x45, 0x14, 0x00, 0x50, 0x45, 0x14,
                    0xFF, 0xFF, 0x13, 0x20, 0x00, 0x00, 0x00, 0xFF);
                bench.Put(0x12F, 0x05);
                bench.Put(0x134, 0x07, 0x34, 0x10);
                bench.Put(0x17E, 0x02, 0x80);
                FormRadioInformation.myt390s = 2;

                WriFreq wF = bench.Session(new DataApplication(), WRIFREQ_DIR.DIR_READ);
                Assert.Equal(RESULT_STATE.SUCCESS, wF.DoIt());

                DataApplication d = wF.bufForData;
                DataChannelInfo ch = d.dataChannelInfor[0];
                // Frequency text here has five decimals, against six in the framed reads.
                Assert.Equal(new object[] { "440.06250", "440.06250", "88.5", "D023I", 0, 1, 1, 1, 1 },
                    new object[] { ch.RxFreq, ch.TxFreq, ch.RxCtsDcs, ch.TxCtsDcs, ch.PowerMode, ch.BandWide, ch.BusyLock, ch.JmpFreq, ch.ScanAdd });
                ch = d.dataChannelInfor[1];
                Assert.Equal(new object[] { "144.55000", "Off", "D023N", 1, 0 },
                    new object[] { ch.RxFreq, ch.RxCtsDcs, ch.TxCtsDcs, ch.PowerMode, ch.ScanAdd });
                Assert.Equal(0, d.dataChannelInfor[15].ScanAdd);
                Assert.Equal(1, d.dataChannelInfor[14].ScanAdd);
                DataSystemInfo s = d.dataSysInfor;
                Assert.Equal(new[] { 1, 1, 7, 3, 4, 1 }, new[] { s.Voice, s.Save, s.Sql, s.VoxDelay, s.VoxLv, s.Beep });
                Assert.Equal(2, d.dataRadioInfo.Model);
            }
        }
        /// <summary>
        /// A bench without a radio leaves nothing answering on the other cable end, so the session
        /// must give up with FAIL instead of waiting forever.
        /// </summary>
        [Fact]
        public void NothingAnsweringFails()
        {
            using (Bench bench = new Bench(null, 0))
            {
                WriFreq wF = bench.Session(new DataApplication(), WRIFREQ_DIR.DIR_READ);
                Assert.Equal(RESULT_STATE.FAIL, wF.DoIt());
            }
        }

        /// <summary>
        /// The test radio runs the second model while the reset choice is index 0, so the write is
        /// expected to be refused, leaving 0x000 at 0xFF.
        /// </summary>
        [Fact]
        public void WriteToARadioOfAnotherModelIsRefused()
        {
            using (Bench bench = new Bench("MYT-369", 0))
            {
                WriFreq wF = bench.Session(new DataApplication(), WRIFREQ_DIR.DIR_WRITE);
                Assert.Equal(RESULT_STATE.ILLEAGE_MODEL, wF.DoIt());
                Assert.Equal(0xFF, bench.Get(0x000, 1)[0]);
            }
        }

        /// <summary>
        /// The data keeps FrequencyBand 0 while the test radio reports band 3, so the write is
        /// expected to stop with ILLEAGE_FREDBAND before memory changes.
        /// </summary>
        [Fact]
        public void WriteToARadioOfAnotherBandIsRefused()
        {
            using (Bench bench = new Bench("MYT-390", 3))
            {
                DataApplication data = new DataApplication();
                data.dataChannelInfor[0].RxFreq = "446.00625";
                WriFreq wF = bench.Session(data, WRIFREQ_DIR.DIR_WRITE);
                Assert.Equal(RESULT_STATE.ILLEAGE_FREDBAND, wF.DoIt());
                Assert.Equal(0xFF, bench.Get(0x000, 1)[0]);
            }
        }

        /// <summary>
        /// Seven characters is one more than the six password bytes the test radio compares, so the
        /// session is expected to report ILLEGAL_DATA.
        /// </summary>
        [Fact]
        public void OperatingPasswordOverSixCharactersIsIllegalData()
        {
            using (Bench bench = new Bench("MYT-390", 0))
            {
                FormSystemInfo.systemInfoDat.OptPwd = "1234567";
                WriFreq wF = bench.Session(new DataApplication(), WRIFREQ_DIR.DIR_READ);
                Assert.Equal(RESULT_STATE.ILLEGAL_DATA, wF.DoIt());
            }
        }
    }
}
