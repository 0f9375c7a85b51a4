namespace Branevia.Pattern.Singleton
{
    using System;

    /// <summary>
    /// The one T, made on first use through its non-public parameterless constructor.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance ?? (_instance = (T)Activator.CreateInstance(typeof(T), true)); }
        }
    }
}
