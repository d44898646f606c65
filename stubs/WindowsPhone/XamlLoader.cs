// Stand-in for Silverlight's XAML reader: builds the stand-in elements from the app's embedded .xaml files,
// finds the pages that URIs name, and opens the app's embedded files as streams.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Xaml
{
    public static class XamlLoader
    {
        const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Documents"
        };
        static readonly object Skip = new object();
        static Dictionary<string, (Assembly assembly, string name)> resources;

        /// <summary>The names of the handlers the XAML wired on each element (the host taps an element by them).</summary>
        public static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, List<string>> HandlerNames = new System.Runtime.CompilerServices.ConditionalWeakTable<object, List<string>>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        class Context
        {
            public object Root;
            public FrameworkElement Scope;
            public List<object> Ancestors = new List<object>();
        }

        // ---- the app's embedded files ----

        static Dictionary<string, (Assembly, string)> Resources
        {
            get
            {
                if (resources != null) return resources;
                var map = new Dictionary<string, (Assembly, string)>(StringComparer.OrdinalIgnoreCase);
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    foreach (var n in a.GetManifestResourceNames())
                    {
                        map[a.GetName().Name + ";component/" + n] = (a, n);
                        if (!map.ContainsKey(n)) map[n] = (a, n);
                    }
                return resources = map;
            }
        }

        /// <summary>"/syvinor;component/A/B.xaml", "/A/B.xaml", "../A/B.png" → the key of the embedded file.</summary>
        static string Key(Uri uri)
        {
            var s = uri.OriginalString;
            int q = s.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) s = s.Substring(0, q);
            while (s.StartsWith("../")) s = s.Substring(3);
            return Uri.UnescapeDataString(s.TrimStart('/', '.'));
        }

        public static Stream OpenResource(Uri uri)
        {
            if (uri == null) return null;
            if (uri.IsAbsoluteUri) return null;
            if (Resources.TryGetValue(Key(uri), out var r)) return r.Item1.GetManifestResourceStream(r.Item2);
            return null;
        }

        static XDocument Load(Uri uri)
        {
            using (var s = OpenResource(uri))
            {
                if (s == null) throw new XamlParseException("No embedded XAML at " + uri);
                return XDocument.Load(s);
            }
        }

        /// <summary>The x:Class of the page whose XAML sits at the URI's path.</summary>
        public static Type FindPageClass(Uri uri)
        {
            var key = Key(uri);
            if (!key.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase) || !Resources.TryGetValue(key, out var r)) return null;
            XDocument doc;
            using (var s = r.Item1.GetManifestResourceStream(r.Item2)) doc = XDocument.Load(s);
            var cls = (string)doc.Root.Attribute(XName.Get("Class", XamlNs));
            return cls == null ? null : r.Item1.GetType(cls);
        }

        // ---- building ----

        public static void LoadComponent(object component, Uri uri)
        {
            var doc = Load(uri);
            var ctx = new Context { Root = component, Scope = component as FrameworkElement };
            Apply(doc.Root, component, ctx);
        }

        public static void LoadDictionary(ResourceDictionary dictionary, Uri uri)
        {
            var doc = Load(uri);
            Apply(doc.Root, dictionary, new Context { Root = dictionary });
        }

        static object Build(XElement e, Context ctx)
        {
            var type = ResolveType(e.Name);
            if (type == null)
            {
                // Elements whose type is not found and whose name ends like an animation,
                // transform, geometry, gradient stop, trigger or visual state are dropped without
                // a trace in this stub, unlike Silverlight, which builds them as part of the tree.
                if (DrawingOnly(e.Name.LocalName)) return Skip;
                throw new XamlParseException("Unknown XAML element " + e.Name);
            }
            if (typeof(DataTemplate).IsAssignableFrom(type))
            {
                var template = (DataTemplate)Activator.CreateInstance(type);
                var body = e.Elements().FirstOrDefault();
                var root = ctx.Root;
                var ancestors = ctx.Ancestors.ToList();
                if (body != null)
                    template.Factory = () =>
                    {
                        var inner = new Context { Root = root, Ancestors = ancestors.ToList() };
                        var t = ResolveType(body.Name);
                        var obj = Activator.CreateInstance(t);
                        inner.Scope = obj as FrameworkElement;
                        Apply(body, obj, inner);
                        return (DependencyObject)obj;
                    };
                return template;
            }
            var instance = Activator.CreateInstance(type);
            Apply(e, instance, ctx);
            return instance;
        }

        static bool DrawingOnly(string name)
        {
            return name.EndsWith("Animation") || name.EndsWith("KeyFrame") || name.EndsWith("Transform") || name.EndsWith("Ease")
                || name.EndsWith("Projection") || name.EndsWith("Effect") || name.EndsWith("Geometry") || name.EndsWith("Stop")
                || name.EndsWith("KeyFrames") || name.EndsWith("Trigger") || name.EndsWith("VisualState") || name.EndsWith("VisualStateGroup");
        }

        static void Apply(XElement e, object obj, Context ctx)
        {
            ctx.Ancestors.Add(obj);
            try
            {
                var type = obj.GetType();
                var name = (string)e.Attribute(XName.Get("Name", XamlNs)) ?? (string)e.Attribute("Name");
                if (name != null)
                {
                    if (obj is FrameworkElement fe) fe.Name = name;
                    ctx.Scope?.RegisterName(name, obj);
                }
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration || a.Name.NamespaceName == XamlNs || a.Name.LocalName == "Name") continue;
                    if (a.Name.NamespaceName.StartsWith("http://schemas.openxmlformats.org") || a.Name.NamespaceName.StartsWith("http://schemas.microsoft.com/expression")) continue;
                    SetAttribute(e, obj, type, a, ctx);
                }
                var children = e.Elements().ToList();
                var content = new List<object>();
                foreach (var c in children)
                {
                    if (c.Name.LocalName.Contains("."))
                        SetPropertyElement(c, obj, ctx);
                    else
                    {
                        var child = Build(c, ctx);
                        if (child == Skip) continue;
                        content.Add(child);
                        AddContent(obj, child, c, ctx);
                    }
                }
                if (children.Count == 0 && !string.IsNullOrWhiteSpace(e.Value))
                    AddContent(obj, e.Value.Trim(), e, ctx);
            }
            finally
            {
                ctx.Ancestors.RemoveAt(ctx.Ancestors.Count - 1);
            }
        }

        static void SetAttribute(XElement e, object obj, Type type, XAttribute a, Context ctx)
        {
            var local = a.Name.LocalName;
            var text = a.Value;
            if (local.Contains("."))
            {
                var owner = ResolveType(XName.Get(local.Substring(0, local.IndexOf('.')), a.Name.NamespaceName == "" ? e.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName));
                if (owner == null && a.Name.NamespaceName == "") owner = ResolveType(XName.Get(local.Substring(0, local.IndexOf('.')), PresentationNs));
                var setter = owner?.GetMethod("Set" + local.Substring(local.IndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
                // An attached property whose owner type or static setter is not found is ignored
                // here, while Silverlight's parser throws a XamlParseException for it.
                if (setter == null) return;
                var v = Value(text, setter.GetParameters()[1].ParameterType, ctx);
                if (v != Skip) setter.Invoke(null, new[] { obj, v });
                return;
            }
            var ev = type.GetEvent(local);
            if (ev != null)
            {
                AttachHandler(obj, ev, text, ctx);
                return;
            }
            var p = type.GetProperty(local, BindingFlags.Public | BindingFlags.Instance);
            // An attribute that names no public instance property or event is skipped silently in
            // this stub; Silverlight rejects an unknown attribute with a XamlParseException.
            if (p == null) return;
            if (text.StartsWith("{Binding"))
            {
                if (obj is FrameworkElement fe) fe.AddBinding(null, p, ParseBinding(text, ctx));
                return;
            }
            if (!p.CanWrite) return;
            var value = Value(text, p.PropertyType, ctx);
            if (value != Skip) p.SetValue(obj, value);
        }

        static void AttachHandler(object obj, EventInfo ev, string method, Context ctx)
        {
            for (var t = ctx.Root?.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (m == null) continue;
                var handler = Delegate.CreateDelegate(ev.EventHandlerType, ctx.Root, m, false);
                if (handler == null)
                    handler = CreateAdapter(ev.EventHandlerType, ctx.Root, m);
                ev.AddEventHandler(obj, handler);
                HandlerNames.GetOrCreateValue(obj).Add(method);
                return;
            }
            throw new XamlParseException("No method " + method + " on " + ctx.Root?.GetType() + " for event " + ev.Name);
        }

        /// <summary>A handler whose argument type differs from the event's (as the markup compiler allowed for routed args).</summary>
        static Delegate CreateAdapter(Type handlerType, object target, MethodInfo m)
        {
            var invoke = handlerType.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Linq.Expressions.Expression.Parameter(p.ParameterType)).ToArray();
            var args = m.GetParameters().Select((p, i) => (Linq.Expressions.Expression)Linq.Expressions.Expression.TypeAs(ps[i], p.ParameterType)).ToArray();
            var call = Linq.Expressions.Expression.Call(Linq.Expressions.Expression.Constant(target), m, args);
            return Linq.Expressions.Expression.Lambda(handlerType, call, ps).Compile();
        }

        static void SetPropertyElement(XElement c, object obj, Context ctx)
        {
            var local = c.Name.LocalName;
            var propName = local.Substring(local.IndexOf('.') + 1);
            var ownerName = local.Substring(0, local.IndexOf('.'));
            var p = obj.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
            var owner = ResolveType(XName.Get(ownerName, c.Name.NamespaceName));
            if (p == null || (owner != null && !owner.IsInstanceOfType(obj)))
            {
                // an attached property: Owner.SetProp(obj, value)
                var setter = owner?.GetMethod("Set" + propName, BindingFlags.Public | BindingFlags.Static);
                foreach (var ce in c.Elements())
                {
                    var v = Build(ce, ctx);
                    if (v != Skip && setter != null) setter.Invoke(null, new[] { obj, v });
                }
                return;
            }
            var current = p.GetValue(obj);
            foreach (var ce in c.Elements())
            {
                var v = Build(ce, ctx);
                if (v == Skip) continue;
                if (current is ResourceDictionary rd) rd[ResourceKey(ce, v)] = v;
                else if (current is IList list && !(v is IList)) list.Add(v);
                else if (current != null && !p.CanWrite && AddTo(current, v)) { }
                else if (p.CanWrite) p.SetValue(obj, ConvertValue(v, p.PropertyType));
            }
        }

        static bool AddTo(object collection, object item)
        {
            var add = collection.GetType().GetMethod("Add", new[] { item.GetType() }) ?? collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
            if (add == null) return false;
            add.Invoke(collection, new[] { item });
            return true;
        }

        static object ResourceKey(XElement e, object value)
        {
            var key = (string)e.Attribute(XName.Get("Key", XamlNs)) ?? (string)e.Attribute(XName.Get("Name", XamlNs));
            if (key != null) return key;
            if (value is Style s) return s.TargetType ?? (object)Guid.NewGuid();
            return Guid.NewGuid();
        }

        static void AddContent(object obj, object child, XElement c, Context ctx)
        {
            if (obj is ResourceDictionary rd) { rd[ResourceKey(c, child)] = child; return; }
            var attr = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (attr == null)
            {
                if (obj is IList l) { l.Add(child); return; }
                throw new XamlParseException(obj.GetType() + " takes no content (" + c.Name + ")");
            }
            var p = obj.GetType().GetProperty(attr.Name) ?? throw new XamlParseException(obj.GetType() + " has no " + attr.Name + " for " + c.Name);
            var current = p.GetValue(obj);
            if (current is ResourceDictionary d) d[ResourceKey(c, child)] = child;
            else if (current is IList list && !(child is string && p.PropertyType == typeof(object))) list.Add(child);
            else if (current != null && !p.CanWrite) AddTo(current, child);
            else p.SetValue(obj, ConvertValue(child, p.PropertyType));
        }

        // ---- values ----

        static object Value(string text, Type type, Context ctx)
        {
            if (text.StartsWith("{") && !text.StartsWith("{}"))
            {
                var inner = text.Substring(1, text.Length - 2).Trim();
                var kind = inner.Split(' ')[0];
                var arg = inner.Substring(kind.Length).Trim();
                switch (kind)
                {
                    case "StaticResource":
                    case "ThemeResource":
                        var r = FindResource(arg, ctx);
                        // A StaticResource key that no ancestor, the application or ThemeResources
                        // supplies gives Skip, so the property keeps its default; Silverlight
                        // throws a XamlParseException when a static resource cannot be found.
                        return r == null ? Skip : ConvertValue(r, type);
                    case "x:Null":
                        return null;
                    default:
                        // Any other markup extension gives Skip, so the property is never set,
                        // whereas Silverlight evaluates TemplateBinding and RelativeSource and
                        // applies the result.
                        return Skip;   // TemplateBinding, RelativeSource and the like only draw
                }
            }
            return FromString(text, type);
        }

        static object FindResource(string key, Context ctx)
        {
            for (int i = ctx.Ancestors.Count - 1; i >= 0; i--)
            {
                var rd = (ctx.Ancestors[i] as FrameworkElement)?.Resources ?? (ctx.Ancestors[i] as ResourceDictionary) ?? (ctx.Ancestors[i] as Application)?.Resources;
                var v = rd?[key];
                if (v != null) return v;
            }
            return Application.Current?.Resources[key] ?? ThemeResources.Find(key);
        }

        static Binding ParseBinding(string text, Context ctx)
        {
            var inner = text.Substring(1, text.Length - 2).Trim().Substring("Binding".Length);
            var b = new Binding();
            foreach (var part in SplitArgs(inner))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) { b.Path = new PropertyPath(part); continue; }
                var k = part.Substring(0, eq).Trim();
                var v = part.Substring(eq + 1).Trim();
                switch (k)
                {
                    case "Path": b.Path = new PropertyPath(v); break;
                    case "ElementName": b.ElementName = v; break;
                    case "Source": b.Source = Value(v, typeof(object), ctx); break;
                    case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v); break;
                    case "Converter": b.Converter = Value(v, typeof(IValueConverter), ctx) as IValueConverter; break;
                    case "ConverterParameter": b.ConverterParameter = v; break;
                }
            }
            return b;
        }

        static IEnumerable<string> SplitArgs(string s)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}') depth--;
                else if (s[i] == ',' && depth == 0)
                {
                    if (s.Substring(start, i - start).Trim().Length > 0) yield return s.Substring(start, i - start).Trim();
                    start = i + 1;
                }
            }
            if (s.Substring(start).Trim().Length > 0) yield return s.Substring(start).Trim();
        }

        /// <summary>Turns a value (a string from XAML, or a bound value) into the property's type.</summary>
        public static object ConvertValue(object value, Type type)
        {
            if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                var v = FromString(s, type);
                return v == Skip ? (type.IsValueType ? Activator.CreateInstance(type) : null) : v;
            }
            if (type == typeof(string)) return value.ToString();
            if (value is Uri u && typeof(ImageSource).IsAssignableFrom(type)) return new BitmapImage(u);
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsEnum) return Enum.ToObject(t, value);
            try { return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture); } catch { return null; }
        }

        static object FromString(string s, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, inv);
            if (t == typeof(int)) return int.Parse(s, inv);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return Enum.Parse(t, s, true);
            double[] nums() => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, inv)).ToArray();
            if (t == typeof(Thickness))
            {
                var n = nums();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            // Only the first number is used, so "4,0,4,0" gives a uniform radius of 4 here, while
            // Silverlight also accepts four values and sets each corner separately.
            if (t == typeof(CornerRadius)) return new CornerRadius(nums()[0]);
            if (t == typeof(Point)) { var n = nums(); return new Point(n[0], n[1]); }
            if (t == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, inv));
            }
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Brush) || t == typeof(SolidColorBrush)) return new SolidColorBrush(Color.Parse(s));
            if (typeof(ImageSource).IsAssignableFrom(t)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(FontFamily)) return new FontFamily(s);
            // Only Normal and Bold exist in this stub: "SemiBold", "ExtraBold" and "Black" all
            // become Bold and every other name becomes Normal, unlike Silverlight, which keeps
            // each named weight distinct.
            if (t == typeof(FontWeight)) return s == "Bold" || s == "SemiBold" || s == "ExtraBold" || s == "Black" ? FontWeights.Bold : FontWeights.Normal;
            if (t == typeof(FontStyle)) return s == "Italic" ? FontStyles.Italic : FontStyles.Normal;
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (t == typeof(Duration)) return new Duration(TimeSpan.Parse(s, inv));
            if (t == typeof(InputScope))
            {
                var scope = new InputScope();
                scope.Names.Add(new InputScopeName((InputScopeNameValue)Enum.Parse(typeof(InputScopeNameValue), s, true)));
                return scope;
            }
            // Every CacheMode string becomes a BitmapCache, so the text is never checked, unlike
            // Silverlight, which only accepts "BitmapCache".
            if (t == typeof(CacheMode)) return new BitmapCache();
            if (t == typeof(Type)) return ResolveType(XName.Get(s.Contains(":") ? s.Substring(s.IndexOf(':') + 1) : s, PresentationNs));
            return Skip;
        }

        // ---- types ----

        static Type ResolveType(XName name)
        {
            var key = name.ToString();
            lock (typeCache)
            {
                if (typeCache.TryGetValue(key, out var cached)) return cached;
                Type found = null;
                var ns = name.NamespaceName;
                IEnumerable<string> candidates = ns == PresentationNs || ns == "" ? PresentationClrNamespaces
                    : ns.StartsWith("clr-namespace:") ? new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] }
                    : ns == XamlNs ? new[] { "System" } : new string[0];
                foreach (var c in candidates)
                {
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    {
                        found = a.GetType(c + "." + name.LocalName);
                        if (found != null) break;
                    }
                    if (found != null) break;
                }
                typeCache[key] = found;
                return found;
            }
        }
    }

    /// <summary>The phone's theme resources that the app's XAML names (PhoneTextNormalStyle, PhoneForegroundBrush, ...).</summary>
    public static class ThemeResources
    {
        public static object Find(string key)
        {
            if (!key.StartsWith("Phone")) return null;
            // Theme brushes here are fixed: a key containing "Background" or "Chrome" gives black
            // and every other brush, accent brushes included, gives white, whereas the phone picks
            // them from the user's dark or light theme and accent colour.
            if (key.EndsWith("Brush")) return new SolidColorBrush(key.Contains("Background") || key.Contains("Chrome") ? Colors.Black : Colors.White);
            if (key.EndsWith("Color")) return Colors.White;
            // Every "Phone...Style" key gives an empty Style with no setters, while the phone's
            // theme styles set fonts, sizes and margins.
            if (key.EndsWith("Style")) return new Style();
            // Every font-size key gives 20, although the phone's theme sizes differ, for example
            // PhoneFontSizeLarge is larger than PhoneFontSizeNormal.
            if (key.Contains("FontSize")) return 20.0;
            if (key.Contains("FontFamily")) return new FontFamily("Segoe WP");
            if (key.EndsWith("Thickness")) return new Thickness(12);
            return null;
        }
    }
}
