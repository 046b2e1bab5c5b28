using System;
using System.ComponentModel;

namespace EltaVik.SigmaDrawerUtil
{
    /// <summary>
    /// One property grid row over a CustomProperty: named by its Caption, reading and writing its
    /// Value.
    /// </summary>
    public class CustomPropDescriptor : PropertyDescriptor
    {
        private readonly CustomProperty property;

        public CustomPropDescriptor(CustomProperty property, Attribute[] attributes)
            : base(property.Caption, attributes)
        {
            this.property = property;
        }

        public override string Category => property.Category;

        public override string Description => property.Description;

        public override bool IsReadOnly => property.ReadOnly;

        public override Type PropertyType => property.PropertyType;

        public override Type ComponentType => typeof(CustomProperties);

        /// <summary>
        /// The item's own converter, or the default one of its type.
        /// </summary>
        public override TypeConverter Converter => property.Converter ?? base.Converter;

        public override object GetValue(object component)
        {
            return property.Value;
        }

        public override void SetValue(object component, object value)
        {
            property.Value = value;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
