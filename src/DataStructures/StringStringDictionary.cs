namespace Branevia.DataStructures
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A string-to-string dictionary marked serializable.
    /// </summary>
    [Serializable]
    public class StringStringDictionary : Dictionary<string, string>
    {
    }
}
