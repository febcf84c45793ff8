using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Update;

/// <summary>
/// A message of the update service (up to date, cannot check, download failed...).
/// </summary>
public class MessageNotificationViewModel : ReactiveObject
{
    [Reactive] public string Message { get; set; } = string.Empty;
}
