using FluentAvalonia.UI.Controls;
using ReactiveUI.Fody.Helpers;
using System;

namespace Customizer.Models
{
    /// <summary>
    /// Represents a menu item that exposes a public page in the UI.
    /// </summary>
    public class SimulatorMenuItemModel : MenuNode
    {
        // Get unique id.
        public Guid UniqueId => Id;

        /// <summary>
        /// The antialised vector image to display to the user.
        /// </summary>
        [Reactive]
        public FAIconElement Icon { get; set; }

        /// <summary>
        /// The menu item type.
        /// </summary>
        public SimulatorMenuType Type { get; private set; }

        /// <summary>
        /// Represents a page in the menu system and menu hierarchy.
        /// </summary>
        public SimulatorMenuItemModel(SimulatorMenuType type, string content)
        {
            Type = type;
            Content = content;

            Path.Insert(0, Id);
        }
    }
}
