// Stand-in for the radio (MYT-390, MYT-369, or one that speaks the second protocol, "Q75"). It is not
// the radio: it plays the radio's side of the two serial protocols as WriFreq reads them, on one end
// of a virtual cable, over a 1024-byte memory that lives as long as it runs.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace RadioStub
{
    public class Radio
    {
        public readonly byte[] Memory = new byte[1024];
        readonly string model;
        readonly byte band;
        readonly SerialPort port;
        Thread thread;
        volatile bool running;
        readonly List<byte> heard = new List<byte>();

        /// <summary>Each answer goes out behind the bytes of the command it answers, as on a cable that echoes.</summary>
        public bool Echo;
        /// <summary>Milliseconds the second protocol waits before it answers a block read.</summary>
        public int ReplyDelay;

        static readonly byte[] ServiceKey = Encoding.ASCII.GetBytes("XY@16\0");
        static readonly byte[] Version = Encoding.ASCII.GetBytes("V1.0");
        static readonly byte[] Identification = Encoding.ASCII.GetBytes("Q75RADIO");

        public Radio(string portName, string model, int band)
        {
            this.model = model;
            this.band = (byte)band;
            for (int i = 0; i < Memory.Length; i++)
            {
                Memory[i] = 0xFF;
            }
            // 密码区 0x200-0x207 为零：没有密码
            Array.Clear(Memory, 0x200, 8);
            port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            port.ReadTimeout = 100;
        }

        public static void Main(string[] args)
        {
            Radio radio = new Radio(args[0], args.Length > 1 ? args[1] : "MYT-390", args.Length > 2 ? int.Parse(args[2]) : 0);
            radio.Echo = args.Length > 3 && args[3] == "echo";
            radio.Start();
            Console.WriteLine("radio stand-in " + radio.model + " on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            port.Open();
            running = true;
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            running = false;
            thread.Join();
            port.Close();
        }

        void Run()
        {
            try
            {
                if (model == "Q75")
                {
                    RunSecondProtocol();
                }
                else
                {
                    RunFirstProtocol();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        byte Next()
        {
            while (running)
            {
                try
                {
                    byte b = (byte)port.ReadByte();
                    if (Echo)
                    {
                        heard.Add(b);
                    }
                    return b;
                }
                catch (TimeoutException)
                {
                }
            }
            throw new OperationCanceledException();
        }

        void Send(params byte[] data)
        {
            data = Echoed(data);
            port.Write(data, 0, data.Length);
        }

        byte[] Echoed(byte[] data)
        {
            heard.AddRange(data);
            data = heard.ToArray();
            heard.Clear();
            return data;
        }

        static bool Same(byte[] a, int offset, byte[] b, int bOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (a[offset + i] != b[bOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        // 帧：0x24、后续字节数、0x01、命令……
        void RunFirstProtocol()
        {
            byte[] ack = { 0x24, 0x02, 0x01, 0x06 };
            byte[] nak = { 0x24, 0x02, 0x01, 0x15 };
            while (true)
            {
                if (Next() != 0x24)
                {
                    continue;
                }
                byte[] frame = new byte[Next()];
                for (int i = 0; i < frame.Length; i++)
                {
                    frame[i] = Next();
                }
                if (frame.Length == 10 && frame[1] == 0x02 && Encoding.ASCII.GetString(frame, 2, 7) == "CONNECT")
                {
                    byte[] reply = new byte[16];
                    reply[0] = 0x24;
                    reply[1] = 0x0E;
                    reply[2] = 0x01;
                    Encoding.ASCII.GetBytes(model, 0, 7, reply, 3);
                    reply[10] = band;
                    reply[11] = 0x00;
                    Version.CopyTo(reply, 12);
                    // WriFreq takes the leading 0x24 on its own before it waits for the rest, so
                    // it goes first, as the first byte on a wire arrives before the rest.
                    reply = Echoed(reply);
                    port.Write(reply, 0, 1);
                    Thread.Sleep(20);
                    port.Write(reply, 1, reply.Length - 1);
                }
                else if (frame.Length == 8)
                {
                    bool ok = Same(frame, 2, Memory, 0x200, 6) || Same(frame, 2, ServiceKey, 0, 6);
                    Send(ok ? ack : nak);
                }
                else if (frame.Length == 5 && Encoding.ASCII.GetString(frame, 2, 3) == "END")
                {
                    if (frame[1] == 0x57)
                    {
                        // 写完后电台保存数据需要一点时间
                        Thread.Sleep(100);
                    }
                    Send(ack);
                }
                else if (frame.Length == 5 && frame[1] == 0x52)
                {
                    int addr = (frame[2] << 8) | frame[3];
                    byte[] reply = new byte[15];
                    Array.Copy(new byte[] { 0x24, 0x0D, 0x01, 0x52, frame[2], frame[3], 0x08 }, reply, 7);
                    Array.Copy(Memory, addr, reply, 7, 8);
                    Send(reply);
                }
                else if (frame.Length == 13 && frame[1] == 0x57)
                {
                    int addr = (frame[2] << 8) | frame[3];
                    Array.Copy(frame, 5, Memory, addr, 8);
                    Send(ack);
                }
            }
        }

        // 没有帧格式；收到"PRXURAM"之前什么都不回
        void RunSecondProtocol()
        {
            byte[] window = new byte[7];
            while (true)
            {
                Array.Copy(window, 1, window, 0, 6);
                window[6] = Next();
                // 握手之前不回答的字节没有回声
                heard.Clear();
                if (Encoding.ASCII.GetString(window) != "PRXURAM")
                {
                    continue;
                }
                if (Echo)
                {
                    heard.AddRange(window);
                }
                Send(0x06);
                bool inSession = true;
                while (inSession)
                {
                    byte cmd = Next();
                    if (cmd == 0x02)
                    {
                        Send(Identification);
                    }
                    else if (cmd == 0x06)
                    {
                        Send(0x06);
                    }
                    else if (cmd == 0x52)
                    {
                        byte ah = Next();
                        byte al = Next();
                        byte len = Next();
                        byte[] reply = new byte[4 + len];
                        reply[0] = 0x57;
                        reply[1] = ah;
                        reply[2] = al;
                        reply[3] = len;
                        Array.Copy(Memory, (ah << 8) | al, reply, 4, len);
                        Thread.Sleep(ReplyDelay);
                        Send(reply);
                    }
                    else if (cmd == 0x45)
                    {
                        inSession = false;
                    }
                }
                Array.Clear(window, 0, 7);
            }
        }
    }
}
