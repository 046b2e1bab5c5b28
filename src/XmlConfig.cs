/*
 * Gives each subclass one named section inside the Config root of SigmaConfig.xml in the startup
 * folder. It loads that document, or starts an empty one. The constructor finds or creates the
 * section. The value methods then read and edit that element in memory, and Save writes the whole
 * document back. ResetAttributes merges the attributes listed in SectionAttributes onto the
 * section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

namespace EltaVik.SigmaDrawerUtil
{
    public class XmlConfig
    {
        public string FileName;

        public List<XAttribute> SectionAttributes { get; set; } = new List<XAttribute>();



        public virtual string SectionName { get; set; }
        private XDocument xmlDoc;
        private XElement sectionElement;

        private string fileName = "\\SigmaConfig.xml";

        public XmlConfig()
        {
            // SectionName is virtual and read here, so a subclass must supply it before this
            // constructor runs. Without a name, the document and section stay null and the value
            // methods cannot be used.
            if (string.IsNullOrEmpty(SectionName))
            {
                return;
            }
            string startPath = Application.StartupPath;
            // Joined by concatenation, so fileName carries its own leading backslash.
            string path = startPath + fileName;

            if (!System.IO.File.Exists(path))
            {
                xmlDoc = new XDocument();
            }
            else
            {
                xmlDoc = XDocument.Load(path);
            }
            var configElement = xmlDoc.Element("Config");
            if (configElement == null)
            {
                // A new or rootless document gets a Config root, so the section lookup below has a
                // parent.
                xmlDoc.Add(new XElement("Config"));
                configElement = xmlDoc.Element("Config");
            }
            // 根节点           
            sectionElement = configElement.Element(SectionName);
            if (sectionElement == null)
            {
                configElement.Add(new XElement(SectionName));
                sectionElement = configElement.Element(SectionName);
            }
        }

        // 在Config下增加一个节，文件类型在该节下列出
        public virtual void ResetAttributes()
        {
            if (SectionAttributes != null && SectionAttributes.Count > 0)
            {
                for (int i = 0; i < SectionAttributes.Count; i++)
                {
                    // Existing attributes are updated by name and missing ones are added, so
                    // repeated calls do not duplicate them.
                    var attr = sectionElement.Attribute(SectionAttributes[i].Name);
                    if (attr != null)
                    {
                        attr.Value = SectionAttributes[i].Value;
                    }
                    else
                    {
                        sectionElement.Add(SectionAttributes[i]);
                    }
                }
            }

        }

        public string GetValue(string key)
        {
            // Reads only the first element with this name, and returns null when there is none.
            var valueElement = sectionElement.Element(key);
            return valueElement?.Value;
        }

        public void SetValue(string key, string value)
        {

            var valueElement = sectionElement.Element(key);
            if (valueElement == null)
            {
                sectionElement.Add(new XElement(key, value));
            }
            else
            {
                valueElement.Value = value;
            }
        }

        public void ResetValues(string key, List<string> values)
        {
            // Materialized with ToList so that removing elements does not disturb the sequence
            // being walked. The new values are then appended in list order.
            var eles = sectionElement.Elements(key).ToList();
            for (int i = 0; i < eles.Count; i++)
            {
                eles[i].Remove();
            }
            foreach (var item in values)
            {
                sectionElement.Add(new XElement(key, item));
            }
        }
        // 保存配置
        public void Save()
        {
            string startPath = Application.StartupPath;
            string path = startPath + fileName;
            // Skipped when the constructor returned early without a document.
            xmlDoc?.Save(path);
        }

        // 查询所有相同key值的xml元素
        public List<string> FindValues(string key)
        {
            // Matches on the full name string, keeps document order, and gives an empty list when
            // nothing matches.
            var lines = sectionElement.Elements()
                .Where(ele => ele.Name.ToString().Equals(key))
                .Select(ele => ele.Value);

            return lines.ToList();
        }
    }
}
