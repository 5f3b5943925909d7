/*
 * Decides when to ask the user for a store review and opens the store review page or the
 * publisher's other apps. AskForReview keeps a next-prompt date and a don't-ask-again flag in
 * Preferences. It prompts at most once each time that date passes, then moves the date seven days
 * ahead.
 */
using Antenas.Forms.Interfaces;
using Prism.Services;

namespace Antenas.Forms.Services;

public class ReviewService : IReviewService
{
    private readonly INativeReviewService _nativeReviewService;
    private readonly IPageDialogService _pageDialogService;

    private const string AppRateKey = "LastAppRateCheck";
    private const string AppRateDontAskAgainKey = "AppRateDontAskAgain";

    public ReviewService(IPageDialogService pageDialogService, INativeReviewService nativeReviewService)
    {
        _nativeReviewService = nativeReviewService;
        _pageDialogService = pageDialogService;
    }

    public async Task AskForReview()
    {
        // Si el usuario ya me ha dicho de no preguntarle más no lo hago más
        if (Preferences.Get(AppRateDontAskAgainKey, false))
        {
            return;
        }

        // On first run no date is stored, so the first prompt is due 7 days later, and that date
        // is saved so that the prompt fires once it has passed.
        var nextRate = DateTime.MinValue;

        if (Preferences.ContainsKey(AppRateKey))
        {
            nextRate = Preferences.Get(AppRateKey, DateTime.MinValue);
        }
        else
        {
            nextRate = DateTime.Now.Add(TimeSpan.FromDays(7));
            Preferences.Set(AppRateKey, nextRate);
        }

        // Example: on first run the stored date is seven days ahead, so needRate is false; a call
        // eight days later finds that date in the past and prompts.
        var needRate = nextRate < DateTime.Now;

        if (needRate)
        {
            // Only WinUI asks through a dialog first, and declining there sets the don't-ask flag
            // permanently; other platforms go straight to the native review request.
            if (Device.RuntimePlatform == Device.WinUI)
            {
                var puntuar = await _pageDialogService.DisplayAlertAsync(Antenas.Maui.Resources.Strings.AppResources.PleaseRateUsTitle, Antenas.Maui.Resources.Strings.AppResources.PleaseRateUsMessage, Antenas.Maui.Resources.Strings.AppResources.PleaseRateUsYes, Antenas.Maui.Resources.Strings.AppResources.PleaseRateUsNo);

                if (puntuar)
                {
                    await _nativeReviewService.RequestReview(false);
                }
                else
                {
                    Preferences.Set(AppRateDontAskAgainKey, true);
                }
            }
            else
            {
                await _nativeReviewService.RequestReview(false);
            }

            // Reschedules after any outcome, including a decline, so the next check comes seven
            // days later.
            Preferences.Set(AppRateKey, DateTime.Now.Add(TimeSpan.FromDays(7)));
        }
    }

    /// <summary>
    /// Opens the publisher's store listing for the current platform; any other platform does
    /// nothing.
    /// </summary>
    public async Task OurOtherApps()
    {
        if (Device.RuntimePlatform == Device.WinUI)
        {
            await Launcher.OpenAsync("ms-windows-store:Publisher?name=Example Publisher");
        }
        else if (Device.RuntimePlatform == Device.Android)
        {
            await Launcher.OpenAsync("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
        }
        else if (Device.RuntimePlatform == Device.iOS)
        {
            await Launcher.OpenAsync("itms-apps://itunes.apple.com/developer/idDEVELOPER_ID");
        }
    }

    /// <summary>
    /// Delegates straight to the native service, with none of AskForReview's date or flag checks.
    /// </summary>
    public Task OpenStoreReviewPage()
    {
        return _nativeReviewService.OpenStoreReviewPage();
    }
}
