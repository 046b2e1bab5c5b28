/*
 * Describes editable settings for a property grid. CustomProperty holds one named value with its
 * caption, category, type and converter. When Value or Description is set, it raises
 * PropertyChanged carrying the owning node's name. CustomProperties is a list of these that
 * implements ICustomTypeDescriptor, so a grid asking for its properties gets one
 * CustomPropDescriptor per browsable item instead of the list's own members.
 * StringComboItemConvert turns a comma-separated string into indexed entries that it hands to its
 * base as Myhash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using System.Collections;
using System.Drawing.Design;
namespace EltaVik.SigmaDrawerUtil
{
    /// <summary>
    /// A CustomProperty.
    /// </summary>
    public class CustomProperty : INotifyPropertyChanged
    {
       
        public CustomProperty()
        {
        }

        /// <summary>
        /// fieldName is the key used for lookups; caption is only the display name. Null category
        /// and description become empty strings.
        /// </summary>
        public CustomProperty(string fieldName, string category, string caption, object value, Type proType, 
            string description=null, bool browsable =true,  bool readOnly=false, int itemOrder = 0) : this()
        {
            Name = fieldName;
            ItemOrder = itemOrder;
            Category = category ?? string.Empty;
            ReadOnly = readOnly;
            Caption = caption;
            Value = value;
            Description = description ?? string.Empty ;
            PropertyType = proType;
            Browsable = browsable;
        }

        /// <summary>
        /// Nothing in this class acts on the order; ConfigNode.AddItem replaces values of 0 or less
        /// with the item's list position.
        /// </summary>
        int itemOrder = 0;
        /// <summary>
        /// 排序
        /// </summary>
        [XmlAttribute]
        public int ItemOrder
        {
            get => itemOrder;
            set => itemOrder = value;
        }

        string theCategory = string.Empty;
        [XmlAttribute]
        public string Category
        {
            get => theCategory; 
            set => theCategory = value;
        }
        bool theReadOnly = false;
        [XmlAttribute]
        public bool ReadOnly {
            get => theReadOnly;
            set => theReadOnly = value;
        }
         [XmlAttribute]
        public string Name { get; set; }

        private string theCaption = string.Empty;
        [XmlAttribute]

        public string Caption
        {
            
            get => theCaption;
            set => theCaption = value;
        }

        /// <summary>
        /// Value is serialized as an element typed object, while PropertyType, Converter and
        /// ParentName are XmlIgnore. After deserialization those three are therefore null until
        /// something rebuilds them from the value, as DrawerConfig.SetDefaultEditor does.
        /// </summary>
        private object theValue = null;
        [XmlElement]
        public object Value
        {
            get => theValue;
            // Raises PropertyChanged on every assignment, even when the new value equals the old
            // one. Description is the only other property that notifies, so changes to Caption,
            // Category or ReadOnly go unreported.
            set
            {
                theValue = value;
                OnPropertyChanged("Value");
            }
        }
        string theDescription = string.Empty;
        /// <summary>
        /// 描述属性
        /// </summary>
        [XmlAttribute]
        public string Description
        {
            get => theDescription;
            set
            {
                theDescription = value;
                OnPropertyChanged("Description");
            }
        }
        Type theType = null;

        [XmlIgnore]
       
        public Type PropertyType
        {

            get => theType;
            set => theType = value;
        }
        bool theBrowsable = true;
        /// <summary>
        /// 是否可见
        /// </summary>
        [XmlAttribute]
        public bool Browsable
        {
            
            get => theBrowsable; 
            set => theBrowsable = value;
        }
        TypeConverter theConverter = null;
        [XmlIgnore]
        public virtual TypeConverter Converter
        {
            get => theConverter;
            set => theConverter = value;
        }


        /// <summary>
        /// Name of the owning node, carried in each change notification so a listener holding only
        /// the item can tell which node it belongs to. Items with the same Name in different nodes
        /// are told apart this way.
        /// </summary>
        [XmlIgnore]
        public string ParentName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
   

        /// <summary>
        /// Always sends PropertyChangedEventArgsEx rather than the plain base type; DrawerConfig's
        /// handler ignores any other argument type.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgsEx(propertyName, ParentName));
        }
        /// <summary>
        /// Shallow copy: Value and Converter are the same references as in the source, and
        /// PropertyChanged subscribers are not carried over, so setting Value on the copy notifies
        /// nobody until handlers are attached.
        /// </summary>
        public CustomProperty Clone()
        {
            CustomProperty another = new CustomProperty();
            another.Browsable = Browsable;
            another.Caption = Caption;
            another.Category = Category;
            another.Converter = Converter;
            another.Description = Description;
            another.ItemOrder = ItemOrder;
            another.Name = Name;
            another.ParentName = ParentName;
            another.PropertyType = PropertyType;
            another.ReadOnly = ReadOnly;
            another.Value = Value;
            return another;
        }
    }

    public class CustomProperties : List<CustomProperty>, ICustomTypeDescriptor
    {

        /// <summary>
        /// These members return TypeDescriptor's default, reflection-based information for the list
        /// object itself; only GetProperties(Attribute[]) is customized.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Items with Browsable false are skipped, and the remaining descriptors keep list order,
        /// so ItemOrder plays no part here. The attribute filter is handed to each descriptor
        /// rather than applied in this method.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            
            ArrayList properties = new ArrayList();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Browsable)
                {
                    CustomPropDescriptor cpd =
                        new CustomPropDescriptor(this[i], attributes);
                    properties.Add(cpd);
                }
            }
            PropertyDescriptor[] array = (PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor));
            return new PropertyDescriptorCollection(array);
        }

        /// <summary>
        /// The parameterless overload does not list the items; it returns the reflected properties
        /// of the list type, such as Count and Capacity.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>
        /// Each descriptor is reported as belonging to the list itself.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Return a string representation of this object.
        /// </summary>
        public override string ToString()
        {
            // Each item gives one line: its index in brackets, then that item's ToString, then a
            // newline.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                sb.Append("[" + i.ToString() + "] " + this[i].ToString() + Environment.NewLine);
            }
            return sb.ToString();
        }
    }
    /// <summary>
    /// Display a combobox with a set of values
    /// </summary>
    /// <remarks> Create a new instance of ComboBoxItemTypeConverter.</remarks>
    public class StringComboItemConvert : ComboBoxItemTypeConvert
    {
        /// <summary>
        /// Entries keyed by their position in the comma-separated source; null when the
        /// parameterless constructor is used.
        /// </summary>
        List<KeyValuePair<int, string>> hash;



        /// <summary>
        /// Publishes hash to the base class as Myhash; the string constructors call this right
        /// after filling hash.
        /// </summary>
        public override void GetConvertHash()
        {
            Myhash = hash;
        }





        public StringComboItemConvert()
        {
        }

        /// <summary>
        /// Split keeps empty and space-padded pieces, so "a,,b" yields keys 0, 1 and 2 with an
        /// empty middle label, and "左上,居中" yields keys 0 and 1.
        /// </summary>
        public StringComboItemConvert(string str)
        {
            hash = new List<KeyValuePair<int, string>>();

            var arrstr = str.Split(',');
            for (int i = 0; i < arrstr.Length; i++)
            {
                hash.Add(new KeyValuePair<int, string>(i, arrstr[i]));
            }

            GetConvertHash();
            value = 0;

        }

        /// <summary>
        /// value to be saved to row
        /// </summary>
        public int value { get; set; }

        /// <summary>
        /// Builds the same list as the single-argument constructor, but value starts at
        /// initialValue instead of 0. initialValue is not checked against the number of entries.
        /// </summary>
        public StringComboItemConvert(string str, int initialValue)
        {
            hash = new List<KeyValuePair<int, string>>();

            var arrstr = str.Split(',');
            for (int i = 0; i < arrstr.Length; i++)
            {
                hash.Add(new KeyValuePair<int, string>(i, arrstr[i]));
            }

            GetConvertHash();
            value = initialValue;

        }

    }
}
