/*
 * Converts between XML text and objects with XmlSerializer for a given runtime type. The two
 * Deserialize overloads read from a string or a stream. Serializer writes into memory and returns
 * the XML as a string.
 */
using System;
using System.IO;
using System.Xml.Serialization;
public class PluginXmlUtil
{
    public static object Deserialize(Type type, string xml)
    {
        using (StringReader sr = new StringReader(xml))
        {
            XmlSerializer xmldes = new XmlSerializer(type);
            return xmldes.Deserialize(sr);
        }
    }
    /// <summary>
    /// The caller owns the stream, and it stays open after reading.
    /// </summary>
    public static object Deserialize(Type type, Stream stream)
    {
        XmlSerializer xmldes = new XmlSerializer(type);
        return xmldes.Deserialize(stream);
    }
    public static string Serializer(Type type, object obj)
    {
        MemoryStream Stream = new MemoryStream();
        XmlSerializer xml = new XmlSerializer(type);
        try
        {
            //序列化对象
            xml.Serialize(Stream, obj);
        }
        catch (InvalidOperationException)
        {
            throw;
        }

        // The serializer leaves the position at the end, so it must be rewound first. Otherwise
        // ReadToEnd would return an empty string.
        Stream.Position = 0;
        StreamReader sr = new StreamReader(Stream);
        string str = sr.ReadToEnd();

        sr.Dispose();
        Stream.Dispose();

        return str;
    }
}
