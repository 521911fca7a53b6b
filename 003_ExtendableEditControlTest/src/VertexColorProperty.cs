/*
 * Serializable property types used by the nested edit controls. VertexColorProperty pairs one
 * vertex with a colour, and VertexColorArrayProperty holds a fixed-length array of them.
 * KeyFrameContainer maps child property names to keyframe arrays, which lets a composite control
 * pass its children's keyframes as one property value.
 */
using System;
using syreMex._3DUtils;
using syreMex.Plugin;
using syreMex.Plugin.Interface;
using syreMex.Plugin.Utils;
using System.Drawing;
using System.Windows.Forms;
using syreMex.Plugin.Controls;
using System.Collections.Generic;
using syreMex.Plugin.Property;

namespace ExtendableEditControlTest
{
    /// <summary>
    /// Value reads and writes only the vertex, and the colour is reached only through Color;
    /// assigning a non-Vertex object to Value throws InvalidCastException.
    /// </summary>
    [Serializable]
    public class VertexColorProperty : IEffectProperty
    {
        string n = "";
        Vertex v = new Vertex();
        Color c = new Color();

        public VertexColorProperty(string name,Vertex vertex,Color color)
        {
            n = name;
            v = vertex;
            c = color;
        }

        public string PropertyName
        {
            get { return n; }
        }

        public object Value
        {
            get
            {
                return v;
            }
            set
            {
                v = (Vertex)value;
            }
        }

        public Vertex Vertex
        {
            get
            {
                return v;
            }
            set
            {
                v = value;
            }
        }

        public Color Color
        {
            get
            {
                return c;
            }
            set
            {
                c = value;
            }
        }
    }

    [Serializable]
    public class VertexColorArrayProperty : IEffectProperty
    {
        VertexColorProperty[] properties;
        string n = "";


        /// <summary>
        /// Length must be positive, and the elements start out null.
        /// </summary>
        public VertexColorArrayProperty(string name,int length)
        {
            if (length > 0)
            {
                n = name;
                properties = new VertexColorProperty[length];
            }
            else
            {
                throw new ArgumentException("Length is Zero", "length");
            }
        }

        /// <summary>
        /// The array is stored by reference with no length check, and its length then fixes the
        /// size that the setters will accept.
        /// </summary>
        public VertexColorArrayProperty(string name ,VertexColorProperty[] vertexs)
        {
            n = name;
            properties = vertexs;
        }

        public string PropertyName
        {
            get { return n; }
        }

        public object Value
        {
            get
            {
                return properties;
            }
            set
            {
                VertexColorProperty[] array = (VertexColorProperty[])value;
                // A replacement must match the current length. Example: a 4-element property
                // rejects a 3-element array with ArgumentException.
                if (properties.Length == array.Length)
                {
                    properties = array;
                }
                else
                {
                    throw new ArgumentException("Different Array Length");
                }
            }
        }

        public VertexColorProperty[] Vertexs
        {
            get
            {
                return properties;
            }
            set
            {
                if (properties.Length == value.Length)
                {
                    properties = value;
                }
                else
                {
                    throw new ArgumentException("Different Array Length");
                }
            }
        }

        /// <summary>
        /// Gives direct access to an element; an out-of-range index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public VertexColorProperty this[int index]
        {
            get
            {
                return properties[index];
            }
            set
            {
                properties[index] = value;
            }
        }
    }

    /// <summary>
    /// Holds one keyframe array per child property name and is used as the Property of a single
    /// wrapping KeyFrame.
    /// </summary>
    [Serializable]
    public class KeyFrameContainer : IEffectProperty
    {
        Dictionary<string, KeyFrame[]> dict;
        string n = "";

        public KeyFrameContainer(string name)
        {
            n = name;
            dict = new Dictionary<string, KeyFrame[]>();
        }

        public string PropertyName
        {
            get { return n; }
        }

        public object Value
        {
            get
            {
                return dict;
            }
            set
            {
                // Replaces the whole dictionary; a value of another type throws
                // InvalidCastException.
                dict = (Dictionary<string, KeyFrame[]>)value;
            }
        }

        public void AddKeyFrames(string key,KeyFrame[] keyframes)
        {
            // A duplicate key overwrites the earlier keyframes instead of throwing.
            if (dict.ContainsKey(key))
            {
                dict[key] = keyframes;
            }
            else
            {
                dict.Add(key, keyframes);
            }
        }

        public KeyFrame[] GetKeyFrames(string key)
        {
            if (dict.ContainsKey(key))
            {
                return dict[key];
            }
            else
            {
                // Missing keys return null, so both edit controls check ContainsKey before they
                // call this.
                return null;
            }
        }

        public bool ContainsKey(string key)
        {
            return dict.ContainsKey(key);
        }
    }
}
