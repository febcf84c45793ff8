using Customizer.ViewModels.Control.ActionItem;

namespace Customizer.Views.Control.ActionItem;

/// <summary>
/// Editor of a system response action: the shutdown behaviour.
/// </summary>
public partial class SystemResponseView : ViewBase<SystemResponseViewModel>
{
    public SystemResponseView()
    {
        InitializeComponent();
    }
}
