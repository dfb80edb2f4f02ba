// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: Rhino hosts Eto's
// platform, and this is a headless one. It draws nothing and is no renderer: every Eto handler is
// a proxy that keeps the values set on it, answers defaults and raises the widget's change events,
// so that forms, dialogs and panels can be created and driven from code (examples and tests). As a
// host platform does, a container's handler lists its content as its visual controls, so a shown
// window loads its controls; and the UI thread gets a synchronization context that runs posted work.
namespace Rhino.UI.Headless
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Castle.DynamicProxy;
    using Eto;
    using Eto.Drawing;
    using Eto.Forms;

    /// <summary>
    /// The headless Eto platform: for every public handler interface of Eto.dll it creates a
    /// Castle DynamicProxy that remembers property values and returns defaults.
    /// </summary>
    public class HeadlessPlatform : Platform
    {
        static readonly object sync = new object();
        static readonly ProxyGenerator generator = new ProxyGenerator();
        static HeadlessPlatform instance;

        /// <summary>
        /// Answers for the next modal windows, first in first out. Dialog.ShowModal (and Dialog&lt;T&gt;.ShowModal)
        /// runs the first answer inside the call with the shown window: fill its fields, click OK or call Close(result).
        /// With no answer waiting, ShowModal returns at once and the dialog keeps its default result.
        /// </summary>
        public static readonly ConcurrentQueue<Action<Window>> ModalAnswers = new ConcurrentQueue<Action<Window>>();

        /// <summary>
        /// Answers for the next common dialogs (file, folder, colour, font dialogs) and message boxes, first in
        /// first out. ShowDialog runs the first answer with the dialog widget (a CommonDialog: set FileName etc.)
        /// or, for a message box, with its MessageBox.IHandler (Text, Caption, Buttons), and returns its result.
        /// With no answer waiting, a common dialog returns Cancel and a message box its default button.
        /// </summary>
        public static readonly ConcurrentQueue<Func<object, DialogResult>> DialogAnswers = new ConcurrentQueue<Func<object, DialogResult>>();

        public override string ID => "Headless";

        public HeadlessPlatform()
        {
            var handlers = typeof(Platform).Assembly.GetExportedTypes()
                .Where(t => t.IsInterface && t.IsNested && t.Name.EndsWith("Handler", StringComparison.Ordinal));
            foreach (var type in handlers)
            {
                var handlerType = type;
                Add(handlerType, () => CreateHandler(handlerType));
            }
        }

        /// <summary>
        /// Sets up the headless platform and the process's single Eto Application once, and makes the
        /// platform current on the calling thread, with the UI thread's synchronization context when the
        /// thread has none. Safe to call any number of times from any thread.
        /// </summary>
        public static Application EnsureInitialized()
        {
            lock (sync)
            {
                if (instance == null)
                {
                    var platform = new HeadlessPlatform();
                    Initialize(platform);
                    new Application(platform).Attach();
                    instance = platform;
                }
                if (Instance != instance)
                    Initialize(instance);
                if (SynchronizationContext.Current == null)
                    SynchronizationContext.SetSynchronizationContext(new HeadlessSynchronizationContext());
                return Application.Instance;
            }
        }

        /// <summary>
        /// The UI thread's context. With no message loop to post to, posted work runs at once on the
        /// posting thread, one piece at a time, as the headless Application.Invoke does.
        /// </summary>
        sealed class HeadlessSynchronizationContext : SynchronizationContext
        {
            readonly object gate = new object();

            public override void Post(SendOrPostCallback d, object state) => Send(d, state);

            public override void Send(SendOrPostCallback d, object state)
            {
                lock (gate)
                    d(state);
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        internal static object CreateHandler(Type handlerType)
        {
            return generator.CreateInterfaceProxyWithoutTarget(handlerType, new HandlerInterceptor(handlerType));
        }

        /// <summary>Keeps the state of one handler and answers its calls.</summary>
        sealed class HandlerInterceptor : IInterceptor
        {
            static readonly ConcurrentDictionary<string, MethodInfo> eventMethods = new ConcurrentDictionary<string, MethodInfo>();
            readonly Dictionary<string, Type> properties = new Dictionary<string, Type>();
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public HandlerInterceptor(Type handlerType)
            {
                foreach (var type in new[] { handlerType }.Concat(handlerType.GetInterfaces()))
                    foreach (var property in type.GetProperties())
                        if (!properties.ContainsKey(property.Name))
                            properties.Add(property.Name, property.PropertyType);
            }

            Widget Widget => Get("Widget") as Widget;

            public void Intercept(IInvocation invocation)
            {
                var method = invocation.Method;
                var args = invocation.Arguments;
                if (method.IsSpecialName && method.Name.StartsWith("get_", StringComparison.Ordinal) && args.Length == 0)
                    invocation.ReturnValue = Get(method.Name.Substring(4));
                else if (method.IsSpecialName && method.Name.StartsWith("set_", StringComparison.Ordinal) && args.Length == 1)
                    Set(method.Name.Substring(4), args[0]);
                else
                    invocation.ReturnValue = Call(method, args, invocation.Proxy);
            }

            object Get(string name)
            {
                if ((name == "Width" || name == "Height") && properties.ContainsKey("Size"))
                {
                    var size = (Size)Get("Size");
                    return name == "Width" ? size.Width : size.Height;
                }
                if (name == "VisualControls")
                {
                    var panel = Widget as Panel;
                    if (panel != null)
                        return panel.Content == null ? new Control[0] : new[] { panel.Content };
                    return (Widget as Eto.Forms.Container)?.Controls ?? new Control[0];
                }
                if (name == "SelectedItems" && properties.ContainsKey("SelectedItem"))
                {
                    var item = Get("SelectedItem");
                    return item == null ? new object[0] : new[] { item };
                }
                if (name == "SelectedItems" && properties.ContainsKey("SelectedRows"))
                {
                    var items = ((IEnumerable<object>)Get("DataStore")).ToList();
                    return ((IEnumerable<int>)Get("SelectedRows")).Where(i => i >= 0 && i < items.Count).Select(i => items[i]).ToList();
                }
                object value;
                lock (values)
                {
                    if (values.TryGetValue(name, out value))
                        return value;
                }
                Type type;
                if (!properties.TryGetValue(name, out type))
                    return null;
                value = DefaultValue(name, type);
                lock (values)
                {
                    if (!values.ContainsKey(name))
                        values[name] = value;
                    return values[name];
                }
            }

            void Set(string name, object value)
            {
                if ((name == "Width" || name == "Height") && properties.ContainsKey("Size"))
                {
                    var size = (Size)Get("Size");
                    Set("Size", name == "Width" ? new Size((int)value, size.Height) : new Size(size.Width, (int)value));
                    return;
                }
                bool changed;
                lock (values)
                {
                    object old;
                    if (!values.TryGetValue(name, out old))
                    {
                        Type type;
                        old = properties.TryGetValue(name, out type) && (type.IsValueType || type == typeof(string)) ? DefaultValue(name, type) : null;
                    }
                    changed = !Equals(old, value);
                    values[name] = value;
                }
                if (changed && name != "Widget")
                {
                    RaiseEvent("On" + name + "Changed", EventArgs.Empty);
                    if (name.StartsWith("Selected", StringComparison.Ordinal))
                        RaiseEvent("OnSelectionChanged", EventArgs.Empty);
                }
            }

            object Call(MethodInfo method, object[] args, object proxy)
            {
                switch (method.Name)
                {
                    case "Create":
                        CopyCreateArguments(method, args);
                        if (method.ReturnType == typeof(object))
                            return args.OfType<Bitmap>().FirstOrDefault() ?? new object();
                        break;
                    case "Invoke":
                    case "AsyncInvoke":
                        (args.FirstOrDefault() as Action)?.Invoke();
                        return null;
                    case "GetBitmap":
                        return (args.FirstOrDefault() as IconFrame)?.ControlObject as Bitmap;
                    case "GetPixelSize":
                        return ((args.FirstOrDefault() as IconFrame)?.ControlObject as Bitmap)?.Size ?? Size.Empty;
                    case "Show":
                        if (Widget is Window)
                            RaiseEvent("OnShown", EventArgs.Empty);
                        return null;
                    case "ShowModal":
                    case "ShowModalAsync":
                        ShowModal();
                        return method.ReturnType == typeof(Task) ? Task.FromResult(true) : null;
                    case "ShowDialog":
                        return ShowDialog(proxy);
                    case "Close":
                        if (Widget is Window)
                        {
                            var closing = new CancelEventArgs();
                            RaiseEvent("OnClosing", closing);
                            if (!closing.Cancel)
                                RaiseEvent("OnClosed", EventArgs.Empty);
                        }
                        return null;
                    case "SelectRow":
                    case "UnselectRow":
                    case "SelectAll":
                    case "UnselectAll":
                        if (properties.ContainsKey("SelectedRows"))
                        {
                            Set("SelectedRows", SelectRows(method.Name, args));
                            return null;
                        }
                        break;
                }
                return DefaultValue(method.Name, method.ReturnType);
            }

            /// <summary>Create(width, height, …), Create(family, size, …): the arguments become the handler's Size, Family, Size, FontStyle….</summary>
            void CopyCreateArguments(MethodInfo method, object[] args)
            {
                var parameters = method.GetParameters();
                var width = parameters.FirstOrDefault(p => p.Name == "width");
                var height = parameters.FirstOrDefault(p => p.Name == "height");
                lock (values)
                {
                    if (width != null && height != null && properties.ContainsKey("Size"))
                        values["Size"] = new Size((int)args[width.Position], (int)args[height.Position]);
                    foreach (var parameter in parameters)
                    {
                        var arg = args[parameter.Position];
                        if (arg == null || parameter == width || parameter == height)
                            continue;
                        var name = properties.Keys
                            .Where(p => properties[p].IsInstanceOfType(arg))
                            .OrderBy(p => string.Equals(p, parameter.Name, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                            .FirstOrDefault(p => string.Equals(p, parameter.Name, StringComparison.OrdinalIgnoreCase)
                                || p.EndsWith(parameter.Name, StringComparison.OrdinalIgnoreCase)
                                || parameter.Name.EndsWith(p, StringComparison.OrdinalIgnoreCase));
                        if (name != null)
                            values[name] = arg;
                        var family = arg as FontFamily;
                        if (family != null && properties.ContainsKey("FamilyName"))
                            values["FamilyName"] = family.Name;
                        var frame = (arg as IEnumerable<IconFrame>)?.FirstOrDefault();
                        if (frame != null && properties.ContainsKey("Size"))
                            values["Size"] = frame.PixelSize;
                    }
                }
            }

            IEnumerable<int> SelectRows(string action, object[] args)
            {
                var rows = ((IEnumerable<int>)Get("SelectedRows")).ToList();
                switch (action)
                {
                    case "SelectRow":
                        if (!(bool)Get("AllowMultipleSelection"))
                            rows.Clear();
                        if (!rows.Contains((int)args[0]))
                            rows.Add((int)args[0]);
                        return rows;
                    case "UnselectRow":
                        return rows.Where(r => r != (int)args[0]).ToList();
                    case "SelectAll":
                        return Enumerable.Range(0, (Get("DataStore") as IEnumerable<object>)?.Count() ?? 0).ToList();
                    default:
                        return new List<int>();
                }
            }

            void ShowModal()
            {
                var window = Widget as Window;
                if (window == null)
                    return;
                RaiseEvent("OnShown", EventArgs.Empty);
                Action<Window> answer;
                if (ModalAnswers.TryDequeue(out answer))
                    answer(window);
            }

            DialogResult ShowDialog(object proxy)
            {
                var messageBox = proxy as MessageBox.IHandler;
                if (messageBox != null)
                    Console.WriteLine(string.IsNullOrEmpty(messageBox.Caption) ? messageBox.Text : messageBox.Caption + ": " + messageBox.Text);
                Func<object, DialogResult> answer;
                if (DialogAnswers.TryDequeue(out answer))
                    return answer((object)messageBox ?? Widget);
                if (messageBox == null)
                    return DialogResult.Cancel;
                if (messageBox.DefaultButton == MessageBoxDefaultButton.Cancel)
                    return DialogResult.Cancel;
                if (messageBox.DefaultButton == MessageBoxDefaultButton.No)
                    return DialogResult.No;
                return messageBox.Buttons == MessageBoxButtons.YesNo || messageBox.Buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.Ok;
            }

            /// <summary>Calls the widget's protected On…(e) method, as a real platform's callback would.</summary>
            void RaiseEvent(string methodName, EventArgs e)
            {
                var widget = Widget;
                if (widget == null)
                    return;
                var method = eventMethods.GetOrAdd(widget.GetType().FullName + "." + methodName, key =>
                    widget.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { e.GetType() }, null));
                if (method == null)
                    return;
                try
                {
                    method.Invoke(widget, new object[] { e });
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }

            static object DefaultValue(string name, Type type)
            {
                if (type == typeof(bool) && (name == "Enabled" || name == "Visible" || name == "RecurseToChildren"))
                    return true;
                if (type == typeof(int) && (name == "SelectedIndex" || name == "SelectedRow"))
                    return -1;
                if (type == typeof(void))
                    return null;
                if (type == typeof(string))
                    return "";
                if (type == typeof(Font))
                    return new Font(SystemFont.Default);
                if (type == typeof(Screen))
                    return new Screen((Screen.IHandler)CreateHandler(typeof(Screen.IHandler)));
                if (type == typeof(Task))
                    return Task.FromResult(true);
                if (type.IsArray)
                    return Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType)
                {
                    var arguments = type.GetGenericArguments();
                    if (type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        return Activator.CreateInstance(arguments[0]);
                    if (type.GetGenericTypeDefinition() == typeof(Task<>))
                        return typeof(Task).GetMethod("FromResult").MakeGenericMethod(arguments[0]).Invoke(null, new[] { DefaultValue(name, arguments[0]) });
                    if (arguments.Length == 1)
                    {
                        var list = typeof(List<>).MakeGenericType(arguments[0]);
                        if (type.IsAssignableFrom(list))
                            return Activator.CreateInstance(list);
                    }
                }
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
