/*
 * Runs the built trust list tool as a separate mono process against a private temporary folder,
 * then inspects the XML list it writes there. xUnit constructs the class for each test, so every
 * test gets its own folder and copy of the tool, and Dispose removes them. Run quotes each
 * argument, fails the test on a nonzero exit code and returns standard output. Entries reads the
 * File elements of the list.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace syreMex.Tests
{
    // 信頼アセンブリ一覧ツールを、ユーザーと同じくビルドした exe を一時フォルダへ置いて動かす
    public class TrustAssemblyListTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the name keeps the folders of separate test instances apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "trust" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The xUnit assertion assembly serves as the strong named assembly to register.
        /// </summary>
        readonly string xunitAssert = typeof(Assert).Assembly.Location;

        public TrustAssemblyListTests()
        {
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "syreMexEditTrustAssemblyList.exe"), Path.Combine(dir, "tool.exe"));
        }

        public void Dispose() => Directory.Delete(dir, true);

        string ListFile => Path.Combine(dir, "TrustAssemblyList.xml");

        string Run(params string[] args)
        {
            // The working directory is the temp folder rather than dir, yet the list is expected
            // beside the tool.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "tool.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath() };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        XElement[] Entries() => XDocument.Load(ListFile).Root.Elements("File").ToArray();

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AddRecordsStrongNameOnce(bool withOption)
        {
            string[] args = withOption ? new[] { "-a", xunitAssert } : new[] { xunitAssert };
            Assert.StartsWith("Add: ", Run(args));
            // Adding again reports Added and must not duplicate the entry.
            Assert.StartsWith("Added: ", Run(args));
            var e = Assert.Single(Entries());
            AssemblyName name = AssemblyName.GetAssemblyName(xunitAssert);
            Assert.Equal(name.Name, (string)e.Attribute("AssemblyName"));
            Assert.Equal(name.Version.ToString(), (string)e.Attribute("Version"));
            Assert.Equal("neutral", (string)e.Attribute("Culture"));
            // The token is written as lowercase hex, two digits per byte.
            Assert.Equal(string.Concat(name.GetPublicKeyToken().Select(b => b.ToString("x2"))), (string)e.Attribute("PublicKeyToken"));
        }

        [Fact]
        public void DeleteByNameAndByStrongName()
        {
            Run(xunitAssert);
            // 同じ名前で版だけ違う登録: -sd では一致せず、-d では名前で消える
            File.WriteAllText(ListFile, File.ReadAllText(ListFile).Replace("Version=\"", "Version=\"9"));
            Assert.StartsWith("Not Found: ", Run("-sd", xunitAssert));
            Assert.Single(Entries());
            Assert.StartsWith("Delete: ", Run("-d", xunitAssert));
            Assert.Empty(Entries());

            Run(xunitAssert);
            Assert.StartsWith("Delete: ", Run("-sd", xunitAssert));
            Assert.Empty(Entries());
            Assert.StartsWith("Not Found: ", Run("-d", xunitAssert));
        }

        [Fact]
        public void NonAssemblyAndNoArguments()
        {
            Assert.StartsWith("usage:", Run());
            // Printing usage must not create the list.
            Assert.False(File.Exists(ListFile));
            string text = Path.Combine(dir, "note.txt");
            File.WriteAllText(text, "not an assembly");
            Assert.StartsWith("LoadError: ", Run(text));
            // Entries loads the list, so after a load error the list exists with no entries.
            Assert.Empty(Entries());
        }
    }
}
