using System;

namespace syreMex.Data.Version10
{
    /// <summary>
    /// フレームの補間方法
    /// </summary>
    [Flags]
    [Serializable]
    public enum FrameInterpolation
    {
        /// <summary>補間しない。フレームの端は透明になる</summary>
        None = 0x00,
        /// <summary>ミックス。フレームの端で単純平均して合成する</summary>
        Mix = 0x01,
        /// <summary>シームレス。フレームの端をマスクして滑らかに変化させる</summary>
        Seamless = 0x02,
    }
}
