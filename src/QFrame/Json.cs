using Newtonsoft.Json;

namespace QFrame
{
    public static class Json
    {
        /// <summary>
        /// Throws on malformed text; the callers catch and log.
        /// </summary>
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
