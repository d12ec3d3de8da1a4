/*
 * Abstracts parent and child access for any two reference types. Generic code can then find an
 * item's parent, count its children, find a child's index, read a child by index, and add, insert
 * or remove children without knowing the concrete container.
 */
namespace ELNERA.XRProj
{
    public interface IParentingHandler<TParent, TItem> where TParent : class 
                                                       where TItem : class
    {
            TParent GetParent(TItem item);
            int GetLength(TParent parent);
            int IndexOf(TParent parent, TItem item);
            TItem ElementAt(TParent parent, int index);
            void Add(TParent parent, TItem child);
            void Insert(TParent parent, TItem child, int index);
            void Remove(TParent parent, TItem item);
    }
}
