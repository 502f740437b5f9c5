// Stand-in for the maker's TorviTro.Language library: texts from Language/Lang.json (key to text)
// beside the program; null for an unknown key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;

namespace TorviTro.Language.Extension
{
    public static class LangUtil
    {
        private static readonly Lazy<Dictionary<string, string>> Texts = new Lazy<Dictionary<string, string>>(Load);
        private static readonly List<PropertyChangedEventHandler> ChangeHandlers = new List<PropertyChangedEventHandler>();

        public static string GetLang(this string key)
        {
            return key != null && Texts.Value.TryGetValue(key, out var text) ? text : null;
        }

        public static void LangChangeEvent(PropertyChangedEventHandler handler)
        {
            lock (ChangeHandlers)
            {
                ChangeHandlers.Add(handler);
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Language", "Lang.json");
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }
    }
}
