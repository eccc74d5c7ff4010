// The analyzer stand-in: the outside dispose analyzer that the Dispose Checker screen starts can't be
// had here, so this small console program takes its place. It reads the assemblies' IL with Mono.Cecil
// and reports each method that opens more SPSite/SPWeb objects than it disposes.
// Usage: SPDisposeCheck <assembly or folder> [-debug] [-xml "file"]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace SPDisposeCheck
{
    internal class Finding
    {
        public string Assembly;
        public string Method;
        public int Opened;
        public int Disposed;
    }

    internal static class Program
    {
        private const string HostNamespace = "Microsoft.SharePoint";

        private static int Main(string[] args)
        {
            string path = null;
            string xmlPath = null;
            bool debug = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-debug") debug = true;
                else if (args[i] == "-xml" && i + 1 < args.Length) xmlPath = args[++i];
                else if (path == null) path = args[i];
            }
            if (path == null)
            {
                Console.WriteLine("Usage: SPDisposeCheck <assembly or folder> [-debug] [-xml \"file\"]");
                return 1;
            }

            // Everything goes to standard output, the one stream the screen shows.
            List<string> files;
            if (Directory.Exists(path))
            {
                files = Directory.GetFiles(path, "*.dll").Concat(Directory.GetFiles(path, "*.exe")).OrderBy(f => f).ToList();
            }
            else if (File.Exists(path))
            {
                files = new List<string> { path };
            }
            else
            {
                Console.WriteLine("Not found: " + path);
                return 1;
            }

            List<Finding> findings = new List<Finding>();
            foreach (string file in files)
            {
                ModuleDefinition module;
                try
                {
                    module = ModuleDefinition.ReadModule(file);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Skipped {0}: {1}", file, ex.Message);
                    continue;
                }
                using (module)
                {
                    if (debug) Console.WriteLine("Assembly: " + file);
                    foreach (MethodDefinition method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
                    {
                        if (debug) Console.WriteLine("  Checking " + NameOf(method));
                        Finding finding = Check(method);
                        if (finding.Opened > finding.Disposed)
                        {
                            finding.Assembly = file;
                            findings.Add(finding);
                        }
                    }
                }
            }

            foreach (Finding f in findings)
            {
                // Each finding is printed as one line with bare counts, whereas SPDisposeCheck
                // itself tags each finding with a rule ID and guidance.
                Console.WriteLine("Not disposed: {0} opens {1} SPSite/SPWeb object(s), disposes {2} [{3}]", f.Method, f.Opened, f.Disposed, Path.GetFileName(f.Assembly));
            }
            Console.WriteLine("Total found: " + findings.Count);

            if (xmlPath != null)
            {
                new XDocument(new XElement("DisposeCheck",
                    new XAttribute("path", path),
                    new XAttribute("total", findings.Count),
                    findings.Select(f => new XElement("Finding",
                        new XAttribute("assembly", f.Assembly),
                        new XAttribute("method", f.Method),
                        new XAttribute("opened", f.Opened),
                        new XAttribute("disposed", f.Disposed))))).Save(xmlPath);
            }
            return 0;
        }

        // Counts the opens and the disposes in one method body; nothing is resolved, types are matched by name.
        private static Finding Check(MethodDefinition method)
        {
            Finding finding = new Finding { Method = NameOf(method) };
            method.Body.SimplifyMacros();
            int pendingAllWebs = 0;
            foreach (Instruction ins in method.Body.Instructions)
            {
                MethodReference target = ins.Operand as MethodReference;
                if (target == null) continue;
                string type = target.DeclaringType.Name;
                bool host = target.DeclaringType.Namespace == HostNamespace;

                if (ins.OpCode == OpCodes.Newobj)
                {
                    if (host && type == "SPSite") finding.Opened++;
                }
                else if (target.Name == "get_AllWebs" && host && type == "SPSite")
                {
                    pendingAllWebs++;
                }
                else if (host && type == "SPWebCollection" && target.Name == "get_Item" && pendingAllWebs > 0)
                {
                    pendingAllWebs--;
                    finding.Opened++;
                }
                else if (host && type == "SPWebCollection" && target.Name == "Add")
                {
                    finding.Opened++;
                }
                else if (target.Name == "OpenWeb" && IsSiteOrWeb(target.ReturnType))
                {
                    finding.Opened++;
                }
                else if ((target.Name == "Dispose" || target.Name == "Close") && !target.HasParameters)
                {
                    // A using block calls IDisposable::Dispose: the object's own type is then the
                    // type of what was pushed before the call (or the constrained. prefix).
                    TypeReference on = IsSiteOrWeb(target.DeclaringType) ? target.DeclaringType : TypeOfPushed(ins.Previous, method);
                    if (ins.Previous != null && ins.Previous.OpCode == OpCodes.Constrained) on = (TypeReference)ins.Previous.Operand;
                    if (IsSiteOrWeb(on)) finding.Disposed++;
                }
            }
            return finding;
        }

        private static TypeReference TypeOfPushed(Instruction ins, MethodDefinition method)
        {
            while (ins != null && (ins.OpCode == OpCodes.Castclass || ins.OpCode == OpCodes.Isinst || ins.OpCode == OpCodes.Box))
            {
                ins = ins.Previous;
            }
            if (ins == null) return null;
            if (ins.Operand is VariableDefinition) return ((VariableDefinition)ins.Operand).VariableType;
            if (ins.Operand is ParameterDefinition) return ((ParameterDefinition)ins.Operand).ParameterType;
            if (ins.Operand is FieldReference) return ((FieldReference)ins.Operand).FieldType;
            if (ins.Operand is MethodReference) return ((MethodReference)ins.Operand).ReturnType;
            return null;
        }

        private static bool IsSiteOrWeb(TypeReference type)
        {
            return type != null && type.Namespace == HostNamespace && (type.Name == "SPSite" || type.Name == "SPWeb");
        }

        private static string NameOf(MethodDefinition method)
        {
            return string.Format("{0}::{1}({2})", method.DeclaringType.FullName, method.Name, string.Join(", ", method.Parameters.Select(p => p.ParameterType.Name)));
        }
    }
}
