using System;
using System.Collections.Generic;

namespace CoreFoundation
{
    /// <summary>
    /// Wraps the array without copying, so later writes to that array show through this list.
    /// </summary>
    internal sealed class ReadOnlyArrayList<T> : System.Collections.IList, IReadOnlyList<T>, IList<T>
    {
        private readonly T[] items;

        public ReadOnlyArrayList(T[] items)
        {
            this.items = items;
        }

        #region IEnumerable/ICollection/IList

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Every enumeration and lookup is passed on to the array.
            return ((System.Collections.IEnumerable)items).GetEnumerator();
        }

        int System.Collections.ICollection.Count
        {
            get { return items.Length; }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get { return false; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { return this; }
        }

        void System.Collections.ICollection.CopyTo(Array arr, int index)
        {
            ((System.Collections.ICollection)items).CopyTo(arr, index);
        }

        object System.Collections.IList.this[int index]
        {
            // Out-of-range indexes throw from the array access.
            get { return items[index]; }

            set { throw new NotSupportedException(); }
        }

        bool System.Collections.IList.IsFixedSize
        {
            get { return true; }
        }

        bool System.Collections.IList.IsReadOnly
        {
            get { return true; }
        }

        int System.Collections.IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void System.Collections.IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool System.Collections.IList.Contains(object value)
        {
            return ((System.Collections.IList)items).Contains(value);
        }

        int System.Collections.IList.IndexOf(object value)
        {
            return ((System.Collections.IList)items).IndexOf(value);
        }

        void System.Collections.IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void System.Collections.IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void System.Collections.IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return ((IEnumerable<T>)items).GetEnumerator();
        }

        int IReadOnlyCollection<T>.Count
        {
            get { return items.Length; }
        }

        T IReadOnlyList<T>.this[int index]
        {
            get { return items[index]; }
        }

        int ICollection<T>.Count
        {
            get { return items.Length; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return true; }
        }

        void ICollection<T>.Add(T value)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Contains(T value)
        {
            return ((ICollection<T>)items).Contains(value);
        }

        void ICollection<T>.CopyTo(T[] aArray, int index)
        {
            ((ICollection<T>)items).CopyTo(aArray, index);
        }

        bool ICollection<T>.Remove(T value)
        {
            throw new NotSupportedException();
        }

        T IList<T>.this[int index]
        {
            get { return items[index]; }

            set { throw new NotSupportedException(); }
        }

        int IList<T>.IndexOf(T value)
        {
            return ((IList<T>)items).IndexOf(value);
        }

        void IList<T>.Insert(int index, T value)
        {
            throw new NotSupportedException();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
