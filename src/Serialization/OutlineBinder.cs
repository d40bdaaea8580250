using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lormezo.Core.Generic;

namespace Lormezo.Core.Serialization
{
    /// <summary>
    /// Binds only the types that an outline is made of, so that opening an outline file creates no other type.
    /// </summary>
    internal class OutlineBinder : SerializationBinder
    {
        private static readonly Type[] outlineTypes = { typeof(NodeTree<TermEntry>), typeof(List<NodeTree<TermEntry>>), typeof(TermEntry) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in outlineTypes)
            {
                if (type.FullName == typeName)
                    return type;
            }
            throw new SerializationException("Not a type of an outline: " + typeName);
        }
    }
}
