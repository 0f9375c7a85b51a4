namespace Branevia.DataStructures
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A list taken from a pool with Get and given back, emptied, by Dispose at the end of a using
    /// block.
    /// </summary>
    public class PooledList<T> : List<T>, IDisposable
    {
        private static readonly Stack<PooledList<T>> _pool = new Stack<PooledList<T>>();

        private PooledList()
        {
        }

        public static PooledList<T> Get()
        {
            return _pool.Count > 0 ? _pool.Pop() : new PooledList<T>();
        }

        public void Dispose()
        {
            Clear();
            _pool.Push(this);
        }
    }
}
