/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, encoding as UTF-8, and
 * clones objects by a round trip through that text.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
namespace LiftingGear_Windows.Strings
{
    public class JSon
    {
        public static T Deserialize<T>(string jsonString)
        {
            var ser = new DataContractJsonSerializer(typeof(T));
            // A null jsonString makes GetBytes throw before any parsing.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            var obj = ser.ReadObject(stream);
            return (T)obj;
        }
        public static string Serialize<T>(T t)
        {
            MemoryStream stream = new MemoryStream();
            System.Runtime.Serialization.Json.DataContractJsonSerializer jsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
            jsonSerializer.WriteObject(stream, t);
            stream.Close();
            // ToArray still returns the written bytes after the stream is closed.
            return Encoding.UTF8.GetString(stream.ToArray());
        }
        /// <summary>
        /// A deep copy made by serializing and reading back.
        /// </summary>
        public static T Clone<T>(T t)
        {
            return Deserialize<T>(Serialize(t));
        }
    }
}
