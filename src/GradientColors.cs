/*
 * Maps a scalar Z value to a colour by linear interpolation between colour stops, which are the
 * list's items. Each stop holds a Z position, ARGB channels and a smoothing mode. GetColor expects
 * the stops sorted by ascending Z: values outside the first and last stop get those stops'
 * colours, and other values find their bracketing pair by interpolation search. CloneFrom
 * deep-copies the stops and the Z range from another list. Stops serialize as XML attributes,
 * while ZMin, ZMax and the typed colour and smoothing views are excluded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace EltaVik.SigmaDrawerUtil
{
    [Serializable]
    public class GradientColors : List<GradientColorItem>
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized list starts with the 0 to 100 defaults;
        /// GetColor does not read these bounds.
        /// </summary>
        [XmlIgnore]
        public double ZMin { get; set; } = 0.0;
        [XmlIgnore]
        public double ZMax { get; set; } = 100.0;

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or invoke it
        /// directly; nothing in this class invokes it.
        /// </summary>
        public DrawerUpdateEventHandler DrawerUpdateEvent;

        public Color GetColor(double interValue)
        {
            if (this.Count == 0)
            {
                return Color.White;
            }
            int low = 0;
            int high = this.Count - 1;
            // A value at or beyond either end takes that stop's colour unchanged, alpha included.
            // This also keeps the search below working only on values strictly inside the list's
            // range.
            if (interValue <= this[0].Z)
            {
                return this[0].ColorValue;
            }
            else if (interValue >= this[high].Z) return this[high].ColorValue;
            else
            {
                int mid = 0;
                while (low < high)
                {
                    
                    // Interpolation search guesses the stop index from where the value sits
                    // between Z[low] and Z[high].
                    // Once high is lowered, the value can lie past Z[high] (or Z[high] can equal
                    // Z[low]); the fraction is then capped at 1, so the pair starts at high.
                    mid = low + (int)((high - low) * Math.Min(1.0, (interValue - this[low].Z)
                        / (this[high].Z - this[low].Z)));
                    // The mid < Count - 1 test keeps mid + 1 inside the list; the search ends once
                    // Z[mid] ≤ value ≤ Z[mid + 1].
                    if (mid < (this.Count - 1) &&
                        interValue >= this[mid].Z &&
                        interValue <= this[mid + 1].Z)
                        break;

                    if (interValue < this[mid].Z)

                        high = mid - 1;
                    else if (interValue > this[mid].Z)
                        low = mid + 1;
                    // When the window narrows to a single index, that index becomes the lower stop
                    // of the pair.
                    if (low == high)
                    {
                        mid = low;
                        break;
                    }
                }
                Color color;

                // If the search settles on the last stop, there is no stop above it, so the pair
                // shifts down to the last two stops.
                if (mid == this.Count - 1)
                {
                    mid--;
                }
                // Example: stops at Z 0 (R 0) and Z 100 (R 200), value 25. mid = 0 + (int)(1 ×
                // 0.25) = 0, the bracket test passes, factor = 0.25, and R = 0 + 0.25 × 200 = 50.
                // The three-argument FromArgb gives alpha 255, so stop alpha only shows at the
                // clamped ends.
                double factor = (interValue - this[mid].Z) / (this[mid + 1].Z - this[mid].Z);
                color = Color.FromArgb((int)(this[mid].R + factor * (this[mid + 1].R - this[mid].R)),
                    (int)(this[mid].G + factor * (this[mid + 1].G - this[mid].G)),
                    (int)(this[mid].B + factor * (this[mid + 1].B - this[mid].B)));
                return color;
            }
        }
        public void CloneFrom(GradientColors other)
        {
            // Copying from itself would clear the list before reading it, so self-copy returns
            // early.
            if (this == other)
            {
                return;
            }
            this.Clear();
            foreach (var item in other)
            {
                // Each stop is cloned, so later edits to one list's items do not reach the other
                // list.
                this.Add(item.Clone());
            }
            this.ZMin = other.ZMin;
            this.ZMax = other.ZMax;
        }
    }
    [Serializable]
    [DisplayName("颜色")]
    public class GradientColorItem : INotifyPropertyChanged
    {
        public enum SmoothMode
        {
            M,
            G
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        private double z;

        [XmlAttribute]
        [DisplayName("Z值")]
        public double Z
        {
            get => z;
            set
            {
                z = value;
                // A Z change is reported under the name ColorValue, so a listener filtering on "Z"
                // does not see it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorValue"));
            }
        }

        [XmlAttribute]
        [Browsable(false)]
        public int T { get; set; } = 255;
        [XmlAttribute]
        [Browsable(false)]
        public int R { get; set; }
        [XmlAttribute]
        [Browsable(false)]
        public int G { get; set; }
        [XmlAttribute]
        [Browsable(false)]
        public int B { get; set; }
        /// <summary>
        /// The smoothing mode serialized as an integer. The default 1 is SmoothMode.G, and Smooth
        /// is its typed view.
        /// </summary>
        [XmlAttribute]
        [DisplayName("Smooth")]
        public int C { get; set; } = 1;

        [XmlIgnore]
        public SmoothMode Smooth
        {
            get => (SmoothMode)C;
            set => C = (int)value;
        }

        /// <summary>
        /// Lets a stop be used wherever a Color is expected. Unlike the interpolated result, it
        /// keeps the stored alpha T.
        /// </summary>
        public static implicit operator Color(GradientColorItem rhs) { return Color.FromArgb(rhs.T, rhs.R, rhs.G, rhs.B); }
        [XmlIgnore]
        [DisplayName("颜色")]
        public Color ColorValue
        {
            get => Color.FromArgb(T, R, G, B);
            set
            {
                // Setting a Color splits it into the four serialized channel fields, with the
                // alpha stored in T.
                T = value.A;
                R = value.R;
                G = value.G;
                B = value.B;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorValue"));
            }
        }

        public GradientColorItem Clone()
        { return new GradientColorItem { T = T, R = R, G = G, B = B, C = C, Z = Z }; }

        /// <summary>
        /// Shows only the RGB channels; alpha and Z are left out.
        /// </summary>
        public override String ToString()
        {
            return $"{R}, {G}, {B}";
        }
    }
}
