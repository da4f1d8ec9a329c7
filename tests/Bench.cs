using System;
using CPS_NoneDisplay.Data;
using RadioStub;

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// One cable with a fresh stand-in radio on one end and the program's port on the other.
    /// </summary>
    sealed class Bench : IDisposable
    {
        readonly Cable cable = new Cable();
        readonly Radio radio;
        MySerialPort port;

        public Bench(string model, int band, bool echo = false, int replyDelay = 0)
        {
            if (model != null)
            {
                radio = new Radio(cable.RadioEnd, model, band);
                radio.Echo = echo;
                radio.ReplyDelay = replyDelay;
            }
        }

        /// <summary>Starts the radio, opens the port as the main window does and makes the session.</summary>
        public WriFreq Session(DataApplication data, WRIFREQ_DIR dir)
        {
            if (radio != null)
            {
                radio.Start();
            }
            port = FormMain.ConfigPort(cable.ProgramEnd);
            port.Open();
            return new WriFreq(port, data, dir);
        }

        public void Put(int addr, params byte[] bytes)
        {
            bytes.CopyTo(radio.Memory, addr);
        }

        public byte[] Get(int addr, int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(radio.Memory, addr, bytes, 0, count);
            return bytes;
        }

        public void Dispose()
        {
            if (port != null && port.IsOpen)
            {
                port.Close();
            }
            if (radio != null)
            {
                radio.Stop();
            }
            cable.Dispose();
        }
    }
}
