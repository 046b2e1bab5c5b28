/*
 * Maps an int property to a fixed drop-down of texts for a property grid. The constructor calls
 * the virtual GetConvertHash so that a subclass can fill Myhash with key and text pairs before any
 * conversion runs. GetStandardValues offers the keys as the only allowed values. ConvertTo and
 * ConvertFrom translate a key to its text and back by scanning Myhash in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace EltaVik.SigmaDrawerUtil
{
    /// <summary>
    /// Shows an int property as a drop-down of texts: the keys of Myhash are the stored values and
    /// its texts are what the grid displays and parses.
    /// </summary>
    public class ComboBoxItemTypeConvert : TypeConverter
    {
        /// <summary>
        /// A list rather than a dictionary, so with duplicate keys or texts the first matching pair
        /// wins in both directions.
        /// </summary>
        public List<KeyValuePair<int, string>> Myhash { get; set; } = new List<KeyValuePair<int, string>>();

        public ComboBoxItemTypeConvert()
        {
            // The override runs during base construction, before the subclass's own constructor
            // body, so it can only rely on constants, static data or field initializers.
            GetConvertHash();
        }

        /// <summary>
        /// Subclasses fill Myhash here.
        /// </summary>
        public virtual void GetConvertHash()
        {
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive, so the grid shows a closed drop-down and typed text must match one of the
            // texts.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Offers the int keys rather than the texts; the grid shows each key through
            // ConvertTo.
            return new StandardValuesCollection(Myhash.Select(it => it.Key).ToArray());
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (var item in Myhash)
                {
                    if (item.Value == text)
                    {
                        return item.Key;
                    }
                }
            }
            // A string with no matching text, or any non-string, goes to the base TypeConverter,
            // which throws NotSupportedException; the tests expect this for an unlisted text.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int key)
            {
                foreach (var item in Myhash)
                {
                    if (item.Key == key)
                    {
                        return item.Value;
                    }
                }
            }
            // An int with no pair goes to the base, which for a string target returns the value's
            // ToString, so an unknown key shows as its digits.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
