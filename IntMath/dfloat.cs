/*
 * Holds decimal numbers as a long scaled by 10000, so four fractional digits are stored exactly
 * and all arithmetic and comparison is integer work on that raw value. Values come in from int,
 * long, float or text (parsed digit by digit in LoadFromString) and go out as int, long, float,
 * double or text. The operators work directly on the raw field: multiply and divide rescale by
 * 10000, and Sqrt relies on the integer search in SqrtLong. Round and ToString are the output-side
 * helpers.
 */
using System;

namespace IntMath{
    // 定点浮点数，为了平台一致性，跨平台就用这个吧

    public struct dfloat
    {
        /// <summary>
        /// Number of fractional decimal digits kept; ToString pads to it and LoadFromString
        /// truncates or pads to it.
        /// </summary>
        public const int tail_bucket_len = 4;
        public const long tail_bucket = 10000;
        public const float tail_bucket_float = 10000;
        /// <summary>
        /// Square root of tail_bucket. Sqrt uses it because sqrt(v*10000) equals sqrt(v)*100.
        /// </summary>
        public const long tail_bucket_sqrt = 100;
        public const float tail_bucket_float_scale = 0.0001f;
        public const double tail_bucket_double_scale = 0.0001;

        public const long raw_value_multiply_overflow_cordon = 9999 * tail_bucket;

        public static readonly dfloat zero = new dfloat(0, false);
        public static readonly dfloat ZERO = zero;
        public static readonly dfloat Zero = zero;

        /// <summary>
        /// Raw 2, that is 0.0002.
        /// </summary>
        public static readonly dfloat almostZero = new dfloat(2, false); // 容差

        public static readonly dfloat one = new dfloat(10000, false);
        public static readonly dfloat negativeOne = new dfloat(-10000, false);
        /// <summary>
        /// These text-built constants go through LoadFromString when the type initializes. A
        /// trailing 'f' is stripped, so "2.5f" becomes raw 25000.
        /// </summary>
        public static readonly dfloat f1000 = (dfloat)"1000";
        public static readonly dfloat f100 = (dfloat)"100";
        public static readonly dfloat f10 = (dfloat)"10";
        public static readonly dfloat f5 = (dfloat)"5f";
        public static readonly dfloat f4 = (dfloat)"4f";
        public static readonly dfloat f3 = (dfloat)"3f";
        public static readonly dfloat f2_5 = (dfloat)"2.5f";
        public static readonly dfloat f2 = (dfloat)"2f";
        public static readonly dfloat f1_5 = (dfloat)"1.5f";
        public static readonly dfloat f1 = new dfloat(10000, false);
        public static readonly dfloat f0 = zero;
        public static readonly dfloat f0_9 = new dfloat(9000, false);
        public static readonly dfloat f0_8 = new dfloat(8000, false);
        public static readonly dfloat f0_7 = new dfloat(7000, false);
        public static readonly dfloat f0_6 = new dfloat(6000, false);
        public static readonly dfloat f0_5 = new dfloat(5000, false);
        public static readonly dfloat f0_4 = new dfloat(4000, false);
        public static readonly dfloat f0_3 = new dfloat(3000, false);
        public static readonly dfloat f0_2 = new dfloat(2000, false);
        public static readonly dfloat f0_1 = new dfloat(1000, false);
        public static readonly dfloat f0_25 = new dfloat(2500, false);
        public static readonly dfloat f0_01 = new dfloat(100, false);
        public static readonly dfloat f0_001 = new dfloat(10, false);
        public static readonly dfloat f0_0001 = new dfloat(1, false);
        public static readonly dfloat tiny = new dfloat(10, false);
        /// <summary>
        /// Raw 300000000, that is 30000.
        /// </summary>
        public static readonly dfloat huge = new dfloat(300000000, false);

        // round 只用于最终输出的时候：舍去小数部分的4位后 进行四舍五入
        public static dfloat Round(dfloat v)
        {
            // Division truncates toward zero, so the sign is kept separately and the remainder is
            // made positive. This rounds half away from zero. For raw -25000: value -2, tail 5000,
            // result raw -30000 (-3). For raw 24999: value 2, tail 4999, result raw 20000.
            var minus = v.RawValue < 0;
            var value = v.RawValue / tail_bucket;
            var tail = v.RawValue % tail_bucket;
            if (tail < 0) tail = -tail;
            if (tail >= 5000)
            {
                if(minus) return new dfloat((value - 1) * tail_bucket, false);
                return new dfloat((value + 1) * tail_bucket, false);
            }
            return new dfloat(value * tail_bucket, false); 
        }

        // Here’s where the magic happens... More or less.
        public static implicit operator dfloat(string s) {
            return dfloat.Parse(s);
        }
        public static implicit operator dfloat(int v) {
            return new dfloat(v);
        }
        public static implicit operator dfloat(long v) {
            return new dfloat(v);
        }
        public static explicit operator dfloat(float v) {
            return new dfloat(v);
        }
        public static explicit operator int(dfloat v) {
            return v.ToInt();
        }
        public static explicit operator long(dfloat v) {
            return v.ToLong();
        }
        public static explicit operator float(dfloat v) {
            // Same result as ToFloat. It goes through float, so large raw values lose low digits.
            return v.RawValue * tail_bucket_float_scale;
        }
        public float ToFloat()
        {
            return (float)mValue * tail_bucket_float_scale;
        }
        public static explicit operator double(dfloat v)
        {
            return v.RawValue * tail_bucket_double_scale;
        }
        public double ToDouble()
        {
            return (double)mValue * tail_bucket_double_scale;
        }
        // constructors
        public dfloat(int n)
        {
            // Scales whole units into raw form, so 3 becomes raw 30000. The int multiplied by the
            // long constant is computed as a long.
            mValue = n * tail_bucket;
        }
        public dfloat(long n)
        {
            mValue = n * tail_bucket;
        }
        // DONT USE IT!!!， 不一定能转换成正确的值，只是整数部分正常
        public dfloat(double df)
        {
            // The double is narrowed to float before scaling, so it carries only float precision.
            // The cast to long then drops the rest of the fraction, truncating toward zero.
            mValue = (long)((float)df * (float)tail_bucket);
        }
        public dfloat(float f)
        {
            // The cast truncates toward zero, so any part below 0.0001 is dropped.
            mValue = (long)(f * (float)tail_bucket);
        }
        // 特异构造函数，直接设置raw_value值
        public dfloat(long raw_value, bool cut_tail) {
            mValue = raw_value;
        }

        public override string ToString() {
            // The sign is written separately so a value between -1 and 0 still prints with "-":
            // raw -500 gives v=0, vv=500 and the text "-0.05".
            var minus = mValue < 0;
            var v = Math.Abs(mValue / tail_bucket);
            var vv = Math.Abs(mValue % tail_bucket);
            var str_vv = vv.ToString();
            string tmpvv = "";
            // The fraction is left-padded to four digits, then trailing zeros are trimmed down to
            // at least one character. Raw 12500 gives "2500", which becomes "1.25". Raw 30000 has
            // vv=0 and prints "3.0".
            if (tmpvv.Length < tail_bucket_len && vv != 0)
            {
                for (int i = 0, len = tail_bucket_len - str_vv.Length; i < len; i++)
                {
                    tmpvv += "0";
                }
            }
            tmpvv += str_vv;
            if (tmpvv.Length > 1) {
                int tmp_cnt = 0;
                for (int i = tmpvv.Length - 1; i > 0; i--) {
                    if ('0' == tmpvv[i]) {
                        tmp_cnt++;
                    } else {
                        break;
                    }
                }
                if (tmp_cnt > 0) {
                    var tmpvv_len = tmpvv.Length;
                    tmpvv = tmpvv.Substring(0, tmpvv_len - tmp_cnt);
                }
            }
            if (minus)
                return "-" + v + "." + tmpvv;
            else
                return v + "." + tmpvv;
        }
        /// <summary>
        /// The format argument is ignored.
        /// </summary>
        public string ToString(string fromat) {
            return ToString();
        }
        // 如果成功，则进行保存，否则这个字段不修改 返回false
        public bool LoadFromString(string s) {
            // mValue is assigned only at the end, so an early false return leaves the field as it
            // was.
            if (string.IsNullOrEmpty(s)) return false;
            var minus = false;
            if ('-' == s[0])
            {
                minus = true;
                if (s.Length < 2) return false;
                s = s.Substring(1, s.Length -1);
            }
            if (s.Length > 0)
            {
                var end_index = s.Length;
                if (s[end_index - 1] == 'f' || s[end_index - 1] == 'F')
                    s = s.Substring(0, s.Length - 1);
            }
            long hp = 0;
            long lp = 0;
            // Only an exact two-part split is read as whole.fraction. With more than one '.', only
            // the text before the first dot is used. An empty whole part counts as 0, so "-.5"
            // gives raw -5000.
            var strs = s.Split(new[] { '.' });
            if (strs.Length == 2)
            {
                var hp_str = strs[0];
                var lp_str = strs[1];
                // Digits beyond the fourth are cut without rounding: "0.12345" gives lp 1234.
                // Shorter fractions are right-padded, so ".5" gives lp 5000.
                if (lp_str.Length > tail_bucket_len) {
                    lp_str = lp_str.Substring(0, tail_bucket_len);
                }
                if (lp_str.Length < tail_bucket_len) { 
                    var less = tail_bucket_len - lp_str.Length;
                    if (1 == less) lp_str = lp_str + "0";
                    else if (2 == less) lp_str = lp_str + "00";
                    else if (3 == less) lp_str = lp_str + "000";
                    else if (4 == less) lp_str = lp_str + "0000";
                    else {
                        for (int i = 0; i < less; i++)
                        {
                            lp_str = lp_str + "0";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(hp_str))
                    hp = long.Parse(hp_str);
                if (!string.IsNullOrEmpty(lp_str))
                    lp = long.Parse(lp_str);
            }
            else
            {
                var hp_str = strs[0];
                if (!string.IsNullOrEmpty(hp_str))
                    hp = long.Parse(hp_str);
            }
            mValue = hp * tail_bucket + lp;
            if (minus) mValue *= -1;
            return true;

        }
        // 从字符串转换，没值就返回0
        public static dfloat Parse(string s) {
            // Starts from raw 0, so null or empty text gives zero.
            var tmp = new dfloat();
            tmp.LoadFromString(s);
            return tmp;
        }

        public int ToInt() {
            // Integer division truncates toward zero: raw -15000 gives -1.
            return (int)(mValue / tail_bucket);
        }
        public long ToLong() {
            return mValue / tail_bucket;
        }

        // some useful conversions
        public long RawValue
        {
            get
            {
                return mValue;
            }
        }

        // +, -, *, /
        public static dfloat operator -(dfloat a) {
            dfloat result;
            result.mValue = -a.mValue;
            return result;
        }
        public static dfloat operator +(dfloat a, dfloat b) {
            dfloat result;
            result.mValue = a.mValue + b.mValue;
            return result;
        }
        public static dfloat operator -(dfloat a, dfloat b) {
            dfloat result;
            result.mValue = a.mValue - b.mValue;
            return result;
        }
        /// <summary>
        /// The raw product has a scale of 10000², so it is divided once by 10000. For 1.5*2:
        /// 15000*20000/10000 = 30000. The intermediate product must fit in a long.
        /// </summary>
        public static dfloat operator *(dfloat a, dfloat b) {
            dfloat result;
            result.mValue = a.mValue * b.mValue / tail_bucket;
            return result;
        }
        public static dfloat operator /(dfloat a, dfloat b)
        {
            dfloat result;
            // The dividend is scaled up first so the quotient keeps four fractional digits. For
            // 1/4: 10000*10000/40000 = 2500. A zero divisor raises the language's divide-by-zero
            // exception for long.
            result.mValue = a.mValue * tail_bucket / b.mValue;
            return result;
        }

        // <, >, <=, >=, ==, != operators
        public static bool operator !=(dfloat a, dfloat b) {
            return !(a.mValue == b.mValue);
        }
        public static bool operator ==(dfloat a, dfloat b) {
            return a.mValue == b.mValue;
        }
        public static bool operator >(dfloat a, dfloat b) {
            return a.mValue > b.mValue;
        }
        public static bool operator <(dfloat a, dfloat b) {
            return a.mValue < b.mValue;
        }
        public static bool operator >=(dfloat a, dfloat b) {
            return a.mValue >= b.mValue;
        }
        public static bool operator <=(dfloat a, dfloat b) {
            return a.mValue <= b.mValue;
        }

        // (个位)向下兼容处理的整数开根号
        public dfloat Sqrt() // 开方
        {
            // Takes the integer root of the raw value, then multiplies by 100 to restore the
            // scale. For 2.25: SqrtLong(22500) = 150, giving raw 15000 (1.5). Results therefore
            // move in steps of 0.01. It changes this value in place and returns a copy.
            long tmp_value = dfloat.SqrtLong(mValue);
            tmp_value = tmp_value * dfloat.tail_bucket_sqrt;
            mValue = tmp_value;
            return this;
        }

        // 整数开平方，迭代二分查找(取整数平方根)
        public static long SqrtLong(long x)
        {
            // Inputs of 1 or less are returned unchanged. Otherwise a candidate low, starting at
            // x/2, is compared with x/low, and the search narrows between low and high until it
            // stops moving.
            long v = 0;
            long low = x >> 1;//移位运算，右移1位，(除2的商)
            long high = x;
            long last = 0;
            long next;
            if (x <= 1) { next = x; }
            else for (;;)
                {
                    v = x / low;
                    // low is too small while low < x/low, or when they are equal but low does not
                    // divide x evenly. Traced for x=3: low=1 moves up to 2, then the else-if
                    // branch finds low==high and returns 1. For x=4: low=2 divides evenly and is
                    // returned directly.
                    if (low < v || (low == v && x % low != 0))
                    {
                        last = low;
                        low = low + ((high - last) >> 1);//(右移1位 加高低值相加的商)
                        if (low == last)
                        {
                            next = low;
                            break;
                        }
                    }
                    else if (low > v)
                    {
                        high = low;
                        low = low - ((high - last) >> 1);//(右移1位 减高低相减所得的商)
                        if (low == high)
                        {
                            next = low - 1;
                            break;
                        }
                    }
                    else { next = low; break; }
                }
            return next;
        }

        // data
        long mValue;
    };
}
