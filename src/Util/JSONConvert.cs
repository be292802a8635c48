using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Util
{
    /// <summary>
    /// JSON text of an object, written by DataContractJsonSerializer.
    /// </summary>
    public static class JSONConvert
    {
        /// <summary>
        /// Serialises the object; a [Serializable] class comes out with its backing field names.
        /// </summary>
        public static string GetJson(object obj)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
