// Stand-in for Android.OS.Bundle of Mono.Android: a map of named values (saved state, intent extras).
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Named string values.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public Bundle()
        {
        }

        public Bundle(Bundle original)
        {
            PutAll(original);
        }

        public bool IsEmpty => _values.Count == 0;

        public ICollection<string> KeySet()
        {
            return new List<string>(_values.Keys);
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public void PutString(string key, string value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// The value of that key, or null.
        /// </summary>
        public string GetString(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }

        public void PutAll(Bundle other)
        {
            foreach (var pair in other._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        public void Clear()
        {
            _values.Clear();
        }
    }
}
