/*
 * Borderless Avalonia window that NetSparkle shows while checking for updates; it raises
 * UpdatesUIClosing once, when the window starts closing.
 */
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using FluentAvalonia.UI.Windowing;
using NetSparkleUpdater.Interfaces;
using System;

namespace Customizer.Views.Update
{
    public partial class CheckingForUpdatesView : FAAppWindow, ICheckingForUpdates
    {
        public CheckingForUpdatesView()
        {
            InitializeComponent();
            this.Closing += CheckingForUpdatesView_Closing;
            // A zero-height title bar with content extended into it leaves no visible caption bar.
            TitleBar.Height = 0;
            TitleBar.ExtendsContentIntoTitleBar = true;
        }

        public CheckingForUpdatesView(Bitmap iconBitmap)
        {
            InitializeComponent();
            this.Closing += CheckingForUpdatesView_Closing;
            // Only this overload sets the icon; the parameterless one leaves AppIcon untouched.
            AppIcon.Source = iconBitmap;
            TitleBar.Height = 0;
            TitleBar.ExtendsContentIntoTitleBar = true;
        }

        private void CheckingForUpdatesView_Closing(object? sender, WindowClosingEventArgs e)
        {
            // Unsubscribing first means UpdatesUIClosing fires at most once per window.
            this.Closing -= CheckingForUpdatesView_Closing;
            UpdatesUIClosing?.Invoke(sender, EventArgs.Empty);
        }

        public event EventHandler UpdatesUIClosing;

        /// <summary>
        /// Closing through the interface still raises Closing, and so UpdatesUIClosing.
        /// </summary>
        void ICheckingForUpdates.Close() => base.Close();
        void ICheckingForUpdates.Show() => Show();
    }
}
