/*
 * Holds the right and left key frame arrays of one audio element and converts it into the
 * same-named class of each namespace from Version2 through Version10. Every explicit operator
 * builds a new target object and assigns both arrays to it. The source and the converted object
 * therefore refer to the same KeyFrame arrays, not to copies.
 */
using System;
using syreMex.Plugin.Utils;

namespace syreMex.Data
{
    [Serializable]
    public class AudioMaterialElementData
    {
        /// <summary>
        /// Assigned by reference in every conversion below. A null array stays null in the result,
        /// and any change to an element after conversion is seen through both objects.
        /// </summary>
        public KeyFrame[] Right;
        public KeyFrame[] Left;

        /// <summary>
        /// A null source throws NullReferenceException at the first field read, because the
        /// operator reads data.Left without a check. The same holds for every operator in this
        /// class.
        /// </summary>
        public static explicit operator Version2.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version2.AudioMaterialElementData res = new Version2.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version3.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version3.AudioMaterialElementData res = new Version3.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version4.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version4.AudioMaterialElementData res = new Version4.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version5.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version5.AudioMaterialElementData res = new Version5.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version6.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version6.AudioMaterialElementData res = new Version6.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version7.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version7.AudioMaterialElementData res = new Version7.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version8.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version8.AudioMaterialElementData res = new Version8.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        public static explicit operator Version9.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version9.AudioMaterialElementData res = new Version9.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }

        /// <summary>
        /// Version10 is the highest target here. It follows the same two-assignment form as all the
        /// others, so Left and Right are the only values carried across.
        /// </summary>
        public static explicit operator Version10.AudioMaterialElementData(AudioMaterialElementData data)
        {
            Version10.AudioMaterialElementData res = new Version10.AudioMaterialElementData();
            res.Left = data.Left;
            res.Right = data.Right;
            return res;
        }
    }
}
