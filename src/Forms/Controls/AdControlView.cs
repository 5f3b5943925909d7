namespace Antenas.Forms.Controls;

/// <summary>
/// Banner placeholder; on Android the AdViewHandler renders it.
/// </summary>
public class AdControlView : View
{
}
