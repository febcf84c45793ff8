using Avalonia.Media.Imaging;
using FluentAvalonia.UI.Windowing;

namespace Customizer.Views.Update;

/// <summary>
/// the update dialog
/// </summary>
public partial class MessageNotificationView : FAAppWindow
{
    /// <summary>
    /// creates a new instance of the MessageNotificationView
    /// </summary>
    public MessageNotificationView()
    {
        InitializeComponent();

        DataContext = new ViewModels.Update.MessageNotificationViewModel();

        TitleBar.Height = 0;
        TitleBar.ExtendsContentIntoTitleBar = true;
    }

    /// <summary>
    ///     creates a new instance of the MessageNotificationView with a specific viewmodel object
    /// </summary>
    /// <param name="viewModel">new view model</param>
    /// <param name="iconBitmap">icon for title bar</param>
    public MessageNotificationView(ViewModels.Update.MessageNotificationViewModel viewModel, Bitmap iconBitmap)
    {
        InitializeComponent();

        DataContext = viewModel;

        AppIcon.Source = iconBitmap;

        TitleBar.Height = 0;
        TitleBar.ExtendsContentIntoTitleBar = true;
    }

    /// <summary>
    ///     close message
    /// </summary>
    public void CloseMessage()
    {
        Close();
    }
}
