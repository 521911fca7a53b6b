using System;

namespace syreMex._3DUtils
{
    public class Camera
    {
        #region 内部変数
        private double f;
        private double asp;
        private Vertex pos = new Vertex();
        private Vertex tar = new Vertex();
        private Vertex u = new Vertex();
        private Matrix4D matrix;
        #endregion

        /// <summary>
        /// 新しいインスタンスを作成します
        /// </summary>
        /// <param name="location">カメラの位置を指定します</param>
        /// <param name="targrt">カメラの注視点を指定します</param>
        /// <param name="up">上方向を表す vector を指定します</param>
        /// <param name="fov">垂直方向の field of view</param>
        /// <param name="aspect">アスペクト比</param>
        public Camera(Vertex location, Vertex targrt, Vertex up, double fov, double aspect)
        {
            this.pos = location;
            this.tar = targrt;
            this.u = up;
            this.f = fov;
            this.asp = aspect;
            this.matrix = new Matrix4D();
        }

        #region プロパティ
        /// <summary>
        /// カメラの垂直方向の field of view を取得します
        /// </summary>
        public double Fov
        {
            get { return f; }
        }
        /// <summary>
        /// カメラのアスペクト比を取得します
        /// </summary>
        public double Aspect
        {
            get { return asp; }
        }
        /// <summary>
        /// カメラの位置を取得します
        /// </summary>
        public Vertex Location
        {
            get { return pos; }
        }
        /// <summary>
        /// カメラの注視点を取得します
        /// </summary>
        public Vertex Target
        {
            get { return tar; }
        }
        /// <summary>
        /// カメラの上方向を表す vector を取得します
        /// </summary>
        public Vertex Up
        {
            get { return u; }
        }
        public Matrix4D Matrix
        {
            set { this.matrix = value; }
            get { return this.matrix; }
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// カメラの位置を移動します
        /// </summary>
        /// <param name="translate">移動量</param>
        public void LocationTranslate(Vertex translate)
        {
            pos.Add(translate);
        }
        /// <summary>
        /// カメラの注視点を移動します
        /// </summary>
        /// <param name="translate">移動量</param>
        public void TargetTranslate(Vertex translate)
        {
            tar.Add(translate);
        }
        /// <summary>
        /// カメラの姿勢を物体座標系で拡大縮小します
        /// </summary>
        /// <param name="scale">拡大縮小量</param>
        public void Scale(Vertex scale)
        {
            matrix.Scale(scale.X, scale.Y, scale.Z);
        }
        public void ScaleAt(Vertex v, Vertex scale)
        {
            matrix.Translate(-v.X, -v.Y, -v.Z);
            matrix.Scale(scale.X, scale.Y, scale.Z);
            matrix.Translate(v.X, v.Y, v.Z);
        }
        /// <summary>
        /// 注視点を中心にカメラの位置を移動させます
        /// </summary>
        /// <param name="rotate">移動量を表す角度</param>
        public void LookAround(VertexRotation rotate)
        {
            tar.Subtract(pos);
            tar = RotateVertex(tar, rotate);
            tar.Add(pos);
            u = RotateVertex(u, rotate);
        }
        /// <summary>
        /// ある点を中心に回転させます
        /// </summary>
        /// <param name="position">回転の中心</param>
        /// <param name="rotate">回転量</param>
        public void RotateAt(Vertex position, VertexRotation rotate)
        {
            pos.Subtract(position);
            tar.Subtract(position);
            pos = RotateVertex(pos, rotate);
            tar = RotateVertex(tar, rotate);
            pos.Add(position);
            tar.Add(position);
            u = RotateVertex(u, rotate);
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 与えられた Vertex を VertexRotation で回転させます
        /// </summary>
        /// <param name="v">回転させる Vertex</param>
        /// <param name="rotate">回転量</param>
        /// <returns>回転させた Vertex</returns>
        Vertex RotateVertex(Vertex v, VertexRotation rotate)
        {
            Matrix4D m = new Matrix4D();
            m.Rotate(rotate.XAngle, rotate.YAngle, rotate.ZAngle);
            return m.Transform(v);
        }
        #endregion
    }

    public class Material
    {
        #region フィールド
        float[] ambient = new float[] { 0.2f, 0.2f, 0.2f, 1.0f };
        float[] diffuse = new float[] { 0.8f, 0.8f, 0.8f, 1.0f };
        float[] specular = new float[] { 0.0f, 0.0f, 0.0f, 1.0f };
        float[] emission = new float[] { 0.0f, 0.0f, 0.0f, 1.0f };
        float shininess = 0;
        #endregion

        #region プロパティ
        /// <summary>
        /// 周辺光の色
        /// </summary>
        public System.Drawing.Color Ambient
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(ambient[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(ambient[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(ambient[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                ambient[0] = value.R / 255f;
                ambient[1] = value.G / 255f;
                ambient[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 拡散光の色
        /// </summary>
        public System.Drawing.Color Diffuse
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(diffuse[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(diffuse[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(diffuse[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                diffuse[0] = value.R / 255f;
                diffuse[1] = value.G / 255f;
                diffuse[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 反射光の色
        /// </summary>
        public System.Drawing.Color Specular
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(specular[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(specular[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(specular[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                specular[0] = value.R / 255f;
                specular[1] = value.G / 255f;
                specular[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 自己発光の色
        /// </summary>
        public System.Drawing.Color Emission
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(emission[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(emission[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(emission[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                emission[0] = value.R / 255f;
                emission[1] = value.G / 255f;
                emission[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 反射光の強さ
        /// </summary>
        public float Shininess
        {
            get { return shininess; }
            set { shininess = value; }
        }
        #endregion

        #region メソッド
        public void SetMaterial(GLFlags face)
        {
            gl.Materialfv(face, GLFlags.GL_AMBIENT, ambient);
            gl.Materialfv(face, GLFlags.GL_DIFFUSE, diffuse);
            gl.Materialfv(face, GLFlags.GL_SPECULAR, specular);
            gl.Materialfv(face, GLFlags.GL_EMISSION, emission);
            gl.Materialf(face, GLFlags.GL_SHININESS, shininess);
        }
        #endregion
    }

    public class Light
    {
        #region 内部変数
        float[] ambient = new float[] { 0.2f, 0.2f, 0.2f, 1.0f };
        float[] diffuse = new float[] { 0.8f, 0.8f, 0.8f, 1.0f };
        float[] specular = new float[] { 0.0f, 0.0f, 0.0f, 1.0f };
        float[] position = new float[] { 0.0f, 0.0f, 1.0f, 0.0f };
        float[] spotDirection = new float[] { 0.0f, 0.0f, -1.0f };
        float spotExponent = 0;
        float spotCutoff = 180;
        float constantAttenuation = 1;
        float linearAttenuation = 0;
        float quadraticAttenuation = 0;
        bool infinityLight = true;
        #endregion

        #region プロパティ
        /// <summary>
        /// 周辺光の色
        /// </summary>
        public System.Drawing.Color Ambient
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(ambient[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(ambient[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(ambient[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                ambient[0] = value.R / 255f;
                ambient[1] = value.G / 255f;
                ambient[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 拡散光の色
        /// </summary>
        public System.Drawing.Color Diffuse
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(diffuse[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(diffuse[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(diffuse[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                diffuse[0] = value.R / 255f;
                diffuse[1] = value.G / 255f;
                diffuse[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 反射光の色
        /// </summary>
        public System.Drawing.Color Specular
        {
            get
            {
                return System.Drawing.Color.FromArgb(
                    (int)Math.Round(specular[0] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(specular[1] * 255, 0, MidpointRounding.ToEven),
                    (int)Math.Round(specular[2] * 255, 0, MidpointRounding.ToEven)
                );
            }
            set
            {
                specular[0] = value.R / 255f;
                specular[1] = value.G / 255f;
                specular[2] = value.B / 255f;
            }
        }
        /// <summary>
        /// 光源の位置。Infinity_Light プロパティが true のとき方向として使われます。
        /// </summary>
        public Vertex Position
        {
            get { return new Vertex(position[0], position[1], position[2]); }
            set
            {
                position[0] = (float)value.X;
                position[1] = (float)value.Y;
                position[2] = (float)value.Z;
            }
        }
        /// <summary>
        /// スポットライトの向く方向
        /// </summary>
        public Vertex SpotDirection
        {
            get { return new Vertex(spotDirection[0], spotDirection[1], spotDirection[2]); }
            set
            {
                spotDirection[0] = (float)value.X;
                spotDirection[1] = (float)value.Y;
                spotDirection[2] = (float)value.Z;
            }
        }
        /// <summary>
        /// 中央と端での減衰度の差
        /// </summary>
        public float SpotExponent
        {
            get { return spotExponent; }
            set { spotExponent = value; }
        }
        /// <summary>
        /// スポットライトの角度。90以下又は180に設定。光源からのびる直線とスポットライトの中心線の間の最大角度
        /// </summary>
        public float SpotCutoff
        {
            set
            {
                if (value > 90)
                    spotCutoff = 180;
                else
                    spotCutoff = value;
            }
            get { return spotCutoff; }
        }
        /// <summary>
        /// 光源からの距離に関わらず光を均一に照らす
        /// </summary>
        public float ConstantAttenuation
        {
            get { return constantAttenuation; }
            set { constantAttenuation = value; }
        }
        /// <summary>
        /// 光源からの距離に比例して光を減衰させます
        /// </summary>
        public float LinearAttenuation
        {
            get { return linearAttenuation; }
            set { linearAttenuation = value; }
        }
        /// <summary>
        /// 光源からの距離の二乗で光を減衰させます
        /// </summary>
        public float QuadraticAttenuation
        {
            get { return quadraticAttenuation; }
            set { quadraticAttenuation = value; }
        }
        /// <summary>
        /// 光源が無限遠なら true そうでないなら false
        /// </summary>
        public bool InfinityLight
        {
            get { return infinityLight; }
            set
            {
                infinityLight = value;
                if (value)
                    position[3] = 0;
                else
                    position[3] = 1;
            }
        }
        #endregion

        #region メソッド
        public void SetLight(GLFlags light)
        {
            gl.Lightfv(light, GLFlags.GL_AMBIENT, ambient);
            gl.Lightfv(light, GLFlags.GL_DIFFUSE, diffuse);
            gl.Lightfv(light, GLFlags.GL_SPECULAR, specular);
            gl.Lightfv(light, GLFlags.GL_POSITION, position);
            gl.Lightfv(light, GLFlags.GL_SPOT_DIRECTION, spotDirection);
            gl.Lightf(light, GLFlags.GL_SPOT_EXPONENT, spotExponent);
            gl.Lightf(light, GLFlags.GL_SPOT_CUTOFF, spotCutoff);
            gl.Lightf(light, GLFlags.GL_CONSTANT_ATTENUATION, constantAttenuation);
            gl.Lightf(light, GLFlags.GL_LINEAR_ATTENUATION, linearAttenuation);
            gl.Lightf(light, GLFlags.GL_QUADRATIC_ATTENUATION, quadraticAttenuation);
        }
        #endregion
    }
    /// <summary>
    /// BITMAP structure
    /// </summary>
    public struct BITMAP
    {
        /// <summary>
        /// bitmap type. This member must be zero
        /// </summary>
        public int bmType;
        /// <summary>
        /// width, in pixels, of the bitmap
        /// </summary>
        public int bmWidth;
        /// <summary>
        /// height, in pixels, of the bitmap
        /// </summary>
        public int bmHeight;
        /// <summary>
        /// number of bytes in each scan line. 
        /// This value must be divisible by 2, because 
        /// Windows assumes that the bit values of a bitmap form words.
        /// </summary>
        public int bmWidthBytes;
        /// <summary>
        /// number of color planes
        /// </summary>
        public byte bmPlanes;
        private byte bmPlanesHigh;
        /// <summary>
        /// number of bits required to indicate the color of a pixel.
        /// </summary>
        public byte bmBitsPixel;
        private byte bmBitsPixelHigh;
        /// <summary>
        /// pointer to the location of the bit values for the bitmap
        /// </summary>
        public IntPtr bmBits;
    }
    
    /// <summary>
    /// This structure defines the coordinates of a color in the CIE XYZ space.
    /// </summary>
    public struct CIEXYZ
    {
        /// <summary>
        /// A fixed-point 2.30 value that specifies the x coordinates of a color in CIE XYZ space.
        /// </summary>
        public Int32 ciexyzX;
        /// <summary>
        /// A fixed-point 2.30 value that specifies the y coordinates of a color in CIE XYZ space.
        /// </summary>
        public Int32 ciexyzY;
        /// <summary>
        /// A fixed-point 2.30 value that specifies the z coordinates of a color in CIE XYZ space.
        /// </summary>
        public Int32 ciexyzZ;
    }

    /// <summary>
    /// estructure defines the three endpoints of the three color axes.
    /// </summary>
    public struct CIEXYZTRIPLE
    {
        /// <summary>
        /// CIEXYZ structure that defines the red endpoint of the color axis.
        /// </summary>
        public CIEXYZ ciexyzRed;
        /// <summary>
        /// CIEXYZ structure that defines the green endpoint of the color axis.
        /// </summary>
        public CIEXYZ ciexyzGreen;
        /// <summary>
        /// CIEXYZ structure that defines the blue endpoint of the color axis.
        /// </summary>
        public CIEXYZ ciexyzBlue;
    }
}
