using Customizer.ViewModels.Control.ActionItem;

namespace Customizer.Views.Control.ActionItem;

/// <summary>
/// Editor of a UI banner action: message type and text.
/// </summary>
public partial class UiBannerView : ViewBase<UiBannerViewModel>
{
    public UiBannerView()
    {
        InitializeComponent();
    }
}
