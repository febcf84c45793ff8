using System;
using System.Collections.Generic;

namespace Customizer.Models
{
    /// <summary>
    /// Represents an action or parameters key word container.
    /// </summary>
    public class SearchItemModel
    {
        /// <summary>
        /// Matches the represented property.
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// The path to the route.
        /// </summary>
        public IList<Guid> MenuPath { get; private set; }

        /// <summary>
        /// The route content.
        /// </summary>
        public string MenuContent { get; private set; }

        /// <summary>
        /// Foreign key for definition tables.
        /// </summary>
        public string[] SearchTerms { get; private set; }

        /// <summary>
        /// Search item model primary key.
        /// </summary>
        public readonly Guid Id = Guid.NewGuid();

        /// <summary>
        /// Creante a new menu search item service model.
        /// </summary>
        /// <param name="menuContent">
        /// Unique menu content.
        /// </param>
        /// <param name="menuPath">
        /// The path from the root to the current node.
        /// </param>
        /// <param name="searchTerms">
        /// Foreign keys to blocking definitions.
        /// </param>
        public SearchItemModel(string menuContent, IList<Guid> menuPath, string[] searchTerms)
        {
            Content = menuContent;
            MenuPath = menuPath;
            //menu content unused for top-level items.
            MenuContent = string.Empty;
            SearchTerms = searchTerms;
        }

        /// <summary>
        /// Creante a new action search item service model.
        /// </summary>
        /// <param name="paramContent">
        /// Unique action content.
        /// </param>
        /// <param name="menuPath">
        /// The path from the root to the current node.
        /// </param>
        /// <param name="menuContent">
        /// The parent route encapsulating the action.
        /// </param>
        /// <param name="searchTerms">
        /// Foreign keys to blocking definitions.
        /// </param>
        public SearchItemModel(string paramContent, IList<Guid> menuPath, string menuContent, string[] searchTerms)
        {
            Content = paramContent;
            MenuPath = menuPath;
            MenuContent = menuContent;
            SearchTerms = searchTerms;
        }

        /// <summary>
        /// Creante a new parameter search item service model.
        /// </summary>
        /// <param name="propertyContent">
        /// Unique parameter content.
        /// </param>
        /// <param name="parentContent">
        /// The parent action encapsulating the parameter.
        /// </param>
        /// <param name="menuPath">
        /// The path from the root to the current node.
        /// </param>
        /// <param name="menuContent">
        /// The first parent route above the action.
        /// </param>
        /// <param name="searchTerms">
        /// Foreign keys to blocking definitions.
        /// </param>
        public SearchItemModel(string propertyContent, string parentContent, IList<Guid> menuPath, string menuContent, string[] searchTerms)
        {
            Content = parentContent + " - " + propertyContent;
            MenuPath = menuPath;
            MenuContent = menuContent;
            SearchTerms = searchTerms;
        }
    }
}
