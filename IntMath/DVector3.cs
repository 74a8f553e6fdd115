/*
 * Holds a three-component vector of dfloat values, with arithmetic operators, comparisons, text
 * parsing and geometric helpers. Length, distance and normalization all go through Distance, which
 * takes DMath.Sqrt of the summed squared differences. Angle builds on Dot and magnitude and scales
 * the DMath.Acos result by DEGREE_PER_RADIAN.
 */
using System;

namespace IntMath
{
	/// <summary>
	/// Represents a 3D vector using dfloat components
	/// </summary>
	public struct DVector3
	{
		#region Vector Members
		/// <summary>
		/// The x coordinate of the vector
		/// </summary>
		public dfloat x;

		/// <summary>
		/// The y coordinate of the vector
		/// </summary>
		public dfloat y;

		/// <summary>
		/// The z coordinate of the vector
		/// </summary>
		public dfloat z;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Creates a new instance of DVector3.
		/// </summary>
		/// <param name="_x">The x-component of the vector.</param>
		/// <param name="_y">The y-component of the vector.</param>
		/// <param name="_z">The z-component of the vector.</param>
		public DVector3(dfloat _x, dfloat _y, dfloat _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		/// <summary>
		/// Mutates this instance. Because DVector3 is a struct, calling it on a copy, such as a
		/// method's return value, leaves the source unchanged.
		/// </summary>
		public void Set(dfloat _x, dfloat _y, dfloat _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public override string ToString ()
		{
			// Joins the components with commas, the same separator that the one-argument Parse
			// splits on.
			return x.ToString () + "," + y.ToString()+","+z.ToString();
		}

		public static readonly DVector3 zero = new DVector3((dfloat)0, (dfloat)0,(dfloat)0);
		public static readonly DVector3 one = new DVector3((dfloat)1, (dfloat)1,(dfloat)1);
		public static readonly DVector3 down = new DVector3((dfloat)0, (dfloat)(-1),(dfloat)0);
		public static readonly DVector3 up = new DVector3((dfloat)0, (dfloat)1,(dfloat)0);
		public static readonly DVector3 back = new DVector3((dfloat)0, (dfloat)0, (dfloat)(-1));
		public static readonly DVector3 forward = new DVector3 ((dfloat)0, (dfloat)0, (dfloat)1);
		public static readonly DVector3 left= new DVector3 ((dfloat)(-1), (dfloat)0, (dfloat)0);
		public static readonly DVector3 right = new DVector3 ((dfloat)1, (dfloat)0, (dfloat)0);


		public static DVector3 Parse (string s)
		{
			return Parse (s, ',');
		}

		public static DVector3 Parse (string s,char separator)
		{
			// A null s throws NullReferenceException here.
			string[] a = s.Split (new char[]{ separator });
			// Fewer than three parts returns zero, so "1,2" gives zero. Parts after the third are
			// ignored, so "1,2,3,4" reads only 1, 2 and 3.
			if (a.Length < 3)
				return zero;
			else {
				DVector3 value;
				value = new DVector3();
				// An empty field leaves that component at the default dfloat value, so ",5," sets
				// only y.
				if (!string.IsNullOrEmpty (a [0]))
					value.x.LoadFromString( a [0]);
				if (!string.IsNullOrEmpty (a [1]))
					value.y.LoadFromString( a [1]);
				if (!string.IsNullOrEmpty (a [2]))
					value.z.LoadFromString( a [2]);
				return value;
			}
		}
		#endregion
		
		#region Operator Overloads
		public static DVector3 operator -(DVector3 a)
		{
			return new DVector3(a.x * dfloat.negativeOne, a.y * dfloat.negativeOne, a.z * dfloat.negativeOne);
		}
		
		public static DVector3 operator +(DVector3 a, DVector3 b)
		{
			return new DVector3(a.x + b.x, a.y + b.y,a.z +b.z);
		}
		
		public static DVector3 operator -(DVector3 a, DVector3 b)
		{
			return new DVector3(a.x - b.x, a.y - b.y,a.z -b.z);
		}
		
		public static DVector3 operator *(DVector3 a, dfloat d)
		{
			return new DVector3(a.x * d, a.y * d, a.z *d);
		}
		
		public static DVector3 operator /(DVector3 a, dfloat d)
		{
			return new DVector3(a.x / d, a.y / d, a.z/d);
		}
		
		public static bool operator ==(DVector3 a, DVector3 b)
		{
			// Return true if the fields match:
			if (a.x == b.x && a.y == b.y && a.z == b.z) return true;
			return false;
		}
		
		public static bool operator !=(DVector3 a, DVector3 b)
		{
			if (a.x == b.x && a.y == b.y && a.z == b.z) return false;
			return true;
		}
		public dfloat this[int index]
		{
			get
			{
				// Any index outside 0 to 2 returns dfloat.zero instead of throwing. There is no
				// setter, so components cannot be assigned by index.
				if (index == 0)
					return x;
				else if (1 == index)
					return y;
				else if (2 == index)
					return z;
				return dfloat.zero;
			}
		}

		public dfloat sqrMagnitude {
			get {
				// Skips the square root. For example, (1,2,2) gives 9.
				return x * x + y * y +z*z;
			}
		}
		public static dfloat Angle(DVector3 v,DVector3 w)
		{
			dfloat dot = Dot(v,w);
			dfloat md = v.magnitude * w.magnitude;
			// A zero-length input gives an angle of zero instead of dividing by zero.
			if (md <= dfloat.zero)
			{
				return dfloat.zero;
			}
			else
			{
				dfloat f = DMath.Acos(dot/md);
				return f * DMath.DEGREE_PER_RADIAN;
			}
		}
		
		public static DVector3 Cross(DVector3 lhs,DVector3 rhs)
		{
			// Right-handed component formula. Cross(right, up) gives (0*0-0*1, 0*0-1*0, 1*1-0*0) =
			// (0,0,1), which is forward.
			return new DVector3(lhs.y * rhs.z -lhs.z*rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x*rhs.y-lhs.y * rhs.x);
		}
		
		public static dfloat Dot(DVector3 a,DVector3 b)
		{
			return a.x*b.x + a.y*b.y + a.z*b.z;
		}
		
		public static dfloat Distance(DVector3 a,DVector3 b)
		{
			dfloat dx = a.x - b.x;
			dfloat dy = a.y - b.y;
			dfloat dz = a.z - b.z;
			return DMath.Sqrt(dx * dx + dy * dy+dz*dz);
		}
		
		public static DVector3 Lerp(DVector3 from,DVector3 to,dfloat t)
		{
			// t is not clamped, so t above 1 extrapolates past to. With from zero, to (2,4,6) and
			// t of one half, the result is (1,2,3).
			dfloat d1 =  (to.x - from.x )* t;
			dfloat d2 = (to.y - from.y) * t; 
			dfloat d3 = (to.z - from.z) * t;
			return new DVector3(from.x+d1,from.y+d2,from.z+d3);
		}

		public dfloat magnitude
		{
			get
			{
				return DVector3.Distance(this,DVector3.zero);
			}
		}
		
		public static DVector3 Normalize(DVector3 value)
		{
			// value is a by-value copy, so the caller's vector is not modified.
			value.Normalize();
			return value;
		}
		
		public void Normalize()
		{
			dfloat kEpsilon = dfloat.almostZero;
			dfloat mag = DVector3.Distance(this, DVector3.zero);
			// Lengths at or below almostZero return early and leave the vector unchanged, which
			// avoids dividing by a zero length.
			if (mag <= kEpsilon)
				return;
			// Takes one reciprocal and then three multiplies. For (3,0,4), mag is 5, invmag is
			// 0.2, and the result is (0.6,0,0.8).
			dfloat invmag = dfloat.one/mag;
			x *= invmag;
			y *= invmag;
			z *= invmag;
		}
		#endregion
		
	}
}
