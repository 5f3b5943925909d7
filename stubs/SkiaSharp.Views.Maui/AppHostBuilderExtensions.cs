// Stand-in for SkiaSharp.Views.Maui (not served here): only the members this app calls.
// No SkiaSharp view is used by the app, so there are no handlers to register.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder, bool registerRendererHandlers = false) => builder;
}
