using System;

namespace Lormezo.Core.Generic
{
    /// <summary>
    /// A tree that is its own root node, and tells of the changes below it.
    /// </summary>
    public interface ITree<T> : INode<T>
    {
        event EventHandler<NodeTreeInsertEventArgs<T>> Inserted;

        event EventHandler<NodeTreeNodeEventArgs<T>> Removed;

        event EventHandler<NodeTreeDataEventArgs<T>> DataChanged;

        /// <summary>
        /// Returns a deep copy of the structure, with no event handlers attached.
        /// </summary>
        ITree<T> Copy();
    }
}
