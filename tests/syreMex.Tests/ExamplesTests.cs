/*
 * Runs the example executables under mono as child processes and checks the files they write and
 * the text they print. Each test gets a fresh temporary directory, which Dispose deletes. Image
 * writes a one-row PNG input from given colours, and Pixel reads one pixel of a result back.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace syreMex.Tests
{
    // ホストの届かないライブラリの例を、ユーザーと同じくコマンドラインから動かす
    public class ExamplesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ex" + Guid.NewGuid().ToString("N"));

        public ExamplesTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        static string Run(string exe, params string[] args)
        {
            // Each argument is wrapped in quotes so paths with spaces stay single arguments.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" \"" + string.Join("\" \"", args) + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child. A nonzero exit code fails the test.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        string Image(params Color[] row)
        {
            string path = Path.Combine(dir, "in.png");
            using (var b = new Bitmap(row.Length, 1))
            {
                for (int x = 0; x < row.Length; x++) b.SetPixel(x, 0, row[x]);
                b.Save(path);
            }
            return path;
        }

        static Color Pixel(string path, int x)
        {
            using (var b = new Bitmap(path)) return b.GetPixel(x, 0);
        }

        [Fact]
        public void DataExampleCreatesLoadsAndResaves()
        {
            string made = Path.Combine(dir, "p.smx"), newest = Path.Combine(dir, "q.smx");
            // The first run creates a project at made and resaves it to newest. The second run
            // loads newest on its own, so the keyframes must survive that file.
            string first = Run("DataExample.exe", made, newest);
            Assert.Contains("Mosaic", first);
            Assert.Contains("Size: 0=1(Changeable), 30=16(Fixed)", first);
            Assert.Contains("Size: 0=1(Changeable), 30=16(Fixed)", Run("DataExample.exe", newest));
        }

        [Fact]
        public void ExGraphicsExampleRotatesAndBlends()
        {
            string output = Path.Combine(dir, "out.png");
            // Rotating the three-pixel row by 180 degrees swaps its ends: pixel 0 becomes lime and
            // pixel 2 red.
            Run("ExGraphicsExample.exe", Image(Color.Red, Color.Blue, Color.Lime), output, "180", "Normal");
            Assert.Equal(Color.Lime.ToArgb(), Pixel(output, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Pixel(output, 2).ToArgb());
        }

        [Fact]
        public void GLExampleRendersThroughShader()
        {
            string output = Path.Combine(dir, "out.png");
            Run("GLExample.exe", Image(Color.Red, Color.Blue), output, "1");
            Color c = Pixel(output, 0);
            // The shader output must be grey: equal channels within a narrow range.
            Assert.InRange(c.R, 74, 78);
            Assert.Equal(c.R, c.G);
            Assert.Equal(c.R, c.B);
        }
    }
}
