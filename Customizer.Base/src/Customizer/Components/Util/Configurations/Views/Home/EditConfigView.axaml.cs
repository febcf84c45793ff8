/*
 * Avalonia view typed to EditConfigViewModel whose only setup is loading its XAML markup when
 * constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;

namespace Customizer.Views.Home
{
    public partial class EditConfigView : ViewBase<EditConfigViewModel>
    {        
        public EditConfigView()
        {
            // Without this call the controls declared in the paired markup are never created.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
