namespace Branevia.Util
{
    using System;

    /// <summary>
    /// Runs its function on the first read of Value and keeps what it returned.
    /// </summary>
    public class LazyObject<T>
    {
        private readonly Func<T> _factory;
        private T _value;
        private bool _hasValue;

        public LazyObject(Func<T> factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// Whether the function has run.
        /// </summary>
        public bool HasValue
        {
            get { return _hasValue; }
        }

        public T Value
        {
            get
            {
                if (!_hasValue)
                {
                    _value = _factory();
                    _hasValue = true;
                }

                return _value;
            }
        }
    }
}
