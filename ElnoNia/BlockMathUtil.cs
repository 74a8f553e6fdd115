using System;
using System.Collections.Generic;

using UnityEngine;
using VectorI2 = UnityEngine.Vector2Int;

using CyroZa;
using IntMath;


namespace ElnoNia
{
    public class BlockMathUtil
    {
        private static ListEx<uint> mTempMask = new ListEx<uint>();

        /// <summary>
        /// Rounds half away from zero. For example, 0.5 gives 1 and -0.5 gives -1.
        /// </summary>
        public static int Round(dfloat f)
        {
            if (f >= dfloat.zero)
                return (int)(f + dfloat.f0_5);
            else
                return (int)(f - dfloat.f0_5);
        }

        public static int GetGrid(ListEx<int> board, VectorI2 size, int x, int y, int default_value = -1)
        {
            if(size.x <= 0 || size.y <= 0)
            {
                return default_value;
            }

            int k = y * size.x + x;
            if (x >= 0 && x < size.x && k >= 0 && k < board.Count)
                return board[k];
            else
                return default_value;
        }

        //左手坐标系中：逆时针旋转
        public static DVector2 RotateDirLeftHand(DVector2 dir, dfloat yaw_delta)
        {
            // The sign is flipped so that a positive delta turns counterclockwise in the
            // left-handed frame.
            yaw_delta *= dfloat.negativeOne;

            dfloat x = (dir.x - dfloat.zero) * DMath.Cos(yaw_delta) - (dir.y - dfloat.zero) * DMath.Sin(yaw_delta);
            dfloat y = (dir.x - dfloat.zero) * DMath.Sin(yaw_delta) + (dir.y - dfloat.zero) * DMath.Cos(yaw_delta);
            return new DVector2(x, y);
        }

        public static DVector2 NormalizeDVector2(DVector2 d)
        {
            DVector2 v = DVector2.Normalize(d);
            return v;
        }

        #region List to string

        public static string ListToString<T>(ListEx<T> _list, string sep = ",")
        {
            string str = "";
            for (int i = 0; i < _list.Count;++i )
            {
                if (i > 0)
                    str += sep;

                str += _list[i].ToString();
            }
            return str;
        }
        #endregion

        #region mask rotate
        //left-hand coordinary rotate CounterClockwise
        public static int RotateBlockMask(ListEx<uint> board, VectorI2 size, VectorI2 local_center, bool plus_dir = true)
        {
            mTempMask.Clear();
            mTempMask.AddRange(board);

            DVector2 v = new DVector2((dfloat)0, (dfloat)0);
            dfloat angle_delta = DMath.pi_half;
            if (!plus_dir) angle_delta *= dfloat.negativeOne;

            try
            {
                //根据local center 位置算出偏移
                for (int i = 0; i < size.y; ++i)
                {
                    for (int j = 0; j < size.x; ++j)
                    {
                        int ori_index = i * size.x + j;

                        v.x = (dfloat)(j - local_center.x);
                        v.y = (dfloat)(i - local_center.y);
                        DVector2 v1 = RotateDirLeftHand(v, angle_delta);

                        //将偏移转换为新坐标
                        int new_x = local_center.x + Round(v1.x);
                        int new_y = local_center.y + Round(v1.y);

                        // Rounding removes the small error in the fixed-point trig, so for example
                        // 0.9999 becomes 1.
                        int new_index = new_y * size.x + new_x;
                        if (new_x >= 0 && new_x < size.x && new_index >= 0 && new_index < board.Count)
                            board[new_index] = mTempMask[ori_index];
                        else
                            LogHelper.ErrorFormat("Exp893002 Invalid index !  new pos {0}, {1}. Index {2}.", new_x, new_y, new_index);
                    }
                }   
            }
            catch (Exception)
            {
                return 9005;
            }

            return 0;
        }
        #endregion
    }
}
