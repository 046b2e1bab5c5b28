/*
 * Defines the XML shape of stored settings. ConfigNode is a named group whose CustomProperties
 * items serialize as repeated ConfigItems elements, with Name, Caption, DisplayOrder and Display
 * as attributes. ConfigItem is a simpler name, caption and value record in the same attribute
 * style.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

namespace EltaVik.SigmaDrawerUtil
{
    public class ConfigItem
    {

        public ConfigItem()
        {

        }

        public ConfigItem(string itemName, string itemCaption, object itemValue,int itemOrder=-1)
        {
            ItemCaption = itemCaption;
            ItemName = itemName;
            ItemValue = itemValue;    
            ItemOrder = itemOrder;
        }

        [XmlAttribute]
        public int ItemOrder { get; set; } = -1;

        [XmlAttribute]
        public string ItemCaption { get; set; }
        [XmlAttribute]
        public string ItemName { get; set; }
        
        public object ItemValue { get; set; }
    }
    public class ConfigNode
    {

       

        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Caption { get; set; }

        [XmlAttribute]
        public int DisplayOrder { get; set; } = 0;

        /// <summary>
        /// XmlElement on a collection writes each item directly as a ConfigItems element, with no
        /// wrapping element.
        /// </summary>
        [XmlElement]
        public CustomProperties ConfigItems { get; set; } = new CustomProperties();

        
        [XmlAttribute] public bool Display { get; set; } = true;

        public ConfigNode()
        {

        }

        public ConfigNode(string name, string caption, bool display)
        {
            this.Name = name;
            this.Caption = caption;
            this.Display = display;
        }


        /// <summary>
        /// 克隆一个相同的配置
        /// </summary>
        /// <returns></returns>
        public ConfigNode Clone()
        {
            ConfigNode another = new(Name, Caption, Display);
            // Items are copied through AddItem, so any with ItemOrder 0 or less are renumbered by
            // position: two items both at 0 come back as 0 and 1.
            foreach (CustomProperty item in this.ConfigItems)
            {
                another.AddItem(item.Clone());
            }
            return another;
        }
        /// <summary>
        /// 增加一项配置
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(CustomProperty item)
        {
            this.ConfigItems.Add(item);
            
            // An order of 0 or less counts as unset and becomes the item's index; for example, a
            // third item added with 0 gets 2.
            if (item.ItemOrder <= 0)
            {
                item.ItemOrder = this.ConfigItems.Count - 1;
            }
        }


    }

}
