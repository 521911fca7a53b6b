using System;

namespace syreMex.Data.Version7
{
    /// <summary>
    /// 選択したレンダラタイプ<br />
    /// </summary>
    [Flags]
    [Serializable]
    public enum SelectedRenderer
    {
        /// <summary>レガシーレンダラ</summary>
        GDI = 0x00,
        /// <summary>OpenGLレンダラ(未実装)</summary>
        OpenGL = 0x01,
        /// <summary>拡張2Dレンダラ</summary>
        Ex2D = 0x02
    }
}
