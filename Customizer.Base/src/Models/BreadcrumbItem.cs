using System;
using Avalonia.Controls;

namespace Customizer.Models;

public class BreadcrumbItem : ListBoxItem
{
    public MenuNode Node { get; private set; }

    public BreadcrumbItem()
    {
        if (!Design.IsDesignMode)
            throw new InvalidOperationException("This constructor is only for design-time use.");
    }

    public BreadcrumbItem(MenuNode node)
    {
        Node = node;

        // Set the tool tip which will appear when the small crumb is visible.
        ToolTip.SetTip(this, node.Content);
    }
}
