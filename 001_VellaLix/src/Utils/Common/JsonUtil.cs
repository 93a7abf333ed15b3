/*
 * Wraps Newtonsoft.Json so that serialising passes straight through, while parse errors are logged
 * and turned into null, or into default(T) in the generic form.
 */
using System;
using log4net;
using Newtonsoft.Json;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// JSON conversion with Newtonsoft.Json. Parsing failures give null instead of an exception.
    /// </summary>
    public static class JsonUtil
    {
        private static ILog log = LogManager.GetLogger(typeof(JsonUtil).Name);

        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static object toObject(string json, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, type);
            }
            catch (Exception e)
            {
                log.Warn("cannot parse " + type.Name + ": " + e.Message);
                return null;
            }
        }

        public static T toObject<T>(string json)
        {
            object obj = toObject(json, typeof(T));
            // A failed parse and a JSON null both give default(T), for example 0 for int, so they
            // look the same as a real zero.
            return obj == null ? default(T) : (T)obj;
        }
    }
}
