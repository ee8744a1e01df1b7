using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Linq;
using Xunit;

namespace Hub.Tests.App
{
    /// <summary>
    /// The Hub app's markup (027) cannot be compiled here, so its bindings are checked by reading: every x:Bind and
    /// Binding path names a member of the type it is bound against (the page's class, the template's x:DataType, the
    /// view model the page autowires or sets as DataContext); without a converter a Command ends at an ICommand, an
    /// ItemsSource at an IEnumerable, a Text at a string, where that type is known; every x:Uid names keys of the app's
    /// Strings/en-US/Resources.resw. Types of 027 are read from its C# sources, others come from the assemblies this
    /// test project loads (the app logic parts); a type neither gives ends the walk along a path.
    /// </summary>
    public class XamlBindingTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly Dictionary<string, Type> Fits = new Dictionary<string, Type> { ["Command"] = typeof(ICommand), ["ItemsSource"] = typeof(IEnumerable), ["Text"] = typeof(string) };
        private static readonly Dictionary<string, string> Keywords = new Dictionary<string, string> { ["string"] = "System.String", ["bool"] = "System.Boolean", ["object"] = "System.Object" };
        private static readonly Regex Declaration = new Regex(@"^(?:(?:public|private|protected|internal|static|readonly|new|override|virtual|async|abstract|sealed|partial|const|event|required)\s+)*([\w.:<>,?\[\]\s]+?)\s+@?(\w+)\s*(=>|=|\(|<|;|\{)");

        private readonly Dictionary<string, SrcType> src = new Dictionary<string, SrcType>();
        private readonly Dictionary<string, Type> loaded = new Dictionary<string, Type>();
        private readonly List<string> offenders = new List<string>();
        private HashSet<string> keys;
        private string file;

        [Fact]
        public void EveryBindingPathNamesAMemberOfItsSource()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Program.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            var app = Path.Combine(root, "027_EvviNoIntelligentHubAppWinUI");
            foreach (var source in Directory.GetFiles(Path.Combine(app, "src"), "*.cs", SearchOption.AllDirectories))
            {
                ReadSource(File.ReadAllText(source));
            }

            LoadTypes(typeof(XamlBindingTests).Assembly, new HashSet<string>());
            keys = XDocument.Load(Path.Combine(app, "Strings", "en-US", "Resources.resw")).Root.Elements("data").Select(d => (string)d.Attribute("name")).ToHashSet();
            foreach (var xaml in Directory.GetFiles(Path.Combine(app, "src"), "*.xaml", SearchOption.AllDirectories).OrderBy(f => f))
            {
                var doc = XDocument.Load(xaml);
                file = Path.GetRelativePath(app, xaml);
                var cls = (string)doc.Root.Attribute(X + "Class");
                var page = cls == null ? null : src.GetValueOrDefault(cls);
                if (cls != null && page == null)
                {
                    offenders.Add($"{file}: x:Class {cls} names no class of 027");
                }

                Walk(doc.Root, page, false, page?.DataContext == null ? null : Resolve(page.DataContext.Value.Type, page.DataContext.Value.Ctx));
            }

            Assert.True(offenders.Count == 0, "Bindings that name no member of their source:\n" + string.Join("\n", offenders));
        }

        /// <summary>Checks an element's bindings and x:Uid, then its children: x:Bind against xbind, Binding against dataContext.</summary>
        private void Walk(XElement e, object xbind, bool inTemplate, object dataContext)
        {
            var dataType = ((string)e.Attribute(X + "DataType"))?.Split(':');
            var ns = dataType?.Length == 2 ? e.GetNamespaceOfPrefix(dataType[0])?.NamespaceName : null;
            if (dataType != null || e.Name.LocalName.EndsWith("Template") || e.Name.LocalName == "Style")
            {
                (xbind, inTemplate) = (ns?.StartsWith("using:") == true ? Resolve(ns.Substring(6) + "." + dataType[1], null) : null, true);
            }

            dataContext = e.Attribute("DataContext") == null ? dataContext : null; // an element's own DataContext is not followed

            var element = $"<{e.Name.LocalName}{(e.Attribute(X + "Name") is { } n ? $" x:Name=\"{n.Value}\"" : "")}>";
            if (e.Attribute(X + "Uid") is { } uid && !keys.Any(k => k.StartsWith(uid.Value + ".")))
            {
                offenders.Add($"{file}: {element} x:Uid=\"{uid.Value}\": no key {uid.Value}.* in Resources.resw");
            }

            foreach (var a in e.Attributes().Where(a => a.Value.StartsWith("{x:Bind") || a.Value.StartsWith("{Binding")))
            {
                var (path, named) = ParseExtension(a.Value);
                var isXBind = a.Value.StartsWith("{x:Bind");
                var source = isXBind ? xbind : inTemplate || new[] { "ElementName", "RelativeSource", "Source" }.Any(named.ContainsKey) ? null : dataContext;
                if (source == null || string.IsNullOrEmpty(path) || path == "." || path.Contains(':') || path.StartsWith("("))
                {
                    continue; // no source known here, or a cast, an attached property or a static member
                }

                var fits = named.ContainsKey("Converter") ? null : Fits.GetValueOrDefault(a.Name.LocalName);
                var fault = CheckPath(source, path, fits);
                if (fault != null && !isXBind && (source is Type { IsInterface: true } || source is SrcType))
                {
                    // A view model resolved by name under an interface or a base class of 027: the DataContext is one of
                    // its implementations, each showing the inputs it prompts for; the path must name a member of one of them.
                    var derived = source is Type face ? loaded.Values.Where(c => c.IsClass && face.IsAssignableFrom(c))
                        : src.Values.Where(d => d.Bases.Any(b => Resolve(b.Type, b.Ctx) == source)).Cast<object>();
                    fault = derived.Any(d => CheckPath(d, path, fits) == null) ? null : fault;
                }

                if (fault != null)
                {
                    offenders.Add($"{file}: {element} {a.Name.LocalName}=\"{a.Value}\": {fault}");
                }
            }

            foreach (var child in e.Elements())
            {
                Walk(child, xbind, inTemplate, dataContext);
            }
        }

        /// <summary>The path and the named values of "{x:Bind Path, Name=Value, ...}".</summary>
        private static (string Path, Dictionary<string, string> Named) ParseExtension(string value)
        {
            var body = value.Substring(1, value.Length - 2).Trim();
            var parts = SplitTop(body.Contains(' ') ? body.Substring(body.IndexOf(' ') + 1) : "", ',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            var named = parts.Select(p => Regex.Match(p, @"^(\w+)\s*=\s*(.*)$", RegexOptions.Singleline)).Where(m => m.Success).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            return (parts.FirstOrDefault(p => !Regex.IsMatch(p, @"^\w+\s*=")) ?? named.GetValueOrDefault("Path"), named);
        }

        /// <summary>Splits at the separators outside braces and parentheses.</summary>
        private static IEnumerable<string> SplitTop(string text, char separator)
        {
            int depth = 0, start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                depth += "{(".Contains(text[i]) ? 1 : ")}".Contains(text[i]) ? -1 : 0;
                if (text[i] == separator && depth == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }

            yield return text.Substring(start);
        }

        /// <summary>Walks "A.B(x).C" from the source type: the fault, or null when the path holds as far as its types are known.</summary>
        private string CheckPath(object type, string path, Type fits)
        {
            var segments = SplitTop(path, '.').Select(s => s.Trim()).ToList();
            for (var i = 0; i < segments.Count && type != null; i++)
            {
                var name = Regex.Match(segments[i], @"^@?(\w+)").Groups[1].Value;
                var (found, next, isMethod) = FindMember(type, name, new HashSet<object>());
                if (!found)
                {
                    return $"'{name}' is no member of {(type as Type)?.FullName ?? ((SrcType)type).FullName}";
                }

                var called = segments[i].Contains('(');
                if (i == segments.Count - 1 && fits != null && (isMethod && !called || next is Type t && t != typeof(object) && !fits.IsAssignableFrom(t)))
                {
                    return $"'{name}' is no {fits.Name}";
                }

                type = segments[i].Contains('[') ? null : next;
            }

            return null;
        }

        /// <summary>A public member of a loaded type (with its interfaces' members), or a member of a 027 type or its bases.</summary>
        private (bool Found, object Type, bool IsMethod) FindMember(object type, string name, HashSet<object> seen)
        {
            if (!seen.Add(type))
            {
                return default;
            }

            if (type is Type t)
            {
                var member = new[] { t }.Concat(t.IsInterface ? t.GetInterfaces() : Type.EmptyTypes)
                    .SelectMany(i => i.GetMember(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)).FirstOrDefault();
                return member switch { PropertyInfo p => (true, p.PropertyType, false), FieldInfo f => (true, f.FieldType, false), MethodInfo m => (true, m.ReturnType, true), _ => (member != null, null, false) };
            }

            var s = (SrcType)type;
            return s.Members.TryGetValue(name, out var declared) ? (true, Resolve(declared.Type.TrimEnd('(', ')'), declared.Ctx), declared.Type.EndsWith("()"))
                : s.Bases.Select(b => Resolve(b.Type, b.Ctx)).Where(b => b != null).Select(b => FindMember(b, name, seen)).FirstOrDefault(r => r.Found);
        }

        /// <summary>A 027 type or a loaded type by the name written in a context (enclosing namespaces first, then usings).</summary>
        private object Resolve(string name, Ctx ctx)
        {
            name = Regex.Replace(name.Replace("global::", ""), @"[\s?]", "");
            var head = name.Split('.')[0];
            if (ctx != null && ctx.Aliases.TryGetValue(head, out var alias))
            {
                name = alias + name.Substring(head.Length);
            }

            var ns = ctx?.Ns.Split('.') ?? new string[0];
            var candidates = new[] { Keywords.GetValueOrDefault(name) ?? name }
                .Concat(Enumerable.Range(1, ns.Length).Reverse().Select(k => string.Join(".", ns.Take(k)) + "." + name))
                .Concat(ctx?.Usings.Select(u => u + "." + name) ?? new string[0]);
            return name.Contains('<') || name.Contains('[') ? null // generics and arrays: not walked
                : candidates.Select(c => (object)src.GetValueOrDefault(c) ?? loaded.GetValueOrDefault(c)).FirstOrDefault(c => c != null);
        }

        /// <summary>Reads a C# file's classes and interfaces: their bases, the members declared at class level, the DataContext they autowire.</summary>
        private void ReadSource(string text)
        {
            text = Regex.Replace(text, @"@""(?:[^""]|"""")*""|""(?:[^""\\\n]|\\.)*""|'(?:[^'\\\n]|\\.)'|//[^\n]*|/\*[\s\S]*?\*/", m => m.Value.StartsWith("/") ? " " : "\"\"");
            var usings = Regex.Matches(text, @"^\s*using\s+([\w.]+)\s*;", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            var aliases = Regex.Matches(text, @"^\s*using\s+(\w+)\s*=\s*([\w.:]+)\s*;", RegexOptions.Multiline).ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Replace("global::", ""));
            foreach (Match decl in Regex.Matches(text, @"\b(?:class|interface|struct|record)\s+(\w+)[^{;]*?(?::([^{]*?))?(?:\bwhere\b[^{]*)?\{"))
            {
                var ns = Regex.Matches(text.Substring(0, decl.Index), @"\bnamespace\s+([\w.]+)").LastOrDefault()?.Groups[1].Value ?? "";
                var ctx = new Ctx(ns, usings, aliases);
                var fullName = (ns.Length > 0 ? ns + "." : "") + decl.Groups[1].Value;
                var type = src.TryGetValue(fullName, out var known) ? known : src[fullName] = new SrcType { FullName = fullName };
                type.Bases.AddRange(SplitTop(decl.Groups[2].Value, ',').Select(b => b.Trim()).Where(b => b.Length > 0).Select(b => (b, ctx)));

                // The class level of the body, nested bodies shrunk to "{}".
                var flat = new StringBuilder();
                int depth = 0, i = decl.Index + decl.Length;
                for (; i < text.Length && depth >= 0; i++)
                {
                    depth += text[i] == '{' ? 1 : text[i] == '}' ? -1 : 0;
                    flat.Append(depth == 0 || (depth == 1 && text[i] == '{') ? text[i].ToString() : "");
                }

                var autowired = Regex.Match(text.Substring(decl.Index, i - decl.Index), @"(?:AutowireViewModel|SetViewModel)<\s*([\w.:]+)\s*>");
                type.DataContext ??= autowired.Success ? (autowired.Groups[1].Value, ctx) : null;
                foreach (var m in Regex.Split(flat.ToString(), @"(?<=[;{}])").Select(c => Declaration.Match(Regex.Replace(c, @"^\s*(\[[^\]]*\]\s*)*", ""))).Where(m => m.Success))
                {
                    type.Members.TryAdd(m.Groups[2].Value, (m.Groups[1].Value + ("(<".Contains(m.Groups[3].Value) ? "()" : ""), ctx));
                }
            }
        }

        /// <summary>Every type of this test assembly and the assemblies it references, by full name.</summary>
        private void LoadTypes(Assembly assembly, HashSet<string> seen)
        {
            if (!seen.Add(assembly.FullName))
            {
                return;
            }

            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            foreach (var type in types.Where(t => t?.FullName != null))
            {
                loaded.TryAdd(type.FullName.Replace('+', '.'), type);
            }

            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                try
                {
                    LoadTypes(Assembly.Load(reference), seen);
                }
                catch (IOException)
                {
                    // An assembly this runtime lacks (the Windows desktop) holds no type the check walks.
                }
            }
        }

        /// <summary>Where a type name was written: its namespace, usings and aliases.</summary>
        private sealed record Ctx(string Ns, string[] Usings, Dictionary<string, string> Aliases);

        /// <summary>A class or interface of 027, merged over its partial declarations.</summary>
        private sealed class SrcType
        {
            public string FullName;
            public (string Type, Ctx Ctx)? DataContext;
            public readonly Dictionary<string, (string Type, Ctx Ctx)> Members = new Dictionary<string, (string, Ctx)>();
            public readonly List<(string Type, Ctx Ctx)> Bases = new List<(string, Ctx)>();
        }

        /// <summary>A ContentDialog shows a built-in button only with a caption: a bound button command needs its text in the markup, under the dialog's x:Uid in Resources.resw, or set in its code-behind.</summary>
        [Fact]
        public void EveryBoundContentDialogButtonHasACaption()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Program.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            var app = Path.Combine(root, "027_EvviNoIntelligentHubAppWinUI");
            keys = XDocument.Load(Path.Combine(app, "Strings", "en-US", "Resources.resw")).Root.Elements("data").Select(d => (string)d.Attribute("name")).ToHashSet();
            foreach (var xaml in Directory.GetFiles(Path.Combine(app, "src"), "*.xaml", SearchOption.AllDirectories).OrderBy(f => f))
            {
                var dialog = XDocument.Load(xaml).Root;
                var code = File.Exists(xaml + ".cs") ? File.ReadAllText(xaml + ".cs") : "";
                foreach (var text in new[] { "Primary", "Secondary", "Close" }.Where(b => dialog.Name.LocalName == "ContentDialog" && dialog.Attribute(b + "ButtonCommand") != null).Select(b => b + "ButtonText"))
                {
                    if (dialog.Attribute(text) == null && !keys.Contains(dialog.Attribute(X + "Uid")?.Value + "." + text) && !Regex.IsMatch(code, $@"\b{text}\s*="))
                    {
                        offenders.Add($"{Path.GetRelativePath(app, xaml)}: a bound {text.Replace("Text", "Command")} without {text}");
                    }
                }
            }

            Assert.True(offenders.Count == 0, "Dialog buttons that never show:\n" + string.Join("\n", offenders));
        }
    }
}
