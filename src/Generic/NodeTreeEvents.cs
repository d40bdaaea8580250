/*
 * Defines immutable event payloads for node-tree notifications: one carries a value of type T, one
 * carries an INode<T>, and one pairs an INode<T> with a NodeTreeInsertOperation value. Each takes
 * its values in the constructor and exposes them only through get-only properties, so handlers
 * cannot replace them.
 */
using System;

namespace Lormezo.Core.Generic
{
    public class NodeTreeDataEventArgs<T> : EventArgs 
    {
        public T Data
        {
            get { return _Data; }
        }
        /// <summary>
        /// Set only by the constructor, so the default(T) initialiser is never seen after
        /// construction.
        /// </summary>
        private T _Data = default(T);

        public NodeTreeDataEventArgs(T data)
        {
            _Data = data;
        }
    }

    public class NodeTreeNodeEventArgs<T> : EventArgs
    {
        public INode<T> Node
        {
            get { return _Node; }
        }
        private INode<T> _Node = null;

        public NodeTreeNodeEventArgs(INode<T> node)
        {
            _Node = node;
        }
    }


    public class NodeTreeInsertEventArgs<T> : EventArgs
    {
        private NodeTreeInsertOperation _Operation;
        public NodeTreeInsertOperation Operation
        {
            get { return _Operation; }
        }
        public INode<T> Node
        {
            get { return _Node; }
        }
        private INode<T> _Node = null;

        public NodeTreeInsertEventArgs(NodeTreeInsertOperation operation, INode<T> node)
        {
            _Operation = operation;
            _Node = node;
        }

    }


}
