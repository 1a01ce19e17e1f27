/*
 * Serializes objects to XML bytes or strings and back with XmlSerializer, reporting success as a
 * bool and logging failures to a shared logger. Serialize writes through XmlTextWriterFull, a
 * writer subclass. It removes namespace prefixes and xmlns attributes and writes empty elements
 * with full end tags. The string Serialize wraps the byte version and decodes the result with the
 * same encoding. Deserialize from a string encodes it with the given encoding and passes it to the
 * byte version, which reads with DTD processing prohibited and no resolver.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PELDERIX.POST.Utility.Tools
{
    public class XmlTools
    {
        /// <summary>
        /// 序例化物件為xml型態
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="item">物件</param>
        /// <param name="XmlEncoder">序例化編碼</param>
        /// <param name="Xml">Xml查StringByte</param>
        /// <returns>序例化狀態</returns>
        public static bool Serialize<T>(T item, System.Text.Encoding XmlEncoder, out byte[] Xml, string Prefix = "", string ns = "")
        {
            Boolean Result = false;
            Xml = null;

            MemoryStream memStream = new MemoryStream();
            try
            {
                using (XmlTextWriterFull writer = new XmlTextWriterFull(memStream, XmlEncoder))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    XmlSerializerNamespaces ns1 = new XmlSerializerNamespaces();
                    if (string.IsNullOrEmpty(Prefix))
                        ns1.Add("", "");
                    else
                        ns1.Add(Prefix, ns);

                    // This calls the base WriteStartDocument(bool), which the override below does
                    // not replace, so a declaration with standalone="no" is still written.
                    writer.WriteStartDocument(false);
                    // Indented formatting with zero indentation puts elements on separate lines
                    // without leading spaces.
                    writer.Indentation = 0;
                    writer.Formatting = Formatting.Indented;
                    serializer.Serialize(writer, item, ns1);
                    // Disposing the writer at the end of the using closes this stream, but
                    // MemoryStream.ToArray still works after closing.
                    memStream = writer.BaseStream as MemoryStream;
                }

                if (memStream != null)
                {
                    Xml = memStream.ToArray();
                    memStream.Close();
                    Result = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown; Xml stays null and the result is false.
                logs.ErrorFormat("物件序列化失敗:{0}", e.ToString());
                logs.Debug("物件序列化失敗原因:", e);
            }

            return Result;

        }
        /// <summary>
        /// 序例化物件為xml型態
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="item">物件</param>
        /// <param name="XmlEncoder">序例化編碼</param>
        /// <param name="Xml">XmlString</param>
        /// <returns>序例化狀態</returns>
        public static bool Serialize<T>(T item, System.Text.Encoding XmlEncoder, out string Xml, string Prefix = "", string ns = "")
        {
            Boolean Result = false;
            Xml = string.Empty;

            byte[] bData;

            if (Serialize<T>(item, XmlEncoder, out bData, Prefix, ns))
            {
                // The bytes are decoded with the same encoding they were written in.
                Xml = XmlEncoder.GetString(bData);
                Result = true;
            }

            return Result;
        }

        /// <summary>
        /// 從xmlString字串轉成物件
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="xmlString">Xml字串</param>
        /// <param name="XmlEncoder">xml編碼</param>
        /// <param name="obj">目標物件</param>
        /// <returns>轉換狀態</returns>
        public static bool Deserialize<T>(string xmlString, System.Text.Encoding XmlEncoder, out T obj)
        {
            Boolean Result = false;
            obj = default(T);

            // Null, empty or whitespace input returns false without logging.
            if (!string.IsNullOrWhiteSpace(xmlString))
            {
                byte[] inBuffer = XmlEncoder.GetBytes(xmlString);
                Result = Deserialize<T>(inBuffer, out obj);
            }

            return Result;
        }

        /// <summary>
        /// 從xmlByte字串轉成物件
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="xml">xmlByte字串</param>
        /// <param name="obj">目標物件</param>
        /// <returns>轉換狀態</returns>
        public static bool Deserialize<T>(byte[] xml, out T obj)
        {
            Boolean Result = false;
            obj = default(T);

            try
            {
                using (MemoryStream memStream = new MemoryStream(xml))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    // Documents with a DTD are rejected and no external resources are resolved;
                    // either failure is caught below.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(memStream, settings))
                    {
                        // A root element that does not match T makes Deserialize throw, which is
                        // caught and logged.
                        obj = (T)serializer.Deserialize(reader);
                    }
                    Result = true;
                }
            }
            catch (Exception e)
            {
                logs.ErrorFormat("xml反序列化失敗:{0}", e.ToString());
                logs.Debug("xml反序列化失敗原因:", e);
            }

            return Result;

        }

        /// <summary>
        /// Shared by all calls and created when the type is first used.
        /// </summary>
        public static Logger logs = Logs.getLogs();

        /// <summary>
        /// Writer that strips namespace output and forces full end tags; only Serialize uses it.
        /// </summary>
        private class XmlTextWriterFull : XmlTextWriter
        {
            public XmlTextWriterFull(Stream stream, System.Text.Encoding enc)
                : base(stream, enc)
            { }
            public XmlTextWriterFull(string str, System.Text.Encoding enc)
                : base(str, enc)
            { }

            private bool _ignoreAttr = false;

            public override void WriteEndElement()
            {
                // Empty elements are written as <Name></Name> instead of <Name />.
                base.WriteFullEndElement();
            }

            public override void WriteStartDocument()
            {
                // The parameterless form writes nothing.
                base.WriteRaw("");
            }

            public override string LookupPrefix(string ns)
            {
                // Every namespace resolves to the empty prefix.
                return string.Empty;
            }

            public override void WriteString(string text)
            {
                // Drops the schema-instance namespace URI, compared ignoring case, wherever it
                // arrives as text.
                if (string.Compare(text, "http://www.w3.org/2001/XMLSchema-instance", true) == 0)
                {
                    return;
                }
                base.WriteString(text);
            }

            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                // Prefix and namespace are discarded, so elements are written unqualified.
                base.WriteStartElement(null, localName, null);
            }

            public override void WriteStartAttribute(string prefix, string localName, string ns)
            {
                // xmlns declarations are skipped; the flag tells WriteEndAttribute to skip the
                // matching end as well.
                if (string.Compare(prefix, "xmlns", true) == 0)
                {
                    _ignoreAttr = true;
                }
                else
                {
                    base.WriteStartAttribute(prefix, localName, ns);
                }
            }

            public override void WriteEndAttribute()
            {
                if (_ignoreAttr)
                {
                    _ignoreAttr = false;
                }
                else
                {
                    base.WriteEndAttribute();
                }
            }
        }
    }
}
