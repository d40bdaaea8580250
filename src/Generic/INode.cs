using System.Collections.Generic;

namespace Lormezo.Core.Generic
{
    /// <summary>
    /// A node of a tree: its data, its parent and its children in order.
    /// </summary>
    public interface INode<T>
    {
        T Data { get; set; }

        INode<T> Parent { get; }

        IReadOnlyList<INode<T>> Children { get; }

        /// <summary>
        /// Adds a node with the given data at the end of the children.
        /// </summary>
        INode<T> AddChild(T data);

        /// <summary>
        /// Removes the node, with its children, from its parent.
        /// </summary>
        void Remove();
    }
}
