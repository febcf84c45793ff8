using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Customizer.Models
{
    /// <summary>
    /// Represents a menu item that holds other menu items.
    /// </summary>
    public class MenuItemModel : MenuNode
    {
        /// <summary>
        /// The node's children.
        /// </summary>
        public ObservableCollection<MenuItemModel> Children { get; private set; } = new();

        /// <summary>
        /// The id of the parent node.
        /// </summary>
        public Guid ParentId { get; private set; } = Guid.Empty;

        // Set action list.
        private List<ResourceRefModel> _actions = new();

        // Set parameter list.
        private List<ResourceRefModel> _parameters = new();

        /// <summary>
        /// Create a new parent node without any children.
        /// </summary>
        /// <param name="content">The text to display on the UI.</param>
        public MenuItemModel(string content)
        {
            Content = content;

            Path.Insert(0, Id);
        }

        /// <summary>
        /// Create a new parent node.
        /// </summary>
        /// <param name="content">The text to display on the UI.</param>
        /// <param name="children">A <see cref="ObservableCollection{T}"/> of children.</param>
        public MenuItemModel(string content, IEnumerable<MenuItemModel> children)
        {
            Content = content;

            Path.Insert(0, Id);

            Children = new ObservableCollection<MenuItemModel>(children);

            foreach (var child in Children)
            {
                child.SetHierarchy(Id);
            }
        }

        // Associate an action with a route.
        public void AddAction(string key)
        {
            _actions.Add(new ResourceRefModel(Path, key));
        }

        // Associate a parameter with a route.
        public void AddParameter(string key)
        {
            _parameters.Add(new ResourceRefModel(Path, key));
        }

        // Get unique id.
        public Guid UniqueId => Id;

        // Set parent id.
        private void SetHierarchy(Guid parent)
        {
            ParentId = parent;
            PrependPath(parent);
        }

        // Update node path.
        private void PrependPath(Guid parent)
        {
            Path.Insert(0, parent);

            foreach (var child in Children)
            {
                child.PrependPath(parent);
            }
        }

        // Get the list of associated actions.
        public IEnumerable<ResourceRefModel> Actions => _actions;

        // Get the list of associated parameters.
        public IEnumerable<ResourceRefModel> Parameters => _parameters;
    }
}
