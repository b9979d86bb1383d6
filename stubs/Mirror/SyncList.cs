// Stand-in for Mirror's SyncObject and SyncList<T> (a list that reports each change to its Callback), not Mirror's code.
using System.Collections;
using System.Collections.Generic;

namespace Mirror
{
    public abstract class SyncObject { }

    public class SyncList<T> : SyncObject, IList<T>
    {
        public enum Operation : byte { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVEAT, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);
        public event SyncListChanged Callback;

        readonly List<T> objects = new List<T>();

        public int Count => objects.Count;
        /// <summary>
        /// This is always false, so any code may change the list. Mirror's SyncList is read-only on
        /// clients and sends server changes to them, while here a change only raises Callback in
        /// this process.
        /// </summary>
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => objects[index];
            set
            {
                T old = objects[index];
                if (EqualityComparer<T>.Default.Equals(old, value)) return;
                objects[index] = value;
                Callback?.Invoke(Operation.OP_SET, index, old, value);
            }
        }

        public void Add(T item)
        {
            objects.Add(item);
            Callback?.Invoke(Operation.OP_ADD, objects.Count - 1, default, item);
        }

        public void Insert(int index, T item)
        {
            objects.Insert(index, item);
            Callback?.Invoke(Operation.OP_INSERT, index, default, item);
        }

        public void RemoveAt(int index)
        {
            T old = objects[index];
            objects.RemoveAt(index);
            Callback?.Invoke(Operation.OP_REMOVEAT, index, old, default);
        }

        public bool Remove(T item)
        {
            int index = objects.IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            objects.Clear();
            Callback?.Invoke(Operation.OP_CLEAR, 0, default, default);
        }

        public bool Contains(T item) => objects.Contains(item);
        public int IndexOf(T item) => objects.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => objects.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }
}
