/*
 * Holds the serializable parameter objects that the preset effects pass between their edit
 * controls and processing code, plus two containers that bundle several keyframe arrays under
 * string keys. Each property type implements IEffectProperty with a fixed name and a Value, and
 * most also implement IGetString to render their fields as labelled lines joined by CR LF.
 * ColorRamapProperty is what ColorRemapEditControl builds and reads. SelectableMultiDataKeyFrame
 * is the bundle that control stores inside a single keyframe, looked up by each child editor's
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;

namespace syreMex.PresetEffects
{
    /// <summary>
    /// [Serializable] lets the .NET runtime serializer copy the private fields below, so renaming
    /// or retyping them changes the serialized form.
    /// </summary>
    [Serializable]
    internal class ConvolutionMatrixProperty:IEffectProperty
    {
        private double offset = 0;
        private Matrix5D matrix;
        private bool auto = false;
        private bool alpha = false;

        private string n = string.Empty;
        /// <summary>
        /// Passed as Divide to the convolution routine; it starts at 1, while offset starts at 0.
        /// </summary>
        private double div = 1;
        public ConvolutionMatrixProperty(string name)
        {
            this.n = name;
            // A new double[5] is zero-filled, so the default kernel has a weight of 1 in the
            // centre cell and 0 everywhere else, the usual pass-through kernel for a 5×5
            // convolution.
            this.matrix = new Matrix5D(new double[5][]
            {
                new double[5],
                new double[5],
                new double[5] { 0, 0, 1, 0, 0 },
                new double[5],
                new double[5]
            });
        }

        public ConvolutionMatrixProperty(string name, Matrix5D mat, double divide, double off, bool au, bool alp)
        {
            this.n = name;
            this.matrix = mat;
            this.div = divide;
            this.offset = off;
            this.auto = au;
            this.alpha = alp;
        }

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return n; }
        }

        /// <summary>
        /// Value and Matrix read and write the same field; the Value setter casts, so an object
        /// that is not a Matrix5D throws InvalidCastException.
        /// </summary>
        public object Value
        {
            get
            {
                return matrix;
            }
            set
            {
                matrix = (Matrix5D)value;
            }
        }

        #endregion

        public Matrix5D Matrix
        {
            get
            {
                return matrix;
            }
            set
            {
                matrix = value;
            }
        }

        public double Divide
        {
            get
            {
                return div;
            }
            set
            {
                div = value;
            }
        }

        public double Offset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        public bool Auto
        {
            get
            {
                return auto;
            }
            set
            {
                auto = value;
            }
        }

        public bool Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                alpha = value;
            }
        }
    }

    /// <summary>
    /// Value exposes only the speed, so a caller that reads or writes Value alone leaves position,
    /// difference and the real-time flag unchanged.
    /// </summary>
    [Serializable]
    public class TimeWarpProperty : IEffectProperty, IGetString
    {
        /// <summary>
        /// The short form passes 0 for both position and difference, so RealTime starts false.
        /// </summary>
        public TimeWarpProperty(string name, float speed)
            : this(name, speed, 0, 0)
        {

        }

        private string n = string.Empty;
        private float sp = 0;
        private float pos = 0;
        private float diff = 0;
        private bool real = false;
        public TimeWarpProperty(string name, float speed, float position, float different)
        {
            n = name;
            sp = speed;
            pos = position;
            diff = different;
            // RealTime is derived only here, and is true exactly when different equals 1: (name,
            // 1.5f, 0, 1) gives true and (name, 1.5f, 0, 0.5f) gives false. Later changes to
            // Different do not update it, and RealTime can also be set on its own.
            real = different == 1;
        }

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return n; }
        }

        public object Value
        {
            get
            {
                return sp;
            }
            set
            {
                sp = (float)value;
            }
        }

        #endregion

        public float Speed
        {
            get
            {
                return sp;
            }
            set
            {
                sp = value;
            }
        }

        public float Position
        {
            get
            {
                return pos;
            }
            set
            {
                pos = value;
            }
        }
        public float Different
        {
            get
            {
                return diff;
            }
            set
            {
                diff = value;
            }
        }
        public bool RealTime
        {
            get
            {
                return real;
            }
            set
            {
                real = value;
            }
        }

        #region IGetString メンバ

        public string GetString()
        {
            // String concatenation formats the numbers with the current culture, so the decimal
            // separator follows the machine's settings.
            return "速度: " + sp + "\r\n位置: " + pos + "\r\n差分: " + diff + "\r\nリアルタイム: " + real;
        }

        #endregion
    }

    /// <summary>
    /// Value maps to the enable flag, not the colour; the colour, the 0–100 opacity and the phase
    /// are reached only through their own properties.
    /// </summary>
    [Serializable]
    public class ColorRamapProperty : IEffectProperty, IGetString
    {
        public ColorRamapProperty(string name, Color color, float alpha, float phase, bool enable)
        {
            this.n = name;
            this.c = color;
            this.a = alpha;
            this.p = phase;
            this.en = enable;
        }

        private string n = string.Empty;
        private float p = 0;
        private float a = 0;
        private Color c = new Color();
        private bool en;

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return n; }
        }

        #endregion

        #region IEffectProperty メンバ

        public object Value
        {
            get
            {
                return en;
            }
            set
            {
                // The setter unboxes, so anything other than a boxed bool throws
                // InvalidCastException.
                en = (bool)value;
            }
        }
        #endregion

        public Color Color
        {
            get
            {
                // Returns the stored colour with its alpha replaced by Alpha scaled from 0–100 to
                // 0–255. Alpha 100 gives about 255 and Alpha 50 about 127.5 before
                // Util.RoundToEven. A result outside 0–255, from an Alpha beyond roughly 0–100,
                // makes Color.FromArgb throw ArgumentException.
                return Color.FromArgb((int)Util.RoundToEven(this.a * 2.55f), c);
            }
            set
            {
                c = value;
            }
        }
        public float Alpha
        {
            get
            {
                return this.a;
            }
            set
            {
                this.a = value;
            }
        }

        public float Phase
        {
            get
            {
                return this.p;
            }
            set
            {
                this.p = value;
            }
        }

        public bool Enable
        {
            get
            {
                return en;
            }
            set
            {
                en = value;
            }
        }

        #region IGetString メンバ

        public string GetString()
        {
            // Prints the stored colour as it was set, not the alpha-applied value from Color, and
            // leaves Alpha out.
            return "色: " + c + "\r\n位相: " + p + "\r\n有効: " + en;
        }

        #endregion
    }

    /// <summary>
    /// Holds one input/output pair plus an enable flag; as in ColorRamapProperty, Value is the
    /// enable flag.
    /// </summary>
    [Serializable]
    public class ColorCurveProperty : IEffectProperty, IGetString
    {
        public ColorCurveProperty(string name, float input, float output, bool enable)
        {
            this.n = name;
            this.i = input;
            this.o = output;
            this.en = enable;
        }
        private string n = string.Empty;
        private float i = 0;
        private float o = 0;
        private bool en;

        #region IEffectProperty メンバ

        public object Value
        {
            get
            {
                return en;
            }
            set
            {
                en = (bool)value;
            }
        }

        #endregion

        public string PropertyName
        {
            get { return n; }
        }

        public float Input
        {
            get
            {
                return this.i;
            }
            set
            {
                this.i = value;
            }
        }

        public float Output
        {
            get
            {
                return this.o;
            }
            set
            {
                this.o = value;
            }
        }

        public bool Enable
        {
            get
            {
                return en;
            }
            set
            {
                en = value;
            }
        }

        #region IGetString メンバ

        public string GetString()
        {
            return "入力: " + i + "\r\n出力: " + o + "\r\n有効: " + en;
        }

        #endregion
    }

    /// <summary>
    /// Value returns the list object itself, so a caller reading Value sees, and can change, the
    /// same list this property indexes.
    /// </summary>
    [Serializable]
    public class PropertyListProperty<T> : IEffectProperty, IGetString where T : IEffectProperty
    {
        public PropertyListProperty(string name, IEnumerable<T> defProp)
        {
            n = name;
            list = new List<T>();
            // Items from defProp are appended to a new list, so adding to or removing from this
            // property never changes the defProp collection; a null defProp throws
            // ArgumentNullException.
            list.AddRange(defProp);
        }

        private string n = string.Empty;
        private List<T> list;

        #region IEffectProperty メンバ

        public string PropertyName
        {
            get { return n; }
        }

        public object Value
        {
            get
            {
                return list;
            }
            set
            {
                // Replaces the whole list; the value must be a List of the same T or the cast
                // throws.
                list = (List<T>)value;
            }
        }
        #endregion

        /// <summary>
        /// The indexer and RemoveAt pass straight to the list, so an index outside 0 to Count − 1
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        public void Add(T item)
        {
            list.Add(item);
        }

        public void AddRange(IEnumerable<T> collection)
        {
            list.AddRange(collection);
        }

        public bool Remove(T item)
        {
            return list.Remove(item);
        }

        public int RemoveAll(Predicate<T> match)
        {
            return list.RemoveAll(match);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public T[] ToArray()
        {
            return list.ToArray();
        }

        #region IGetString メンバ

        public string GetString()
        {
            StringBuilder build = new StringBuilder();
            build.AppendLine("型: " + typeof(T).FullName);
            // The choice is made once for the whole list, by asking whether T itself implements an
            // interface named IGetString; if it does, each item's GetString is used, otherwise its
            // ToString.
            if (typeof(T).GetInterface("IGetString") != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Each entry is the index, left-aligned in a field whose width comes from
                    // Util.Ceiling of log10(Count), then a colon, CR LF, the item's text and CR
                    // LF.
                    build.AppendFormat("{0,-" + Util.Ceiling((float)Math.Log10(list.Count)) + "}: \r\n" + ((IGetString)list[i]).GetString() + "\r\n", i);
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    build.AppendFormat("{0,-" + Util.Ceiling((float)Math.Log10(list.Count)) + "}: \r\n" + list[i].ToString() + "\r\n", i);
                }
            }
            return build.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Keeps keyframe arrays in a dictionary keyed by sub-property name, so several timelines can
    /// travel as one object.
    /// </summary>
    [Serializable]
    internal class MultiDataKeyFrame
    {
        Dictionary<string, KeyFrame[]> dic;
        public MultiDataKeyFrame()
        {
            this.dic = new Dictionary<string, KeyFrame[]>();
        }

        public MultiDataKeyFrame(KeyValuePair<string, KeyFrame[]>[] pairs):this()
        {
            for (int i = 0; i < pairs.Length; i++)
            {
                // Dictionary.Add throws ArgumentException on a repeated key and
                // ArgumentNullException on a null key, so the pairs need distinct, non-null names.
                dic.Add(pairs[i].Key, pairs[i].Value);
            }
        }

        public int Count
        {
            get
            {
                return dic.Count;
            }
        }

        public void Add(string name, KeyFrame[] keyframe)
        {
            dic.Add(name, keyframe);
        }

        public KeyFrame[] GetKeyFrame(string name)
        {
            KeyFrame[] val = null;
            if (!dic.TryGetValue(name, out val))
            {
                // A missing name yields a new empty array rather than null.
                val = new KeyFrame[] { };
            }
            return val;
        }
    }

    /// <summary>
    /// Same name-keyed store as MultiDataKeyFrame plus an enable flag, so a selectable group's
    /// on/off state is saved with its children's keyframes.
    /// </summary>
    [Serializable]
    internal class SelectableMultiDataKeyFrame
    {
        Dictionary<string, KeyFrame[]> dic;
        bool en;
        public SelectableMultiDataKeyFrame(bool enable)
        {
            this.dic = new Dictionary<string, KeyFrame[]>();
            this.en = enable;
        }

        public SelectableMultiDataKeyFrame(bool enable, KeyValuePair<string, KeyFrame[]>[] pairs)
            : this(enable)
        {
            for (int i = 0; i < pairs.Length; i++)
            {
                dic.Add(pairs[i].Key, pairs[i].Value);
            }
        }

        public bool Enable
        {
            get
            {
                return en;
            }
            set
            {
                en = value;
            }
        }

        public int Count
        {
            get
            {
                return dic.Count;
            }
        }

        public void Add(string name, KeyFrame[] keyframe)
        {
            // A duplicate name throws ArgumentException, so each child editor must add under a
            // distinct PropertyName.
            dic.Add(name, keyframe);
        }

        public KeyFrame[] GetKeyFrame(string name)
        {
            KeyFrame[] val = null;
            if (!dic.TryGetValue(name, out val))
            {
                val = new KeyFrame[] { };
            }
            return val;
        }
    }
}
