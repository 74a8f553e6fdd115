/*
 * Holds two dfloat components and gives them component-wise arithmetic, exact equality, a
 * comma-separated text form, Euclidean distance and normalization. ToString writes "x,y" and Parse
 * reads the same layout back through dfloat.LoadFromString. Normalize builds on Distance: it takes
 * the length as the distance to zero, computed with DMath.Sqrt, and scales both components by the
 * reciprocal of that length, so the static overload and the instance overload share one code path.
 */
using System;

namespace IntMath
{
    /// <summary>
    /// DVector2，2维整数矢量
    /// </summary>
    public struct DVector2
    {
        //---------- Fields ----------
        public dfloat x;                    //整数x轴坐标
        public dfloat y;                    //整数y轴坐标

        // Shortcuts for vector math.
        public static readonly DVector2 zero = new DVector2(dfloat.zero, dfloat.zero);            //DVector2(0,0)
        public static readonly DVector2 one = new DVector2(dfloat.one, dfloat.one);

        //---------- Constructor ----------

        public DVector2(dfloat _x, dfloat _y)
        {
            this.x = _x;
            this.y = _y;
        }

        //---------- Funcs ----------
        public void Set(dfloat _x, dfloat _y) {
            x = _x; y = _y;
        }

        public override string ToString()
        {
            return x.ToString() + "," + y.ToString();
        }

        public static DVector2 Parse(string s)
        {
            // Splits on every comma. Parts after the second are ignored. An empty first or second
            // part leaves that component at its default, so "5," loads only x.
            string[] a = s.Split(',');
            // A string with no comma yields zero rather than a partial vector.
            if (a.Length < 2) return DVector2.zero;
            DVector2 vec = new DVector2();
            if (!string.IsNullOrEmpty(a[0]))
                vec.x.LoadFromString(a[0]);
            if (!string.IsNullOrEmpty(a[1]))
                vec.y.LoadFromString(a[1]);
            return vec;
        }

        /// <summary>
        /// 按索引取出x或者y
        /// </summary>
        public dfloat this[int index] {
            get {
                // Any other index, including negative ones, returns zero instead of throwing.
                if (0 == index) return x;
                else if (1 == index) return y;
                else return dfloat.zero;
            }
        }

        //---------- Operators ----------

        /// <summary>
        /// 取反
        /// </summary>
        public static DVector2 operator -(DVector2 a)
        {
            // Negates by multiplying each component by negativeOne.
            return new DVector2(a.x * dfloat.negativeOne, a.y * dfloat.negativeOne);
        }

        /// <summary>
        /// 相加
        /// </summary>
        public static DVector2 operator +(DVector2 a, DVector2 b)
        {
            return new DVector2(a.x + b.x, a.y + b.y);
        }

        /// <summary>
        /// 相减
        /// </summary>
        public static DVector2 operator -(DVector2 a, DVector2 b)
        {
            return new DVector2(a.x - b.x, a.y - b.y);
        }

        /// <summary>
        /// 拉伸
        /// </summary>
        public static DVector2 operator *(DVector2 a, dfloat d)
        {
            return new DVector2(a.x * d, a.y * d);
        }

        /// <summary>
        /// 缩减
        /// </summary>
        public static DVector2 operator /(DVector2 a, dfloat d)
        {
            return new DVector2(a.x / d, a.y / d);
        }

        /// <summary>
        /// 重载==
        /// </summary>
        public static bool operator ==(DVector2 a, DVector2 b)
        {
            // Compares both components with dfloat's own ==, so equality is exact with no
            // tolerance.
            if (a.x == b.x && a.y == b.y) return true;
            return false;
        }

        /// <summary>
        /// 重载！=
        /// </summary>
        public static bool operator !=(DVector2 a, DVector2 b)
        {
            if (a.x == b.x && a.y == b.y) return false;
            return true;
        }

        /// <summary>
        /// 2维坐标系算距离
        /// </summary>
        public static dfloat Distance(DVector2 a, DVector2 b)
        {
            dfloat dx = a.x - b.x;
            dfloat dy = a.y - b.y;
            // Sums the squared differences before taking the root. For example, a=(3,4) and
            // b=(0,0) give dx=3 and dy=4, then the root of 25.
            return DMath.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 单位化矢量，返回值为归一化矢量
        /// </summary>
        public static DVector2 Normalize(DVector2 value)
        {
            // value is a copy of the caller's struct. The instance Normalize changes only this
            // copy, and the argument stays as it was.
            value.Normalize();
            return value;
        }

        /// <summary>
        /// 单位化矢量，直接更改自身值
        /// </summary>
        public void Normalize()
        {
            dfloat distance = Distance(this, DVector2.zero);
            // Leaves a vector whose length is at or below almostZero unchanged. This avoids
            // dividing by zero, and a zero vector stays zero.
            if (distance <= dfloat.almostZero)
            {
                return;
            }

            // Computes the reciprocal once and multiplies both components by it. For example,
            // (3,4) has length 5, num 1/5, and gives (0.6,0.8) within dfloat precision.
            dfloat num = dfloat.one / distance;
            x *= num;
            y *= num;
        }
    }
}
