/*
 * Writes and reads a whole object graph of type T as XML with XmlSerializer; saving replaces any
 * file already at the path, and derived types load back only when their base declares them, as
 * Source does with XmlInclude.
 */
using System.IO;
using System.Xml.Serialization;

namespace DataModel.Utilities
{
    public static class SerializeHelper
    {
        public static void SerializeToXml<T>(T obj, string filename)
        {
            using (var writer = new StreamWriter(filename))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            }
        }

        public static T DeserializeFromXml<T>(string filename)
        {
            using (var reader = new StreamReader(filename))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
