using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
namespace autoRevert.Tests
{
    /// <summary>
    /// Drives the built program in a pseudo-terminal (util-linux script), as a user at the keyboard does.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly Process _process = new Process();
        private readonly List<string> _lines = new List<string>();

        public ProgramTests()
        {
            _process.StartInfo = new ProcessStartInfo("script", "-qefc \"dotnet autoRevert.dll\" /dev/null")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            //the echo of a pressed key stands before the next line printed
            _process.OutputDataReceived += (sender, e) => { lock (_lines) _lines.Add(e.Data?.Trim().TrimStart('c', 'e', 'i', 's', 'x')); };
            _process.Start();
            _process.BeginOutputReadLine();
        }

        public void Dispose()
        {
            _process.Kill(true);
        }

        private string[] Lines
        {
            get { lock (_lines) return _lines.ToArray(); }
        }

        private void Press(char key)
        {
            _process.StandardInput.Write(key);
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Waits for the line at or after the index from, and returns the index after it.
        /// </summary>
        private int WaitFor(string line, int from = 0)
        {
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 20; Thread.Sleep(100))
            {
                int found = Array.IndexOf(Lines, line, from);
                if (found >= 0)
                {
                    return found + 1;
                }
            }
            throw new TimeoutException($"{line} not printed after line {from}:\n{string.Join("\n", Lines)}");
        }

        /// <summary>
        /// Waits until the loops started at start have printed nothing for 5 s.
        /// </summary>
        private int WaitQuiet()
        {
            WaitFor("S:发送数据");
            int count;
            do
            {
                count = Lines.Length;
                Thread.Sleep(5000);
            }
            while (count != Lines.Length);
            return count;
        }

        [Fact]
        public void StartShowsMenuAndConnects()
        {
            int at = 0;
            foreach (string line in new[] { "C：连接", "I：中断连接", "E:退出", "S:发送数据" })
            {
                at = WaitFor(line, at);
            }
            WaitFor("开始进行发送命令", WaitFor("连接"));
        }

        [Fact]
        public void SSendsOneFrame()
        {
            int at = WaitQuiet();
            Press('s');
            WaitFor("接收数据", WaitFor("发送数据", WaitFor("发送一帧数据：", at)));
        }

        [Fact]
        public void IReconnectsAndSendsAgain()
        {
            int at = WaitQuiet();
            Press('i');
            WaitFor("发送数据", WaitFor("开始进行发送命令", WaitFor("连接", WaitFor("发生了异常的中断", at))));
        }

        [Fact]
        public void CWhileConnectedKeepsTheLink()
        {
            int at = WaitQuiet();
            Press('c');
            Press('s');
            WaitFor("发送数据", WaitFor("发送一帧数据：", at));
            Assert.DoesNotContain("连接", Lines.Skip(at));
        }

        [Fact]
        public void EEndsAtTheNextKey()
        {
            WaitFor("S:发送数据");
            Press('e');
            Assert.False(_process.WaitForExit(1000));
            Press('x');
            Assert.True(_process.WaitForExit(10000));
            Assert.Equal(0, _process.ExitCode);
        }

        [Fact]
        public void OtherKeyPausesAndGoesOn()
        {
            int at = WaitFor("S:发送数据");
            var watch = Stopwatch.StartNew();
            Press('x');
            Press('s');
            WaitFor("发送一帧数据：", at);
            Assert.InRange(watch.Elapsed.TotalSeconds, 4, 20);
        }
    }
}
