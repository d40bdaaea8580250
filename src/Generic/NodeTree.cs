/*
 * Generic tree built from NodeTree objects linked both ways: each node keeps its parent and an
 * ordered list of children. AddChild, Remove and the Data setter each walk up to the top node and
 * raise their event there, so handlers attached to the root hear every change. Copy builds an
 * independent structure that starts with no subscribers.
 */
using System;
using System.Collections.Generic;

namespace Lormezo.Core.Generic
{
    /// <summary>
    /// A tree whose every node is a tree itself. The root's events tell of the changes
    /// anywhere below it; they are not serialized and not copied.
    /// </summary>
    [Serializable]
    public class NodeTree<T> : ITree<T>
    {
        /// <summary>
        /// Payload; changes made through Data reach the root's DataChanged event.
        /// </summary>
        private T data;

        /// <summary>
        /// Null only for a top node; Remove clears it when detaching.
        /// </summary>
        private NodeTree<T> parent;

        /// <summary>
        /// Children in insertion order; Copy rebuilds this list node by node.
        /// </summary>
        private List<NodeTree<T>> children = new List<NodeTree<T>>();

        [field: NonSerialized]
        public event EventHandler<NodeTreeInsertEventArgs<T>> Inserted;

        [field: NonSerialized]
        public event EventHandler<NodeTreeNodeEventArgs<T>> Removed;

        [field: NonSerialized]
        public event EventHandler<NodeTreeDataEventArgs<T>> DataChanged;

        public NodeTree()
        {
        }

        public NodeTree(T data)
        {
            this.data = data;
        }

        public T Data
        {
            get { return data; }
            set
            {
                data = value;
                // The event goes to the top node rather than to this one, so a handler on the root
                // hears changes made at any depth.
                NodeTree<T> root = Root;
                root.DataChanged?.Invoke(root, new NodeTreeDataEventArgs<T>(value));
            }
        }

        public INode<T> Parent
        {
            get { return parent; }
        }

        public IReadOnlyList<INode<T>> Children
        {
            get { return children; }
        }

        /// <summary>
        /// Climbs parent links one level at a time. A node detached by Remove becomes its own root,
        /// so later changes beneath it raise events on that node, not on its old tree.
        /// </summary>
        private NodeTree<T> Root
        {
            get
            {
                NodeTree<T> root = this;
                while (root.parent != null)
                    root = root.parent;
                return root;
            }
        }

        /// <summary>
        /// Links the new child both ways before raising Inserted, so handlers already see it in
        /// place. It is returned as INode so callers can add deeper levels.
        /// </summary>
        public INode<T> AddChild(T data)
        {
            NodeTree<T> child = new NodeTree<T>(data);
            child.parent = this;
            children.Add(child);

            NodeTree<T> root = Root;
            root.Inserted?.Invoke(root, new NodeTreeInsertEventArgs<T>(NodeTreeInsertOperation.Child, child));
            return child;
        }

        public void Remove()
        {
            // A top node has no parent list to leave, so removing it is refused.
            if (parent == null)
                throw new InvalidOperationException("The root of a tree cannot be removed.");

            // The root is found before the parent link is cleared. Afterwards the climb would stop
            // at this node, and Removed would fire on the detached subtree instead of the tree it
            // left.
            NodeTree<T> root = Root;
            parent.children.Remove(this);
            parent = null;
            root.Removed?.Invoke(root, new NodeTreeNodeEventArgs<T>(this));
        }

        /// <summary>
        /// Deep copy by recursion, with each child copy relinked to its new parent. Data is passed
        /// to the constructor rather than the setter, so no DataChanged fires. For reference types
        /// the copy shares the same payload objects.
        /// </summary>
        public ITree<T> Copy()
        {
            NodeTree<T> copy = new NodeTree<T>(data);
            foreach (NodeTree<T> child in children)
            {
                NodeTree<T> childCopy = (NodeTree<T>)child.Copy();
                childCopy.parent = copy;
                copy.children.Add(childCopy);
            }
            return copy;
        }
    }
}
