using System.Collections.Generic;
using System.Linq;

namespace Customizer.Models
{
    /// <summary>
    /// Adds useful behavior on <see cref="IEnumerable{T}"/>, setting **T** to <see cref="MenuItemModel"/>.
    /// </summary>
    public static class MenuItemModelExtensions
    {
        /// <summary>
        /// Gets an enumeration of all the <see cref="MenuItemModel"/> and their children.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static IEnumerable<MenuItemModel> GetNodes(this IEnumerable<MenuItemModel> items)
        {
            var nodes = new Stack<MenuItemModel>(items);

            while (nodes.Any())
            {
                MenuItemModel node = nodes.Pop();

                yield return node;

                foreach (var child in node.Children)
                {
                    nodes.Push(child);
                }
            }
        }
    }
}
