/*
 * Keeps a list of trusted assemblies in TrustAssemblyList.xml, next to the executable, and adds or
 * deletes entries for the assembly files named on the command line. Main checks the arguments and
 * reads every File element of the current list into TrustAssembly objects. It then applies the
 * chosen operation to each path and rewrites the whole list. Each TrustAssembly holds four
 * identity parts, taken either from XML attributes or from a loaded assembly's full name. It
 * offers a name-only match, used by -d, and a four-part match, used by -sd and by adding.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;

namespace syreMex.EditTrustAssemblyList
{
    class Program
    {
        /// <summary>
        /// The arguments pass only when the first one is an existing file (an implicit add) or when
        /// an option is followed by at least one more argument. Otherwise the usage text is printed
        /// and the XML file is left untouched.
        /// </summary>
        static void Main(string[] args)
        {
            // パラメータがない場合は終了
            if (!((args.Length > 0 && File.Exists(args[0])) ||
                (args.Length > 1 &&
                ("-a".Equals(args[0]) ||
                "-d".Equals(args[0]) ||
                "-sd".Equals(args[0])))))
            {
                Console.WriteLine("usage: [option] file, file,...");
                Console.WriteLine("option:");
                Console.WriteLine("-a or non option: Add Assembly");
                Console.WriteLine("              -d: Delete Assembly");
                Console.WriteLine("             -sd: Delete Assembly(Compare Strong Name)");
                return;
            }

            List<TrustAssembly> list = new List<TrustAssembly>();

            // TrustAssemblyList.xmlからリスト作成
            if (File.Exists(Path.Combine(Application.StartupPath, "TrustAssemblyList.xml")))
            {
                using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, "TrustAssemblyList.xml"), FileMode.Open, FileAccess.Read))
                using (XmlTextReader reader = new XmlTextReader(fs))
                {
                    // With no resolver set, the reader does not fetch external DTDs or entities
                    // that the file refers to.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "File")
                        {
                            // A missing attribute leaves the matching field null rather than
                            // empty.
                            list.Add(new TrustAssembly(
                                reader.GetAttribute("AssemblyName"),
                                reader.GetAttribute("Version"),
                                reader.GetAttribute("Culture"),
                                reader.GetAttribute("PublicKeyToken")));
                        }
                    }
                }
            }

            // 処理
            switch (args[0])
            {
                // 削除
                case "-d":
                    // Paths start at index 1 because index 0 holds the option.
                    for (int i = 1; i < args.Length; i++)
                    {
                        try
                        {
                            TrustAssembly remove = new TrustAssembly(Assembly.LoadFile(args[i]));
                            // Matching by name alone selects every entry for that assembly,
                            // whatever its version, culture or key token.
                            List<TrustAssembly> removeablelist = list.FindAll(t => remove.Equals(t));
                            if (removeablelist.Count > 0)
                            {
                                // Remove uses reference equality here, since Equals(object) is not
                                // overridden, so each found entry object is removed exactly once.
                                for (int j = 0; j < removeablelist.Count; j++) list.Remove(removeablelist[j]);
                                Console.WriteLine("Delete: " + args[i]);
                            }
                            else
                            {
                                Console.WriteLine("Not Found: " + args[i]);
                            }
                        }
                        catch
                        {
                            // Any failure while loading or comparing is reported, and the loop
                            // goes on with the next path.
                            Console.WriteLine("LoadError: " + args[i]);
                        }
                    }
                    break;

                // 強く名前で削除
                case "-sd":
                    for (int i = 1; i < args.Length; i++)
                    {
                        try
                        {
                            TrustAssembly remove = new TrustAssembly(Assembly.LoadFile(args[i]));
                            // All four parts must match, so only the entry for this exact version,
                            // culture and key token is removed.
                            List<TrustAssembly> removeablelist = list.FindAll(t => remove.StrictEquals(t));
                            if (removeablelist.Count > 0)
                            {
                                for (int j = 0; j < removeablelist.Count; j++)
                                {
                                    list.Remove(removeablelist[j]);
                                }
                                Console.WriteLine("Delete: " + args[i]);
                            }
                            else
                            {
                                Console.WriteLine("Not Found: " + args[i]);
                            }
                        }
                        catch
                        {
                            Console.WriteLine("LoadError: " + args[i]);
                        }
                    }
                    break;

                // 追加(デフォルト)
                default:
                    // Without -a, the first argument is itself a path, so the loop starts at index
                    // 0.
                    for (int i = "-a".Equals(args[0]) ? 1 : 0; i < args.Length; i++)
                    {
                        try
                        {
                            TrustAssembly add = new TrustAssembly(Assembly.LoadFile(args[i]));
                            // An entry equal in all four parts is not added again. A different
                            // version of the same name is added as a separate entry.
                            if (list.Exists(t => add.StrictEquals(t)))
                            {
                                Console.WriteLine("Added: " + args[i]);
                            }
                            else
                            {
                                list.Add(add);
                                Console.WriteLine("Add: " + args[i]);
                            }
                        }
                        catch
                        {
                            Console.WriteLine("LoadError: " + args[i]);
                        }
                    }
                    break;
            }

            // 出力
            using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, "TrustAssemblyList.xml"), FileMode.Create, FileAccess.ReadWrite))
            using (XmlTextWriter writer = new XmlTextWriter(fs, System.Text.Encoding.Unicode))
            {
                // The file is always recreated from the list, even when no argument changed it.
                // The newline text nodes put each File element on its own line.
                writer.WriteStartElement("FileList");
                for (int i = 0; i < list.Count; i++)
                {
                    writer.WriteString("\r\n");
                    writer.WriteStartElement("File");
                    writer.WriteAttributeString("AssemblyName", list[i].AssemblyName);
                    writer.WriteAttributeString("Version", list[i].Version);
                    writer.WriteAttributeString("Culture", list[i].Culture);
                    writer.WriteAttributeString("PublicKeyToken", list[i].PublicKeyToken);
                    writer.WriteEndElement();
                }
                writer.WriteString("\r\n");
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// One of the two constructors fills the fields. The fields start as empty strings, so a full
    /// name that lacks a part compares as empty for that part.
    /// </summary>
    class TrustAssembly
    {
        public string AssemblyName = "";
        public string Version = "";
        public string Culture = "";
        public string PublicKeyToken = "";

        public TrustAssembly(string name, string ver, string cul, string key)
        {
            AssemblyName = name;
            Version = ver;
            Culture = cul;
            PublicKeyToken = key;
        }

        public TrustAssembly(Assembly asm)
        {
            string[] splits = asm.FullName.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < splits.Length; i++)
            {
                if (splits[i].StartsWith("Version="))
                {
                    Version = splits[i].Substring("Version=".Length);
                }
                else if (splits[i].StartsWith("Culture="))
                {
                    Culture = splits[i].Substring("Culture=".Length);
                }
                else if (splits[i].StartsWith("PublicKeyToken="))
                {
                    PublicKeyToken = splits[i].Substring("PublicKeyToken=".Length);
                }
                else
                {
                    // Any piece without a known prefix is taken as the name, so if there are
                    // several, the last one wins.
                    AssemblyName = splits[i];
                }
            }
        }

        /// <summary>
        /// This overload is called directly by -d. List.Remove and other default equality checks do
        /// not use it.
        /// </summary>
        public bool Equals(TrustAssembly obj)
        {
            return AssemblyName.Equals(obj.AssemblyName);
        }

        /// <summary>
        /// Each comparison is ordinal and case-sensitive. The token of an unsigned assembly is the
        /// text null and is compared as text.
        /// </summary>
        public bool StrictEquals(TrustAssembly obj)
        {
            return
                AssemblyName.Equals(obj.AssemblyName) &&
                Version.Equals(obj.Version) &&
                Culture.Equals(obj.Culture) &&
                PublicKeyToken.Equals(obj.PublicKeyToken);
        }
    }
}
