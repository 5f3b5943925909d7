// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
using System.ComponentModel;
using CommunityToolkit.Maui.Views;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>
    /// Returns the builder unchanged, while the toolkit's method registers its handlers and
    /// services.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTransientPopup<TPopupView, TPopupViewModel>(this IServiceCollection services)
        where TPopupView : Popup where TPopupViewModel : class, INotifyPropertyChanged
    {
        PopupService.Views[typeof(TPopupViewModel)] = typeof(TPopupView);
        return services.AddTransient<TPopupView>().AddTransient<TPopupViewModel>();
    }
}
