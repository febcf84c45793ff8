using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using FluentAvalonia.UI.Controls;
using System;
using System.ComponentModel.DataAnnotations;

namespace Customizer.Models
{
    /// <summary>
    /// Create a help page data source.
    /// </summary>
    public class RouteOptionModel : ReactiveObject
    {
        // Reactive route options.
        [Reactive] public string Header { get; set; }

        // Reactive route options.
        [Reactive] public string Description { get; set; }

        // Reactive route options.
        [Reactive] public FASymbol Icon { get; set; }

        // Reactive route options.
        [Reactive] public RouteOption Route { get; set; }

        // Map a property to the table primary key.
        [Key]
        public readonly Guid Id = Guid.NewGuid();

        // Create a new route option instance.
        public RouteOptionModel(RouteOption route, string header, string description, FASymbol icon)
        {
            Route = route;
            Header = header;
            Description = description;
            Icon = icon;
        }
    }
}
