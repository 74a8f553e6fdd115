/*
 * Redraws a cubic Bezier curve on a LineRenderer four times a second, using the local positions of
 * four node transforms as control points. Update counts down a 0.25 s cooldown. On each tick it
 * converts the node positions into the fixed-point DVector3 type and creates the LineRenderer
 * child from a prefab the first time. It then writes 150 sampled points. While mNodes does not
 * hold exactly four entries, nothing is drawn.
 */
namespace View
{
    using System.Collections.Generic;
    using UnityEngine;
    using JALNEDOR;
    using ElnoNia;
    using CyroZa;
    using IntMath;


    public class GOCmpBessel : MonoBehaviour, System.IDisposable
    {
        public int AirLineNum;
        public string AirLineData = string.Empty;
        public List<Transform> mNodes = new List<Transform>();
        private LineRenderer mLR;

        /// <summary>
        /// The cooldown starts at 0, so the first Update already passes the check and draws at
        /// once.
        /// </summary>
        private float mCDSec;

        public void Dispose()
        {
        }

        void Awake()
        {

        }

        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            mCDSec -= Time.deltaTime;
            if (mCDSec < 0f)//attention冷却时间的生存时间结束

            {
                mCDSec = 0.25f;
                // BezierDF takes indices 0 to 3, so exactly four nodes are required. The cooldown
                // is already reset, so the check repeats every 0.25 s.
                if (mNodes.Count != 4)
                {
                    return;
                }

                //convert
                List<DVector3> world_pos_list = new List<DVector3>();
                for (int i = 0; i < mNodes.Count; i++)
                {
                    world_pos_list.Add(MathUtil2D.ToDVector3(mNodes[i].localPosition));
                }
                if (null == mLR)
                {
                    // Created once, as a child of this object. Later ticks reuse the cached
                    // renderer.
                    GameObject lr_go = GameObjectUtil.CreateGO(this.transform, "Prefab/GameScene/LineRenderer", Vector3.up, true);
                    lr_go.name = "Bezier_";
                    mLR = lr_go.GetComponent<LineRenderer>();
                }

                //draw
                int draw_c = 150;
                mLR.positionCount = draw_c;
                BezierDF bz = new BezierDF(world_pos_list[0], world_pos_list[1], world_pos_list[2], world_pos_list[3]);
                for (int ptIndex = 0; ptIndex < draw_c; ptIndex++)
                {
                    // The curve parameter runs from 0 up to 149/150; for example, ptIndex 75 gives
                    // t = 0.5.
                    dfloat normalized = (dfloat)ptIndex / (dfloat)draw_c;
                    Vector3 pos = MathUtil2D.ToVector3(bz.GetPointAtTime(normalized));
                    mLR.SetPosition(ptIndex, pos);
                }
            }
        }
    }
}
