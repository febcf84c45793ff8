using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Customizer.Models
{
    /// <summary>
    /// Define a vertex in a menu structure.
    /// </summary>
    public abstract class MenuNode : ReactiveObject
    {
        // Set self property Id.
        public readonly Guid Id = Guid.NewGuid();

        /// <summary>
        /// The node path originating from the root. Ordered from shallow to deep.
        /// </summary>
        public IList<Guid> Path { get; } = new List<Guid>();

        /// <summary>
        /// The text content of the node.
        /// </summary>
        public string Content { get; private protected set; }

        protected MenuNode()
        {
        }
    }
}
