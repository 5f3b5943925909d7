/*
 * Backs the about page: the app's name and version come from AppInfo. Its two commands hand off to
 * the review service, which opens the store review page or lists other apps.
 */
using Antenas.Forms.Interfaces;
using CommunityToolkit.Mvvm.Input;

namespace Antenas.Forms.ViewModels;

public partial class AboutPageViewModel
{
    private readonly IReviewService _reviewService;

    public string Nombre => AppInfo.Name;

    public string Version => AppInfo.VersionString;

    public AboutPageViewModel(IReviewService reviewService)
    {
        _reviewService = reviewService;
    }

    [RelayCommand]
    private Task Calificar() => _reviewService.OpenStoreReviewPage();

    [RelayCommand]
    private Task OtrasApps() => _reviewService.OurOtherApps();
}
