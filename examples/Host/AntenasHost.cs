// Plays the Android host for the net10.0 build: installs the platform services, starts the app as Android's
// activity does, answers its alerts and prints each page its window shows.
using System.Reflection;
using System.Text;
using Antenas.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace Antenas.Host;

public sealed class AntenasHost : IDisposable
{
    readonly UiThread _ui = new();
    readonly TextWriter _console = Console.Out;
    // Writes straight to the standard output stream: the console's own writer takes Console.Out's lock while writing,
    // so going through it from inside this writer could deadlock with another thread that writes to it.
    readonly LineWriter _out = new(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    readonly HashSet<Page> _watched = new();

    public MauiApp App { get; private set; }
    public Window Window { get; private set; }
    // Everything written to the console while the host runs, line by line.
    public IReadOnlyList<string> Lines => _out.Lines;
    // The page on top: the last modal page, else the window's page, down through flyout details and navigation stacks.
    public Page CurrentPage => Leaf(Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page);

    public static AntenasHost Start(string dataDir)
    {
        var host = new AntenasHost(Path.GetFullPath(dataDir));
        try { host.RunAsync(host.Create).GetAwaiter().GetResult(); }
        catch { host.Dispose(); throw; }
        return host;
    }

    AntenasHost(string dataDir)
    {
        Console.SetOut(_out);
        Directory.CreateDirectory(dataDir);
        Install(typeof(Preferences), "SetDefault", new JsonPreferences(Path.Combine(dataDir, "preferences.json")));
        Install(typeof(FileSystem), "SetCurrent", new HostFileSystem(dataDir));
        Install(typeof(DeviceInfo), "SetCurrent", new AndroidDeviceInfo());
        Install(typeof(AppInfo), "SetCurrent", new HostAppInfo(typeof(MauiProgram).Assembly.GetName().Version));
        Install(typeof(Launcher), "SetDefault", new PrintingLauncher());
        Install(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => _ui.IsCurrent), new Action<Action>(a => _ui.Dispatch(a)));
        DispatcherProvider.SetCurrent(_ui);
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new AndroidFontSizes());
    }

    static void Install(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

    void Create()
    {
        App = MauiProgram.CreateMauiApp();
        var app = App.Services.GetRequiredService<IApplication>();
        var context = new MauiContext(App.Services);
        app.Handler = new AppHandler(context);
        // Animation frames come on the UI thread, as Android's choreographer gives them.
        var ticker = context.Services.GetRequiredService<IAnimationManager>().Ticker;
        var fire = ticker.Fire;
        ticker.Fire = () => _ui.Dispatch(fire);
        Window = (Window)app.CreateWindow(new ActivationState(context));
        // The window's alert manager (an internal IAlertManager) answers through AlertPrinter.
        var alerts = DispatchProxy.Create(typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManager"), typeof(AlertPrinter));
        typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Window, alerts);
        Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) Show(Window.Page); };
        Window.ModalPushed += (_, e) => Show(e.Modal);
        Window.ModalPopped += (_, e) => Print(CurrentPage);
        Show(Window.Page);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
    }

    // Prints a page shown and, inside a flyout or navigation page, the page it shows; follows their later changes.
    void Show(Page page)
    {
        if (page == null) return;
        if (page is NavigationPage or FlyoutPage && _watched.Add(page))
            page.PropertyChanged += (_, e) => { if (e.PropertyName is "CurrentPage" or "Detail") Show(Inner(page)); };
        page.IsPlatformEnabled = true; // as a page with a platform view: its alerts are shown at once
        if (page is not NavigationPage) Print(page);
        Show(Inner(page));
    }

    static Page Inner(Page page) => page is NavigationPage n ? n.CurrentPage : (page as FlyoutPage)?.Detail;
    static Page Leaf(Page page) => Inner(page) is { } inner ? Leaf(inner) : page;
    static void Print(Page page) => Console.WriteLine($"Página: {page.GetType().Name} «{page.Title}»");

    public Task RunAsync(Action action) => RunAsync(() => { action(); return true; });
    public Task RunAsync(Func<Task> action) => RunAsync(async () => { await action(); return true; });
    public Task<T> RunAsync<T>(Func<T> func) => RunAsync(() => Task.FromResult(func()));

    public Task<T> RunAsync<T>(Func<Task<T>> func)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _ui.Dispatch(async () =>
        {
            try { done.SetResult(await func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task;
    }

    public void Dispose()
    {
        _ui.Stop();
        App?.Dispose();
        Console.SetOut(_console);
    }
}

// Console output that goes on to the real console and is also kept line by line.
sealed class LineWriter(TextWriter inner) : TextWriter
{
    readonly List<string> _lines = new();
    readonly StringBuilder _line = new();
    public override Encoding Encoding => inner.Encoding;
    public string[] Lines { get { lock (_lines) return _lines.ToArray(); } }

    public override void Write(char value) => Write(value.ToString());
    public override void Write(char[] buffer, int index, int count) => Write(new string(buffer, index, count));

    public override void Write(string? value)
    {
        inner.Write(value);
        lock (_lines)
            foreach (var c in value ?? "")
                if (c == '\n') { _lines.Add(_line.ToString().TrimEnd('\r')); _line.Clear(); }
                else _line.Append(c);
    }
}

// Android's alert dialogs: each alert is printed and answered with its cancel button.
class AlertPrinter : DispatchProxy
{
    protected override object Invoke(MethodInfo method, object[] args)
    {
        if (args.ElementAtOrDefault(1) is AlertArguments a)
        {
            var buttons = string.Join(" ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => $"[{b}]"));
            Console.WriteLine($"Alerta: «{a.Title}» {a.Message} {buttons} → {a.Cancel}");
            a.SetResult(false);
        }
        return null;
    }
}
