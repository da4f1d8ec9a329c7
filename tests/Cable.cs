/*
 * Joins two pseudo-terminals through a socat process, naming them by symbolic links in a new temp
 * folder, so two serial ports talk as if cabled; Dispose kills the process, ending the link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace CPS_NoneDisplay.Tests
{
    /// <summary>
    /// A virtual serial cable made by socat: the stand-in radio opens RadioEnd, the program ProgramEnd.
    /// </summary>
    sealed class Cable : IDisposable
    {
        public readonly string RadioEnd;
        public readonly string ProgramEnd;
        readonly Process socat;

        public Cable()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cable-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            RadioEnd = Path.Combine(dir, "A");
            ProgramEnd = Path.Combine(dir, "B");
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + RadioEnd + " pty,raw,echo=0,link=" + ProgramEnd) { UseShellExecute = false });
            // Polls at most 100 times, 50 ms apart, about five seconds, and goes on even if a link
            // is still missing, so opening that end fails later.
            for (int i = 0; i < 100 && !(File.Exists(RadioEnd) && File.Exists(ProgramEnd)); i++)
            {
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
        }
    }
}
