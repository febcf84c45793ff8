/*
 * Code-behind view for LoginViewModel whose constructor loads its XAML markup through
 * AvaloniaXamlLoader.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BeldaVan.MVVM.Services;
using Customizer.ViewModels.Account;
using Splat;

namespace Customizer.Views.Account;

public partial class LoginView : ViewBase<LoginViewModel>
{
    public LoginView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
