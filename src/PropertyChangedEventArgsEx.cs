/*
 * Extends the standard change arguments with ParentName, the name of the node that owns the
 * changed item.
 */
using System.ComponentModel;

namespace EltaVik.SigmaDrawerUtil
{
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        public string ParentName { get; set; }


        public PropertyChangedEventArgsEx(string propertyName, string parentName)
            : base(propertyName)
        {
            ParentName = parentName;
        }
    }
}
