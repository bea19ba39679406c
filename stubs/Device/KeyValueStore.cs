// Part of the phone stand-in: a file of keys and values in the phone's data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DeviceStandIn
{
    public class KeyValueStore
    {
        private static readonly object Gate = new object();
        private readonly string _path;

        public KeyValueStore(string path)
        {
            _path = path;
        }

        public string Get(string key)
        {
            lock (Gate)
            {
                return Read().TryGetValue(key, out var value) ? value : null;
            }
        }

        public bool Contains(string key)
        {
            lock (Gate)
            {
                return Read().ContainsKey(key);
            }
        }

        public void Set(string key, string value)
        {
            lock (Gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Read();
                var removed = values.Remove(key);
                Write(values);
                return removed;
            }
        }

        public void Clear()
        {
            lock (Gate)
            {
                Write(new Dictionary<string, string>());
            }
        }

        private Dictionary<string, string> Read()
        {
            return File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private void Write(Dictionary<string, string> values)
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
