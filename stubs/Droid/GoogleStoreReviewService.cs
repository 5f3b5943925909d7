// Stand-in for the Google Play in-app review service on Android: prints the request; the store page opens through the launcher.
using Antenas.Forms.Interfaces;

namespace Antenas.Forms.Droid.Services;

public class GoogleStoreReviewService : INativeReviewService
{
    public Task RequestReview(bool testMode)
    {
        Console.WriteLine($"Reseña solicitada (prueba: {testMode})");
        return Task.CompletedTask;
    }

    public Task OpenStoreReviewPage() => Launcher.OpenAsync($"https://play.google.com/store/apps/details?id={AppInfo.PackageName}");
}
