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
        public readonly Radio Radio;
        MySerialPort port;

        public Bench(string model, int band)
        {
            if (model != null)
            {
                Radio = new Radio(cable.RadioEnd, model, band);
            }
        }

        /// <summary>Starts the radio, opens the port as the main window does and makes the session.</summary>
        public WriFreq Session(DataApplication data, WRIFREQ_DIR dir)
        {
            if (Radio != null)
            {
                Radio.Start();
            }
            port = FormMain.ConfigPort(cable.ProgramEnd);
            port.Open();
            return new WriFreq(port, data, dir);
        }

        public void Put(int addr, params byte[] bytes)
        {
            bytes.CopyTo(Radio.Memory, addr);
        }

        public byte[] Get(int addr, int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(Radio.Memory, addr, bytes, 0, count);
            return bytes;
        }

        public void Dispose()
        {
            if (port != null && port.IsOpen)
            {
                port.Close();
            }
            if (Radio != null)
            {
                Radio.Stop();
            }
            cable.Dispose();
        }
    }
}
