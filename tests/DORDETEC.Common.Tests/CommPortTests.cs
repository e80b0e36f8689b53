using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DORDETEC.Common;
using Xunit;

namespace DORDETEC.Common.Tests
{
    /// <summary>
    /// Runs CommPort on the kernel32 stand-in, with socat making a null-modem pair COM1-COM2 of
    /// pseudo-terminals in a temporary COMPORT_DIR for each test.
    /// </summary>
    public class CommPortTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process socat;

        public CommPortTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("COMPORT_DIR", dir);
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + dir + "/COM1 pty,raw,echo=0,link=" + dir + "/COM2")
            { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(dir + "/COM1") && File.Exists(dir + "/COM2")); i++)
                Thread.Sleep(50);
        }

        public void Dispose()
        {
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }

        private static CommPort Open(string portNum)
        {
            CommPort port = new CommPort
            {
                PortNum = portNum,
                BaudRate = 115200,
                Parity = ParityType.Even,
                StopBits = StopBitsType.Two,
                RTSFlow = true,
                CTSFlow = true,
                ReadTimeout = 300
            };
            port.Open();
            return port;
        }

        private static int WaitForData(CommPort port, int count)
        {
            for (int i = 0; i < 100 && port.HasReceiveData() < count; i++)
                Thread.Sleep(20);
            return port.HasReceiveData();
        }

        [Fact]
        public void TwoPortsPassBytesEachWay()
        {
            CommPort com1 = Open("COM1");
            CommPort com2 = Open("COM2");
            Assert.True(com1.Opened);

            Assert.Equal(4, com1.Write(new byte[] { 0x01, 0x00, 0xFF, 0x7E }));
            Assert.Equal(4, WaitForData(com2, 4));
            Assert.Equal(new byte[] { 0x01, 0x00, 0xFF, 0x7E }, com2.Read(4));
            Assert.Equal(0, com2.HasReceiveData());

            Assert.Equal(3, com2.Write(new byte[] { 0xAA, 0x55, 0x0D }));
            Assert.Equal(3, WaitForData(com1, 3));
            Assert.Equal(new byte[] { 0xAA, 0x55, 0x0D }, com1.Read(10));

            com1.Close();
            com2.Close();
            Assert.False(com1.Opened);
        }

        [Fact]
        public void ReadWithNothingSentReturnsEmptyOnceReadTimeoutHasPassed()
        {
            CommPort com1 = Open("COM1");
            Stopwatch watch = Stopwatch.StartNew();
            Task<byte[]> read = Task.Run(() => com1.Read(8));
            Assert.True(read.Wait(3000), "Read did not return");
            Assert.Empty(read.Result);
            Assert.InRange(watch.ElapsedMilliseconds, 290, 3000);
            com1.Close();
        }

        [Fact]
        public void OpenFailsForAMissingPortAHeldPortOrAByteSizeThePortCannotTake()
        {
            CommPort missing = new CommPort { PortNum = "COM9" };
            Assert.Throws<ApplicationException>(() => missing.Open());
            Assert.False(missing.Opened);

            CommPort com1 = Open("COM1");
            Assert.Throws<ApplicationException>(() => Open("COM1"));
            com1.Close();

            CommPort nineBits = new CommPort { PortNum = "COM1", ByteSize = 9 };
            Assert.Throws<ApplicationException>(() => nineBits.Open());
            Assert.False(nineBits.Opened);
            // The handle that the failed Open still holds is released by the next Open.
            nineBits.ByteSize = 8;
            nineBits.Open();
            Assert.True(nineBits.Opened);
            nineBits.Close();
            Open("COM1").Close();
        }

        [Fact]
        public void CallsBeforeOpenThrowAndASecondCloseDoesNothing()
        {
            CommPort port = new CommPort { PortNum = "COM1" };
            Assert.Equal("COM not opened！", Assert.Throws<ApplicationException>(() => port.Read(1)).Message);
            Assert.Equal("COM not opened！", Assert.Throws<ApplicationException>(() => port.Write(new byte[] { 1 })).Message);
            Assert.Equal("COM not opened！", Assert.Throws<ApplicationException>(() => port.HasReceiveData()).Message);

            port.Open();
            port.Close();
            port.Close();
            Assert.False(port.Opened);
            Assert.Throws<ApplicationException>(() => port.Read(1));
        }

        [Fact]
        public void SendDelayKeepsWritesApart()
        {
            CommPort com1 = Open("COM1");
            com1.SendDelayFlg = true;
            com1.SendDelayMilliseconds = 200;
            com1.Write(new byte[] { 1 });
            Stopwatch watch = Stopwatch.StartNew();
            com1.Write(new byte[] { 2 });
            Assert.InRange(watch.ElapsedMilliseconds, 190, 3000);
            com1.Close();
        }

        [Fact]
        public void HasConnectDeviceWhileThePeerIsThere()
        {
            CommPort com1 = Open("COM1");
            Assert.True(com1.HasConnectDevice());
            socat.Kill();
            socat.WaitForExit();
            Assert.False(com1.HasConnectDevice());
            com1.Close();
            Assert.False(com1.HasConnectDevice());
        }
    }
}
