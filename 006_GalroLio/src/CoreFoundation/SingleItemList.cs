using System;
using System.Collections.Generic;

namespace CoreFoundation
{
    /// <summary>
    /// A read-only list that always holds one item; Count is always 1 and every change throws
    /// NotSupportedException.
    /// </summary>
    internal sealed class SingleItemList<T> : System.Collections.IList, IReadOnlyList<T>, IList<T>
    {
        // note - this is a glorified version of Single<A>

        private readonly T item;

        public SingleItemList(T item)
        {
            this.item = item;
        }

        #region IEnumerable/ICollection/IList

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator(item);
        }
        int System.Collections.ICollection.Count 
        {
            get { return 1; }
        }

        bool System.Collections.ICollection.IsSynchronized 
        {
            get { return false; }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Writes one element at index; the array must be able to take a value of type T.
        /// </summary>
        void System.Collections.ICollection.CopyTo(Array arr, int index) 
        {
            arr.SetValue(item, index);
        }

        object System.Collections.IList.this[int index]
        {
            get
            {
                // Only index 0 is valid.
                if (index != 0) { throw new IndexOutOfRangeException(); }
                return item;
            }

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
            // A null value or one of another type will throw on the cast when T is a value type.
            return EqualityComparer<T>.Default.Equals(item, (T)value);
        }

        int System.Collections.IList.IndexOf(object value)
        {
            if (!EqualityComparer<T>.Default.Equals(item, (T)value)) { return -1; }
            return 0;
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
            return new Enumerator(item);
        }

        int IReadOnlyCollection<T>.Count
        {
            get { return 1; }
        }

        T IReadOnlyList<T>.this[int index]
        {
            get
            {
                if (index != 0) { throw new IndexOutOfRangeException(); }
                return item;
            }
        }

        int ICollection<T>.Count
        {
            get { return 1; }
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
            return EqualityComparer<T>.Default.Equals(item, value);
        }

        void ICollection<T>.CopyTo(T[] aArray, int index)
        {
            // The target array must have room at index.
            aArray[index] = item;
        }

        bool ICollection<T>.Remove(T value)
        {
            throw new NotSupportedException();
        }

        T IList<T>.this[int index]
        {
            get
            {
                if (index != 0)
                { throw new IndexOutOfRangeException(); }

                return item;
            }

            set
            { throw new NotSupportedException(); }
        }

        int IList<T>.IndexOf(T value)
        {
            if (!EqualityComparer<T>.Default.Equals(item, value)) { return -1; }
            return 0;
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

        /// <summary>
        /// Yields the item once; Current is returned before MoveNext too.
        /// </summary>
        private sealed class Enumerator : IEnumerator<T>
        {
            private readonly T current;
            private bool moved;

            public Enumerator(T current) 
            {
                this.current = current;
            }

            object System.Collections.IEnumerator.Current 
            {
                get { return current; }
            }

            T IEnumerator<T>.Current 
            {
                get { return current; }
            }
            
            /// <summary>
            /// The first call returns true and every later call returns false until Reset.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext() 
            {
                if (!moved) 
                {
                    moved = true;
                    return true;
                }

                return false;
            }

            void System.Collections.IEnumerator.Reset() 
            {
                moved = false;
            }

            void IDisposable.Dispose() {}
        }
    }
}
