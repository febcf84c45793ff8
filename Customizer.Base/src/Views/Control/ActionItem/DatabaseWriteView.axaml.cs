/*
 * Code-behind for a view bound to DatabaseWriteViewModel through ViewBase; its only work is
 * building its controls from the paired markup when it is constructed.
 */
using System.Linq.Expressions;

using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;

using FluentAvalonia.UI.Controls;

using Customizer.ViewModels.Control.ActionItem;
using ReactiveUI;
using Customizer.Mvvm;
using Avalonia.Controls.Primitives;
using Customizer.Extensions;
using FluentAvalonia.UI.Media;
using FluentAvalonia.UI.Windowing;
using Customizer.ViewModels.Control;
using Avalonia.Platform;
using Customizer.Models;

namespace Customizer.Views.Control.ActionItem;
public partial class DatabaseWriteView : ViewBase<DatabaseWriteViewModel>
{
    public DatabaseWriteView()
    {
        // Builds the controls declared in the markup, so it must run before anything reads them.
        InitializeComponent();
    }

}
