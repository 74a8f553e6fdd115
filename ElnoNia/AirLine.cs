/*
 * Builds and picks flight paths for units on a game board. Each AirLine is a numbered polyline of
 * fixed-point DVector3 points. A path is filled either as a two-point segment or by sampling a
 * cubic Bezier (BezierDF) and mirroring the samples about the x of the last sample.
 * GenerateLeftAirLinesForGameBoard builds candidate paths from GlobalCfg values, and GetMirror
 * makes x-mirrored copies with negated numbers. The selection helpers then draw from the board's
 * two path groups (gba.mAirLineGroup) with the board's random generator, either by cooldown
 * (UseCDMS) or from a ';'- and ','-separated list of path numbers. Static scratch lists and the
 * last chosen list string are shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IntMath;
using CyroZa;

namespace ElnoNia
{
    /// <summary>
    /// A path is identified by Num and its point list, and UseCDMS decides whether
    /// SelectRandomPathForUnit may pick it.
    /// </summary>
    public class AirLine
    {
        public AirLine(int num)
        {
            Num = num;
        }

        public int Num
        {
            get;
            private set;
        }

        /// <summary>
        /// Produces "Num:  p0,  p1,  " with a separator after every point, including the last; an
        /// empty path yields only "Num:  ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder b = new StringBuilder();
            b.Append(Num);
            b.Append(":  ");
            for (int i = 0; i < ptList.Count; ++i)
            {
                b.Append(ptList[i].ToString() + ",  ");
            }
            return b.ToString();
        }

        /// <summary>
        /// Component-wise conversion from the fixed-point DVector3 to UnityEngine.Vector3;
        /// ToDVector3 below converts the other way.
        /// </summary>
        public static UnityEngine.Vector3 ToVector3(DVector3 dv3)
        {
            return new UnityEngine.Vector3(dv3.x.ToFloat(), dv3.y.ToFloat(), dv3.z.ToFloat());
        }

        public static DVector3 ToDVector3(UnityEngine.Vector3 fv3)
        {
            return new DVector3((dfloat)fv3.x, (dfloat)fv3.y, (dfloat)fv3.z);
        }

        /// <summary>
        /// Only paths with a value of zero or less are eligible in SelectRandomPathForUnit; nothing
        /// in this class counts it down.
        /// </summary>
        public long UseCDMS = 0;//上路冷却时间

        private List<DVector3> mPtList = new List<DVector3>();

        /// <summary>
        /// Returns the live list rather than a copy, so GetMirror and callers add points to it
        /// directly.
        /// </summary>
        public List<DVector3> ptList
        {
            get
            {
                return mPtList;
            }
        }

        /// <summary>
        /// Replaces any existing points with exactly two: start, then either end or, with
        /// take_half, the midpoint of start and end (start x 0 and end x 10 give x 5).
        /// </summary>
        public void InitbyLine(DVector3 start, DVector3 end, bool take_half= false)
        {
            mPtList.Clear();
            mPtList.Add(start);
            if (take_half)
                mPtList.Add((start + end) * dfloat.f0_5);
            else
                mPtList.Add(end);
        }

        public void InitbyBessel(DVector3 v0, DVector3 v1, DVector3 v2, DVector3 v3, bool take_half=false)
        {
            mPtList.Clear();
            BezierDF bez = new BezierDF(v0, v1, v2, v3);
            // This is the sample step in curve time. With cNodeCount 25 the samples run from t = 0
            // to t = 24 × 0.02 = 0.48, so they cover only the first half of the curve.
            dfloat dy = (dfloat)"0.02";
            for (int i = 0; i < cNodeCount; ++i)
            {
                dfloat lerp = (dfloat)i * dy;
                mPtList.Add(bez.GetPointAtTime(lerp));
            }

            // The last sample lies nearest the middle of the curve and becomes the vertical mirror
            // axis.
            dfloat mid_x = mPtList[cNodeCount - 1].x;
            // Without take_half, samples 23 down to 0 are reflected across mid_x and appended,
            // giving 25 + 24 = 49 points. The far end is therefore the start reflected, not v3
            // itself.
            if (!take_half)
            {
                for (int i = 1; i < cNodeCount; ++i)
                {
                    DVector3 old = mPtList[cNodeCount - 1 - i];
                    DVector3 old_mirror = MirrorPointOnXDir(old, mid_x);
                    mPtList.Add(old_mirror);
                }
            }
        }

        /// <summary>
        /// Returns the element at Count / 2: index 24 of a 49-point Bezier path (the mirror axis),
        /// index 12 of a 25-point half path, or index 1 of a two-point line. An empty path gives
        /// the zero vector.
        /// </summary>
        public DVector3 midPoint
        {
            get
            {
                if (!(mPtList.Count > 0))
                    return DVector3.zero;

                DVector3 res = mPtList[mPtList.Count / 2];
                return res;
            }
        }

        /// <summary>
        /// True when the middle point lies below the first point in y; false for an empty path.
        /// </summary>
        public bool IsDownward()
        {
            if (!(mPtList.Count > 0))
                return false;
            
            DVector3 first = mPtList[0];
            return mPtList[mPtList.Count / 2].y < first.y;
        }

        /// <summary>
        /// Flips every point vertically about the first point's y, so the first point stays put;
        /// with a first y of 4, a point at y 1 moves to y 7.
        /// </summary>
        public void ReverseOnY()
        {
            DVector3 first = mPtList[0];
            for (int i = 0; i < mPtList.Count; ++i)
            {
                DVector3 old = mPtList[i];
                mPtList[i] = MirrorPointOnYDir(old, first.y);
            }
        }

        /// <summary>
        /// Treats the path as level when its first and last y differ by less than 0.1.
        /// </summary>
        public bool IsMirrorOnHorizontal()
        {
            if (DMath.Abs(mPtList[0].y - mPtList[mPtList.Count - 1].y) < dfloat.f0_1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reflects x across center_x as 2 × center_x − x and keeps y and z, so x 3 around 5
        /// becomes 7. MirrorPointOnYDir applies the same rule to y.
        /// </summary>
        public static DVector3 MirrorPointOnXDir(DVector3 src, dfloat center_x)
        {
            dfloat f = src.x - center_x;
            dfloat fmirror = -f + center_x;
            return new DVector3(fmirror, src.y, src.z);
        }

        public static DVector3 MirrorPointOnYDir(DVector3 src, dfloat center_y)
        {
            dfloat f = src.y - center_y;
            dfloat fmirror = -f + center_y;
            return new DVector3(src.x, fmirror, src.z);
        }

        /// <summary>
        /// Builds a new path numbered -src.Num whose points are the points of src reflected across
        /// center_x and then shifted by add_offset. src is not modified, and the new path's UseCDMS
        /// starts at 0.
        /// </summary>
        public static AirLine GetMirror(AirLine src, dfloat center_x, DVector3 add_offset)
        {
            AirLine al = new AirLine(-src.Num);
            for (int i = 0; i < src.ptList.Count; ++i)
            {
                al.ptList.Add(MirrorPointOnXDir(src.ptList[i], center_x) + add_offset);
            }
            return al;
        }

        /// <summary>
        /// Builds candidate paths that start on the left edge (bl_pos.x) at point_count heights
        /// with branch_count dips each. It first makes full-width mirrored curves, then half curves
        /// spanning double the width.
        /// </summary>
        public static List<AirLine> GenerateLeftAirLinesForGameBoard(DVector3 bl_pos, DVector3 tr_pos)
        {
            int point_count = LogicSingleton<GlobalCfg>.Inst.AirLine_LaunchPointCount;
            int branch_count = LogicSingleton<GlobalCfg>.Inst.AirLine_LaunchPointBranchCount;
            dfloat miniy = LogicSingleton<GlobalCfg>.Inst.AirLine_MiniBranchStepY;
            List<AirLine> laDown = new List<AirLine>();
            dfloat egWidth = tr_pos.x - bl_pos.x;
            dfloat egHeight = tr_pos.y - bl_pos.y;
            dfloat x1Scale = LogicSingleton<GlobalCfg>.Inst.AirLine_Bessel_x1_scale;
            dfloat x2Scale = LogicSingleton<GlobalCfg>.Inst.AirLine_Bessel_x2_scale;
            dfloat yMinL = bl_pos.y + egHeight * LogicSingleton<GlobalCfg>.Inst.AirLine_Launch_YMiniScale;
            dfloat yMaxL = bl_pos.y + egHeight * LogicSingleton<GlobalCfg>.Inst.AirLine_Launch_YMaxScale;
            dfloat ox = LogicSingleton<GlobalCfg>.Inst.AirLine_BesselNodeOffsetX;
            dfloat oy = LogicSingleton<GlobalCfg>.Inst.AirLine_BesselNodeOffsetY;
            dfloat sx = LogicSingleton<GlobalCfg>.Inst.AirLine_BesselNodeScaleX;
            dfloat sy = LogicSingleton<GlobalCfg>.Inst.AirLine_BesselNodeScaleY;

            // Launch heights are evenly spaced: start i sits at yMinL + (i + 1) × ystepL, so the
            // first is one step above yMinL and the last reaches yMaxL. For example, yMinL 0,
            // yMaxL 8 and point_count 4 give starts at 2, 4, 6 and 8.
            dfloat ystepL = (yMaxL - yMinL) / point_count;

            DVector3 offsetAll = new DVector3(ox, oy, 0);

            //上路
            int index = 0;
            for (int i = 0; i < point_count; ++i)
            {
                dfloat sx1 = bl_pos.x;
                dfloat sy1 = yMinL + (i + 1) * ystepL;

                DVector3 start = new DVector3(sx1, sy1, 0);
                for (int j = 0; j < branch_count; ++j)
                {
                    // Branch j lowers both inner control points by miniy × (j + 1) below the start
                    // height.
                    dfloat dy = -miniy * (j + 1);
                    // index rises for every candidate, including ones rejected below, so the
                    // numbers of kept paths can have gaps.
                    AirLine al = new AirLine(++index);
                    dfloat width = egWidth * 1;

                    // Control points are scaled by sx and sy, then shifted by offsetAll. The end
                    // point bv3 keeps the start height and lies one width to the right.
                    DVector3 bv0 = offsetAll + new DVector3(sx * start.x, sy * start.y, 0);
                    DVector3 bv1 = offsetAll + new DVector3(sx * (start.x + width * x1Scale), sy * (start.y + dy), 0);
                    DVector3 bv2 = offsetAll + new DVector3(sx * (start.x + width * x2Scale), sy * (start.y + dy), 0);
                    DVector3 bv3 = offsetAll + new DVector3(sx * (start.x + width), sy * start.y, 0);
                    
                    bool take_half = false;
                    // A dip smaller than 0.2 counts as flat and is built as a straight segment
                    // instead of a curve.
                    if (DMath.Abs(dy) < dfloat.f0_2)
                    {
                        al.InitbyLine(bv0, bv3, take_half);
                    }
                    else
                    {
                        al.InitbyBessel(bv0, bv1, bv2, bv3, take_half);
                    }

                    // A path is kept only when its middle point is below its start yet above
                    // yMinL. The check compares the scaled, offset points with the unscaled yMinL.
                    if (al.IsDownward())
                    {
                        if (al.midPoint.y > yMinL)
                        {
                            laDown.Add(al);
                        }
                    }
                }

                for (int j = 0; j < branch_count; ++j)
                {
                    dfloat dy = -miniy * (j + 1);
                    AirLine al = new AirLine(++index);
                    // The second pass doubles the width and keeps only the first half. Each path
                    // therefore stops at the t = 0.48 sample, or at the segment midpoint for a
                    // straight line, of a span twice the board width.
                    dfloat width = egWidth * 2;
                    
                    DVector3 bv0 = offsetAll + new DVector3(sx * start.x, sy * start.y, 0);
                    DVector3 bv1 = offsetAll + new DVector3(sx * (start.x + width * x1Scale), sy * (start.y + dy), 0);
                    DVector3 bv2 = offsetAll + new DVector3(sx * (start.x + width * x2Scale), sy * (start.y + dy), 0);
                    DVector3 bv3 = offsetAll + new DVector3(sx * (start.x + width), sy * start.y, 0);

                    bool take_half = true;
                    if (DMath.Abs(dy) < dfloat.f0_2)
                    {
                        al.InitbyLine(bv0, bv3, take_half);
                    }
                    else
                    {
                        al.InitbyBessel(bv0, bv1, bv2, bv3, take_half);
                    }

                    if (al.IsDownward())
                    {
                        if (al.midPoint.y > yMinL)
                        {
                            laDown.Add(al);
                        }
                    }
                }
            }

            return laDown;
        }

        /// <summary>
        /// Picks a random grid point inside a configured sub-rectangle of the enemy rectangle, then
        /// pushes it away from the origin by unit_hit_radius. A radius of zero or less is replaced
        /// by 0.5.
        /// </summary>
        public static DVector3 GenerateOnePointInsideBattlefield(CmpSceneBase sb, dfloat unit_hit_radius)
        {
            CmpGameBoardAirBattle gba = sb.board;

            #region 战场射击区域
            //根据vs坐标，求战场射击区域
            if (unit_hit_radius <= dfloat.zero)
                unit_hit_radius = dfloat.f0_5;

            DVector2 enemyRectBL = sb.board.enemyRect.BottomLeft;
            DVector2 enemyRectTR = sb.board.enemyRect.TopRight;
            dfloat fEnemyWidth = sb.board.enemyRect.Width ;
            dfloat fEnemyHeight = sb.board.enemyRect.Height;
            dfloat x1Scale = LogicSingleton<GlobalCfg>.Inst.AirLine_Bessel_x1_scale;
            dfloat x2Scale = LogicSingleton<GlobalCfg>.Inst.AirLine_Bessel_x2_scale;

            #endregion

            DVector2 vTempPos;
            dfloat x = 0;
            dfloat y = 0;

            dfloat yMini = enemyRectBL.y + fEnemyHeight * LogicSingleton<GlobalCfg>.Inst.EnemyRect_YMiniScale;
            dfloat yMax = enemyRectBL.y + fEnemyHeight * LogicSingleton<GlobalCfg>.Inst.EnemyRect_YMaxScale;
            int YCount = 12;
            // y takes one of 12 evenly spaced values from yMini up to yMini plus 11/12 of the
            // range, so yMax itself is never reached. Each call draws from the board generator
            // twice, for y then x, and advances its sequence.
            dfloat YStep = (yMax - yMini) / YCount;
            int index = gba.random.Next() % YCount;
            y = yMini + index * YStep;//最小+随机y*步长=随机y坐标

            dfloat xMini = enemyRectBL.x + fEnemyWidth * LogicSingleton<GlobalCfg>.Inst.EnemyRect_XMiniScale;
            dfloat xMax = enemyRectBL.x + fEnemyWidth * LogicSingleton<GlobalCfg>.Inst.EnemyRect_XMaxScale;
            int XCount = 14;
            // x likewise uses 14 steps and ranges from xMini to xMini plus 13/14 of the span.
            dfloat XStep = (xMax - xMini) / XCount;
            int index2 = gba.random.Next() % XCount;
            x = xMini + index2 * XStep;//最小+随机x*步长=随机x坐标

            vTempPos = new DVector2(x, y);
            // The push direction runs from the world origin to (x, y), not from the rectangle
            // centre. For example, (3, 4) with radius 0.5 becomes (3.3, 4.4).
            vTempPos.Normalize();
            vTempPos *= unit_hit_radius;
            return new DVector3(x + vTempPos.x, y + vTempPos.y, 0);
        }

        public static DVector3 GenerateOnePointOutsideBattlefield(CmpSceneBase sb)
        {
            //根据vs坐标，求战场射击区域
            DVector2 enemyRectBL = sb.board.enemyRect.BottomLeft;
            DVector2 enemyRectTR = sb.board.enemyRect.TopRight;
            dfloat fEnemyWidth = sb.board.enemyRect.Width * (dfloat.one + dfloat.f0_1);
            dfloat fEnemyHeight = sb.board.enemyRect.Height * (dfloat.one + dfloat.f0_1);

            dfloat x = enemyRectBL.x;
            dfloat y = enemyRectBL.y;

            CmpGameBoardAirBattle gba = sb.board;
            // rand01 is (Next() % 100) × 0.01, so a draw of 257 gives 0.57. The first draw sets
            // the height and the second chooses the side.
            dfloat rand01 = (dfloat)((gba.random.Next()) % 100) * dfloat.f0_01;

            DVector3 vOut;
            if(gba.random.Next()%2 == 0)
                vOut = new DVector3(x, y + rand01 * fEnemyHeight, 0);
            else
                vOut = new DVector3(x + fEnemyWidth, y + rand01 * fEnemyHeight, 0);

            DVector3 vDir = vOut;
            vDir.Normalize();
            return vOut + vDir * dfloat.f2;
        }
                
        /// <summary>
        /// Scratch list of eligible indices, cleared at the start of each SelectRandomPathForUnit
        /// call.
        /// </summary>
        private static List<int> sTempValidAirLineIndexList = new List<int>();

        /// <summary>
        /// Chooses one of the board's two path groups at random, then a random path in that group
        /// whose UseCDMS is zero or less. It returns null when none in the chosen group qualifies
        /// and does not try the other group.
        /// </summary>
        public static AirLine SelectRandomPathForUnit(CmpSceneBase sb)
        {
            CmpGameBoardAirBattle gba = sb.board;
            RandomNumber rand = gba.random;
            List<AirLine> airLineGroup = gba.mAirLineGroup[rand.Next() % 2];

            int maxNum = -1;
            sTempValidAirLineIndexList.Clear();

            for (int i = 0; i < airLineGroup.Count; ++i)
            {
                AirLine al = airLineGroup[i];
                if (al.UseCDMS <= 0)
                    sTempValidAirLineIndexList.Add(i);
            }

            if (sTempValidAirLineIndexList.Count == 0)
                return null;

            maxNum = rand.Next() % sTempValidAirLineIndexList.Count;
            return airLineGroup[sTempValidAirLineIndexList[maxNum]];
        }

        /// <summary>
        /// This static state is shared by every RandomLineForUnit call. randomLineList is the list
        /// returned and is refilled on each call, and oldLineArry holds the last chosen option so
        /// the next call avoids repeating it.
        /// </summary>
        private static List<AirLine> airLineGroup = null;
        private static List<AirLine> randomLineList = new List<AirLine>();
        private static string oldLineArry = string.Empty;

        /// <summary>
        /// strLineArry holds options separated by ';', each a ','-separated list of path numbers,
        /// for example "1,2;-3,4". One option other than the previous pick is chosen, then each
        /// number is looked up by Num. Positive numbers are searched in group 0, zero and negatives
        /// in group 1; the first match is taken and numbers with no match are skipped.
        /// </summary>
        public static List<AirLine> RandomLineForUnit(CmpSceneBase sb, string strLineArry)
        {
            randomLineList.Clear();

            if (string.IsNullOrEmpty(strLineArry))
            {
                return randomLineList;
            }

            string[] lineArry = strLineArry.Split(';');
            if(lineArry == null || lineArry.Length == 0)
            {
                return randomLineList;
            }

            CmpGameBoardAirBattle gba = sb.board;
            RandomNumber rand = gba.random;

            string strRes = string.Empty;
            RandomCreateLine(rand, lineArry, oldLineArry, out strRes);
            // The result is stored even when empty, so an empty result clears the record of the
            // last pick.
            oldLineArry = strRes;
            if (string.IsNullOrEmpty(strRes))
            {
                return randomLineList;
            }
            
            string[] newLineArr = strRes.Split(',');
            if (newLineArr == null || newLineArr.Length == 0)
            {
                return randomLineList;
            }
            for (int i = 0; i < newLineArr.Length; ++i)
            {
                // int.Parse throws on any entry that is not an integer, such as the empty entry in
                // "1,,2".
                int n = int.Parse(newLineArr[i]);
                airLineGroup = null;
                if (n > 0)
                {
                    airLineGroup = gba.mAirLineGroup[0];
                }
                else
                {
                    airLineGroup = gba.mAirLineGroup[1];
                }

                for (int j = 0; j < airLineGroup.Count; ++j)
                {
                    if (airLineGroup[j].Num == n)
                    {
                        randomLineList.Add(airLineGroup[j]);
                        break;
                    }
                }
            }
            // Callers receive the shared static list, so its contents change on the next call.
            return randomLineList;
        }

        /// <summary>
        /// With a single option, returns it as is, even if it equals strCompare. Otherwise it draws
        /// an index with rand.Next(0, Length - 1). It redraws by recursion while the pick is empty
        /// or equals strCompare.
        /// </summary>
        private static void RandomCreateLine(RandomNumber rand,string[] strLineArry ,string strCompare ,out string outResultLine)
        {
            if (strLineArry == null || strLineArry.Length == 0)
            {
                outResultLine = string.Empty;
                return;
            }
            if (strLineArry.Length == 1)
            {
                outResultLine = strLineArry[0];
                return;
            }
            int n = rand.Next(0, strLineArry.Length - 1);
            string strResult = strLineArry[n];
            if (!strResult.Equals(strCompare) && !string.IsNullOrEmpty(strResult))
            {
                outResultLine = strResult;
            }
            else
            {
                RandomCreateLine(rand,strLineArry,strCompare,out outResultLine);
            }
        }

        /// <summary>
        /// Number of samples per half Bezier curve in InitbyBessel.
        /// </summary>
        private const int cNodeCount = 25;
    }
}
