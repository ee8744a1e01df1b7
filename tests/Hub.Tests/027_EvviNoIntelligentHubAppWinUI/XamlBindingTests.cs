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
    /// test project loads (the app logic parts); a type neither gives ends the walk along a path. A list fed with model
    /// objects has a template or a member to show them by; every command of the view models a view is bound against
    /// is bound in its markup (or a user control's it places) or named in its class's code.
    /// </summary>
    public class XamlBindingTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly Dictionary<string, Type> Fits = new Dictionary<string, Type> { ["Command"] = typeof(ICommand), ["ItemsSource"] = typeof(IEnumerable), ["Text"] = typeof(string) };
        private static readonly Dictionary<string, string> Keywords = new Dictionary<string, string> { ["string"] = "System.String", ["bool"] = "System.Boolean", ["object"] = "System.Object" };
        private static readonly string[] Shows = { "ItemTemplate", "ItemTemplateSelector", "DisplayMemberPath" };

        /// <summary>Commands a view's view model holds that nothing on that view needs to reach, each with the reason.</summary>
        private static readonly HashSet<string> Unreached = new HashSet<string>
        {
            "MenuViewModel.NavigateToPageCommand", // the shell navigates through the menu's SelectedItem, whose setter calls the same handler
            "PriorityNotificationContentDialogViewModel.CompletedCommand", // no state of the dialog asks the user to confirm a done action: each action path marks and closes by itself
            "ViewActivity.xaml: PageViewModelBase.ReviewEulaCommand", // the activity page shows only the enrollment EULA banner; its view model never checks the apps' EULAs
        };

        private static readonly Regex Declaration = new Regex(@"^(?:(?:public|private|protected|internal|static|readonly|new|override|virtual|async|abstract|sealed|partial|const|event|required)\s+)*([\w.:<>,?\[\]\s]+?)\s+@?(\w+)\s*(=>|=|\(|<|;|\{)");

        private readonly Dictionary<string, SrcType> src = new Dictionary<string, SrcType>();
        private readonly Dictionary<string, Type> loaded = new Dictionary<string, Type>();
        private readonly List<string> offenders = new List<string>();
        private readonly List<string> bareLists = new List<string>();
        private readonly List<string> unreached = new List<string>();
        private readonly HashSet<object> held = new HashSet<object>(); // the view models the current view's markup is bound against
        private HashSet<string> keys;
        private string file;

        [Fact]
        public void EveryBindingPathNamesAMemberOfItsSource()
        {
            Read();
            Assert.True(offenders.Count == 0, "Bindings that name no member of their source:\n" + string.Join("\n", offenders));
        }

        [Fact]
        public void EveryListOfModelObjectsHasSomethingToShowThemWith()
        {
            Read();
            Assert.True(bareLists.Count == 0, "Lists of model objects without ItemTemplate, ItemTemplateSelector or DisplayMemberPath (each row would show its type's name):\n" + string.Join("\n", bareLists));
        }

        [Fact]
        public void EveryCommandOfAHeldViewModelIsBoundOrCalled()
        {
            Read();
            Assert.True(unreached.Count == 0, "Commands of a view model its page, dialog or control holds that neither its markup nor its code-behind reaches:\n" + string.Join("\n", unreached));
        }

        /// <summary>The app's folder (027) in the checkout that holds this test's build.</summary>
        private static string AppFolder()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Program.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            return Path.Combine(root, "027_EvviNoIntelligentHubAppWinUI");
        }

        /// <summary>The keys of the app's Strings/en-US/Resources.resw.</summary>
        private static HashSet<string> ResourceKeys(string app) =>
            XDocument.Load(Path.Combine(app, "Strings", "en-US", "Resources.resw")).Root.Elements("data").Select(d => (string)d.Attribute("name")).ToHashSet();

        /// <summary>Reads 027's sources and walks every .xaml: bindings, lists, and the commands of the view models each view holds.</summary>
        private void Read()
        {
            var app = AppFolder();
            foreach (var source in Directory.GetFiles(Path.Combine(app, "src"), "*.cs", SearchOption.AllDirectories))
            {
                ReadSource(File.ReadAllText(source));
            }

            LoadTypes(typeof(XamlBindingTests).Assembly, new HashSet<string>());
            keys = ResourceKeys(app);
            var docs = Directory.GetFiles(Path.Combine(app, "src"), "*.xaml", SearchOption.AllDirectories).OrderBy(f => f).ToDictionary(f => f, XDocument.Load);
            var byClass = docs.Where(d => d.Value.Root.Attribute(X + "Class") != null).ToDictionary(d => (string)d.Value.Root.Attribute(X + "Class"), d => d.Value);
            foreach (var (xaml, doc) in docs)
            {
                file = Path.GetRelativePath(app, xaml);
                var cls = (string)doc.Root.Attribute(X + "Class");
                var page = cls == null ? null : src.GetValueOrDefault(cls);
                if (cls != null && page == null)
                {
                    offenders.Add($"{file}: x:Class {cls} names no class of 027");
                }

                var dataContext = page?.DataContext == null ? null : Resolve(page.DataContext.Value.Type, page.DataContext.Value.Ctx);
                held.Clear();
                held.Add(dataContext);
                Walk(doc.Root, page, false, dataContext);
                if (page != null)
                {
                    // The markup's bindings with those of the user controls it places, and the class's code (without comments and strings).
                    var markup = string.Join(" ", new[] { doc }.Concat(doc.Descendants().Select(e => e.Name.NamespaceName.StartsWith("using:") ? byClass.GetValueOrDefault(e.Name.NamespaceName.Substring(6) + "." + e.Name.LocalName) : null).Where(d => d != null))
                        .SelectMany(d => d.Descendants().Attributes()).Where(a => a.Value.StartsWith("{")).Select(a => a.Value));
                    foreach (var command in held.Where(h => h != null).SelectMany(Commands).Distinct().Where(c => !Unreached.Contains(c) && !Unreached.Contains($"{Path.GetFileName(file)}: {c}")))
                    {
                        if (!Regex.IsMatch(markup + " " + page.Code, $@"\b{command.Split('.')[1]}\b"))
                        {
                            unreached.Add($"{file}: {command}");
                        }
                    }
                }
            }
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

                // The view models an x:Bind of the view itself passes through (ViewModel.MenuViewModel.X: both) are held by the view.
                var passed = source;
                foreach (var segment in isXBind && !inTemplate ? SplitTop(path, '.').SkipLast(1) : Enumerable.Empty<string>())
                {
                    passed = passed == null ? null : FindMember(passed, Regex.Match(segment, @"\w+").Value, new HashSet<object>()).Type;
                    held.Add(Regex.IsMatch((passed as Type)?.Name ?? (passed as SrcType)?.FullName ?? "", "ViewModel$") ? passed : null);
                }

                var fits = named.ContainsKey("Converter") ? null : Fits.GetValueOrDefault(a.Name.LocalName);
                var fault = CheckPath(source, path, fits, out var item);
                if (fault != null && !isXBind && (source is Type { IsInterface: true } || source is SrcType))
                {
                    // A view model resolved by name under an interface or a base class of 027: the DataContext is one of
                    // its implementations, each showing the inputs it prompts for; the path must name a member of one of them.
                    var hit = Derived(source).FirstOrDefault(d => CheckPath(d, path, fits, out _) == null);
                    fault = hit == null ? fault : CheckPath(hit, path, fits, out item);
                }

                if (fault != null)
                {
                    offenders.Add($"{file}: {element} {a.Name.LocalName}=\"{a.Value}\": {fault}");
                }

                // A list of model objects (not strings or numbers) needs a template or a member to show for each.
                var shows = Shows.Select(p => a.Name.LocalName.Replace("FooterMenu", "Menu").Replace("ItemsSource", "") + p).ToList(); // a NavigationView's menus: MenuItemTemplate
                if (a.Name.LocalName.EndsWith("ItemsSource") && (item is SrcType || item is Type { IsValueType: false } t && t != typeof(string) && t != typeof(object))
                    && !shows.Any(p => e.Attribute(p) != null || e.Element(e.Name + "." + p) != null))
                {
                    bareLists.Add($"{file}: {element} {a.Name.LocalName}=\"{a.Value}\" of {(item as Type)?.FullName ?? ((SrcType)item).FullName}");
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

        /// <summary>Walks "A.B(x).C" from the source type: the fault, or null when the path holds as far as its types are known; item is what the last member enumerates, where known.</summary>
        private string CheckPath(object type, string path, Type fits, out object item)
        {
            item = null;
            var segments = SplitTop(path, '.').Select(s => s.Trim()).ToList();
            for (var i = 0; i < segments.Count && type != null; i++)
            {
                var name = Regex.Match(segments[i], @"^@?(\w+)").Groups[1].Value;
                var (found, next, isMethod, items) = FindMember(type, name, new HashSet<object>());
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
                item = items;
            }

            return null;
        }

        /// <summary>A public member of a loaded type (with its interfaces' members), or a member of a 027 type or its bases; Items is what it enumerates.</summary>
        private (bool Found, object Type, bool IsMethod, object Items) FindMember(object type, string name, HashSet<object> seen)
        {
            if (!seen.Add(type))
            {
                return default;
            }

            if (type is Type t)
            {
                var member = new[] { t }.Concat(t.IsInterface ? t.GetInterfaces() : Type.EmptyTypes)
                    .SelectMany(i => i.GetMember(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)).FirstOrDefault();
                var result = member switch { PropertyInfo p => p.PropertyType, FieldInfo f => f.FieldType, MethodInfo m => m.ReturnType, _ => null };
                var items = result?.GetInterfaces().Append(result).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
                return (member != null, result, member is MethodInfo, items);
            }

            var s = (SrcType)type;
            return s.Members.TryGetValue(name, out var declared)
                ? (true, Resolve(declared.Type.TrimEnd('(', ')'), declared.Ctx), declared.Type.EndsWith("()"), Regex.Match(declared.Type, @"<([\w.]+)>$") is { Success: true } g ? Resolve(g.Groups[1].Value, declared.Ctx) : null)
                : s.Bases.Select(b => Resolve(b.Type, b.Ctx)).Where(b => b != null).Select(b => FindMember(b, name, seen)).FirstOrDefault(r => r.Found);
        }

        /// <summary>The loaded classes that implement an interface, or the 027 types that derive from a 027 type.</summary>
        private IEnumerable<object> Derived(object type) => type is Type face ? loaded.Values.Where(c => c.IsClass && face.IsAssignableFrom(c))
            : src.Values.Where(d => d.Bases.Any(b => Resolve(b.Type, b.Ctx) == type));

        /// <summary>"Type.Name" of every ICommand property of a view model and its bases, or of its implementations when it is an interface.</summary>
        private IEnumerable<string> Commands(object vm) => (vm is Type { IsInterface: true } || vm is SrcType { IsInterface: true } ? Derived(vm) : new[] { vm }).SelectMany(Declared);

        private IEnumerable<string> Declared(object type) => type switch
        {
            Type { IsClass: true } t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.DeclaringType.Name + "." + p.Name),
            SrcType s => s.Members.Where(m => IsCommand(m.Value)).Select(m => s.FullName.Split('.').Last() + "." + m.Key).Concat(s.Bases.Select(b => Resolve(b.Type, b.Ctx)).Where(b => b != null).SelectMany(Declared)),
            _ => Enumerable.Empty<string>(),
        };

        /// <summary>Whether a 027 member is declared of a command type (generic arguments set aside).</summary>
        private bool IsCommand((string Type, Ctx Ctx) member) =>
            !member.Type.EndsWith("()") && Resolve(Regex.Replace(member.Type, @"<(.*)>$", m => "`" + SplitTop(m.Groups[1].Value, ',').Count()), member.Ctx) is Type t && typeof(ICommand).IsAssignableFrom(t);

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
            foreach (Match decl in Regex.Matches(text, @"\b(class|interface|struct|record)\s+(\w+)[^{;]*?(?::([^{]*?))?(?:\bwhere\b[^{]*)?\{"))
            {
                var ns = Regex.Matches(text.Substring(0, decl.Index), @"\bnamespace\s+([\w.]+)").LastOrDefault()?.Groups[1].Value ?? "";
                var ctx = new Ctx(ns, usings, aliases);
                var fullName = (ns.Length > 0 ? ns + "." : "") + decl.Groups[2].Value;
                var type = src.TryGetValue(fullName, out var known) ? known : src[fullName] = new SrcType { FullName = fullName, IsInterface = decl.Groups[1].Value == "interface" };
                type.Code += text;
                type.Bases.AddRange(SplitTop(decl.Groups[3].Value, ',').Select(b => b.Trim()).Where(b => b.Length > 0).Select(b => (b, ctx)));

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
            public bool IsInterface;
            public string Code; // the text of the files declaring it
            public (string Type, Ctx Ctx)? DataContext;
            public readonly Dictionary<string, (string Type, Ctx Ctx)> Members = new Dictionary<string, (string, Ctx)>();
            public readonly List<(string Type, Ctx Ctx)> Bases = new List<(string, Ctx)>();
        }

        /// <summary>A ContentDialog shows a built-in button only with a caption: a bound button command needs its text in the markup, under the dialog's x:Uid in Resources.resw, or set in its code-behind; and a built-in button that runs the command of a button of the dialog's own shows that button twice.</summary>
        [Fact]
        public void EveryBoundContentDialogButtonHasACaption()
        {
            var app = AppFolder();
            keys = ResourceKeys(app);
            foreach (var xaml in Directory.GetFiles(Path.Combine(app, "src"), "*.xaml", SearchOption.AllDirectories).OrderBy(f => f))
            {
                var dialog = XDocument.Load(xaml).Root;
                var code = File.Exists(xaml + ".cs") ? File.ReadAllText(xaml + ".cs") : "";
                foreach (var button in new[] { "PrimaryButton", "SecondaryButton", "CloseButton" }.Where(b => dialog.Name.LocalName == "ContentDialog" && dialog.Attribute(b + "Command") != null))
                {
                    var command = dialog.Attribute(button + "Command").Value;
                    if (dialog.Descendants().Any(e => e.Name.LocalName.EndsWith("Button") && (string)e.Attribute("Command") == command))
                    {
                        offenders.Add($"{Path.GetRelativePath(app, xaml)}: the built-in {button} repeats a button of its own");
                    }

                    if (dialog.Attribute(button + "Text") == null && !keys.Contains(dialog.Attribute(X + "Uid")?.Value + "." + button + "Text") && !Regex.IsMatch(code, $@"\b{button}Text\s*="))
                    {
                        offenders.Add($"{Path.GetRelativePath(app, xaml)}: a bound {button}Command without {button}Text");
                    }
                }
            }

            Assert.True(offenders.Count == 0, "Dialog buttons that never show or show twice:\n" + string.Join("\n", offenders));
        }
    }
}
