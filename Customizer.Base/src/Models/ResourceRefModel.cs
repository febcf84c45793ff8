using System;
using System.Collections.Generic;
using System.Linq;

namespace Customizer.Models
{
    /// <summary>
    /// Action and Parameter association reference.
    /// </summary>
    public class ResourceRefModel
    {
        /// <summary>
        /// The definition reference to a particular Action or Parameter.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// The menu ids for an action or parameter.
        /// </summary>
        public IList<Guid> MenuPath { get; private set; }

        /// <summary>
        /// Create a new instance of <see cref="ResourceRefModel"/>.
        /// </summary>
        /// <param name="path">IDs from the root node to the current node.</param>
        /// <param name="key">The unique key identifying a resource.</param>
        public ResourceRefModel(IList<Guid> path, string key)
        {
            Key = key;
            MenuPath = path;
        }
    }
}
