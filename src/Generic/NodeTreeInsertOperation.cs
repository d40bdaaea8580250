/*
 * Kind of insertion reported by Inserted; AddChild always reports Child.
 */
namespace Lormezo.Core.Generic
{
    public enum NodeTreeInsertOperation
    {
        Child
    }
}
