using System.Collections.Generic;

namespace JalvaTor.Framework.util {
    /// <summary>
    /// A list of "key=value" entries kept in one string, such as "fSize1=9, fSize2=9". Entries are
    /// split on the separator and trimmed; a null text gives an empty list.
    /// </summary>
    public class MultiString {
        private readonly string separator;
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public MultiString(string text, string separator) {
            this.separator = separator;
            if (text == null) return;
            foreach (string entry in text.Split(new string[] { separator }, System.StringSplitOptions.RemoveEmptyEntries)) {
                int eq = entry.IndexOf('=');
                if (eq < 0) continue;
                entries.Add(new KeyValuePair<string, string>(entry.Substring(0, eq).Trim(), entry.Substring(eq + 1).Trim()));
            }
        }

        /// <summary>
        /// The value of the key, or null when the key is not in the list.
        /// </summary>
        public string GetStringValueByKey(string key) {
            foreach (var entry in entries) {
                if (entry.Key == key) return entry.Value;
            }
            return null;
        }

        /// <summary>
        /// Replaces the value of the key, or appends the key when it is missing, and returns the
        /// whole list written back as one string, entries joined by the separator and a space.
        /// </summary>
        public string SetStringValueByKey(string key, string value) {
            int i = entries.FindIndex(e => e.Key == key);
            if (i < 0) {
                entries.Add(new KeyValuePair<string, string>(key, value));
            } else {
                entries[i] = new KeyValuePair<string, string>(key, value);
            }
            return string.Join(separator + " ", entries.ConvertAll(e => e.Key + "=" + e.Value));
        }
    }
}
