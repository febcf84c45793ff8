using Avalonia.ReactiveUI;
using Customizer.ViewModels.Control;

namespace Customizer.Views.Control;

/// <summary>
/// Content of the pin request dialog: access level and pin.
/// </summary>
public partial class PinRequestView : ReactiveUserControl<PinRequestViewModel>
{
    public PinRequestView()
    {
        InitializeComponent();
    }
}
