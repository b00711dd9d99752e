/*
 * Reads and edits key/value pairs stored as add elements under configuration/appSettings in an XML
 * file. Each call loads the whole file again. FindNode returns the first add element whose key
 * attribute matches. UpdateConfValue either changes that element's value or appends a new add
 * element, then saves the file.
 */
using System.Xml;

namespace Common
{
    /// <summary>
    /// 读写 configuration/appSettings 下 add 节点的设置文件
    /// </summary>
    public class AppConfiguration
    {
        /// <summary>
        /// 取设置值；没有该键时返回空字符串
        /// </summary>
        public static string GetConfValue(string appFile, string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(appFile);
            XmlElement node = FindNode(doc, key);
            // A key that exists but has no value attribute also yields an empty string, because
            // GetAttribute returns empty for a missing attribute.
            return node == null ? "" : node.GetAttribute("value");
        }

        /// <summary>
        /// 设置或添加设置值并保存文件
        /// </summary>
        public static void UpdateConfValue(string appFile, string key, string value)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(appFile);
            XmlElement node = FindNode(doc, key);
            if (node == null)
            {
                node = doc.CreateElement("add");
                node.SetAttribute("key", key);
                // The new element goes under the existing appSettings element, which must already
                // be present in the file.
                doc.SelectSingleNode("/configuration/appSettings").AppendChild(node);
            }
            node.SetAttribute("value", value);
            doc.Save(appFile);
        }

        private static XmlElement FindNode(XmlDocument doc, string key)
        {
            foreach (XmlElement node in doc.SelectNodes("/configuration/appSettings/add"))
            {
                // Key comparison is exact and case-sensitive.
                if (node.GetAttribute("key") == key)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
