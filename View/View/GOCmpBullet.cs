/*
 * Moves a bullet in the view layer and does its own hit detection. Each frame, while the board is
 * running and bullets are not moved in the logic layer, Update advances along mMoveDir. It bounces
 * off a static rectangle shared by all bullets and splits the step into sub-steps of at most 0.4
 * units, raycasting at each one so that fast bullets do not pass through units. The first unit of
 * another camp that is hit gets an effect, a white flash and damage, and then the bullet stops and
 * destroys itself. InitBullet must run before Update, since it supplies the board and bullet
 * references and builds the shared rectangle.
 */
using JALNEDOR;
using UnityEngine;
using ElnoNia;
using CyroZa;

namespace View
{
    public class GOCmpBullet : MonoBehaviour, System.IDisposable
    {
        public CmpGameBoardAirBattle mBoard;
        public CmpBullet mCmpBullet;

        public int mInSceneId;

        //表现管理移动;碰撞检测(主要是防止移动太快碰撞被错过碰撞);
        private Vector3 mMoveDir = Vector3.zero;
        private float mMoveSpeed;
        public Vector3 moveDir { get { return mMoveDir; } }
        public float moveSpeed { get { return mMoveSpeed; } }

        /// <summary>
        /// A zero width means the rectangle is not built yet; the first InitBullet fills it in from
        /// global config.
        /// </summary>
        public static Rect mValidRect = new Rect(Vector2.zero, Vector2.zero);
        public static System.Random mRandom = new System.Random();

        /// <summary>
        /// Upper bound on the distance between two hit tests.
        /// </summary>
        const float MaxHitTestStepLen = 0.4f;
        /// <summary>
        /// Scratch fields for the raycast loop, reused every frame.
        /// </summary>
        private RaycastHit2D[] hits;
        private RaycastHit2D hit_item;
        private Transform hit_tsf;
        private Transform hit_tsf_parent;
        private GOCmpUnit goc_unit;

        public void Dispose()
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
            // While paused, or when the logic layer moves bullets, the position is left untouched
            // here.
            if (mBoard.gameStatus != EGameStatus.Running)
            {
                return;
            }
            if (mBoard.calBulletMoveInLogicLayer)
            {
                return;
            }
            // HandleStopMove sets the speed to 0, which keeps the bullet still.
            if (mMoveSpeed > 0f)
            {
                Vector3 new_pos_pre = transform.localPosition;

                bool pre_inside = mValidRect.Contains(new_pos_pre);
                Vector3 delta_move = mMoveDir * mMoveSpeed * Time.deltaTime;
                float delta_dis = delta_move.magnitude;
                // Number of sub-steps. For a 1.0 unit move, loop_c = 1 + 2 = 3, with tests at 0.4
                // and 0.8, and the third sub-step (1.2 ≥ 1.0) is replaced by the planned end
                // point.
                int loop_c = 1 + (int)(delta_dis / MaxHitTestStepLen);
                Vector3 last_pos_plan = new_pos_pre + delta_move;
                bool after_inside = mValidRect.Contains(last_pos_plan);
                // A bullet already outside the rectangle is pointed back at the origin. This
                // direction is normalised, and this frame's movement still uses the old delta.
                if (!pre_inside)
                {
                    mMoveDir = Vector3.zero - last_pos_plan;
                    mMoveDir.Normalize();
                    SetDirectionImp(mMoveDir);
                }
                else if (!after_inside)
                {
                    // A vertical exit flips y and adds 0 to 0.029 to x before normalising; a
                    // horizontal exit flips x; any other exit reverses the whole direction. For
                    // example, (0.6, 0.8) leaving through the top with a random 0.01 becomes
                    // (0.61, -0.8), then is normalised.
                    if (last_pos_plan.y < mValidRect.yMin || last_pos_plan.y > mValidRect.yMax)
                    {
                        float random = ((mRandom.Next() % 30) * 0.001f);
                        mMoveDir.x = mMoveDir.x + random;
                        mMoveDir.y = -1 * mMoveDir.y;
                        mMoveDir.z = 0;
                    }
                    else if (last_pos_plan.x < mValidRect.xMin || last_pos_plan.x > mValidRect.xMax)
                    {
                        mMoveDir.x = -1 * mMoveDir.x;
                        mMoveDir.z = 0;
                    }
                    else
                    {
                        mMoveDir = mMoveDir * -1;
                    }

                    mMoveDir.Normalize();
                    //修正tsf的位置
                    delta_move = mMoveDir * mMoveSpeed * Time.deltaTime;
                    // The end point is recomputed from the pre-move position along the new
                    // direction. The step length is unchanged, so delta_dis and loop_c computed
                    // earlier still hold.
                    last_pos_plan = new_pos_pre + delta_move;
                    SetDirectionImp(mMoveDir);

                    if (mCmpBullet.mPrint)
                    {
                        LogHelper.InfoFormat("Bullet : Reverse dir. new dir {0}, pos {1}.", mMoveDir, last_pos_plan);
                    }
                }

                for (int i = 0; i < loop_c; i++)
                {
                    //计算当前子目标位置
                    float sub_dis = (1 + i) * MaxHitTestStepLen;
                    // Intermediate test points lie along the current mMoveDir from the pre-move
                    // position.
                    Vector3 cur_pos = new_pos_pre + mMoveDir * sub_dis;

                    //判断是不是处于最终位置
                    bool is_final_hit = false;
                    if (sub_dis >= delta_dis)
                    {
                        cur_pos = last_pos_plan;
                        is_final_hit = true;
                    }

                    //检测命中
                    hits = null;
                    // Casts along +z for 2 units, so it finds colliders at this xy position within
                    // that depth range.
                    hits = Physics2D.RaycastAll(cur_pos, Vector3.forward, 2f);
                    for (int j = 0, len1 = hits.Length; j < len1; j++)
                    {
                        hit_item = hits[j];
                        hit_tsf = hit_item.transform;
                        hit_tsf_parent = hit_tsf.parent;
                        // A unit is recognised by a GOCmpUnit on the collider's parent, so
                        // colliders without a parent are skipped.
                        if (null == hit_tsf_parent)
                        {
                            continue;
                        }
                        GOCmpUnit hit_unit = hit_tsf_parent.GetComponent<GOCmpUnit>();
                        if (null != hit_unit)
                        {
                            //hit
                            CmpUnitBase hit_ub = hit_unit.ub;
                            // Units of the bullet's own camp are ignored and the scan goes on. On
                            // an enemy hit, the effect is placed at the bullet's pre-move
                            // position, not at the sub-step point.
                            if (mCmpBullet.mCampInfo.campIndex != hit_ub.campInfo.campIndex)
                            {
                                //createEffect
                                CreateBulletHitEffect(new_pos_pre, hit_ub);

                                //flash last 0.025, 0.1
                                UtilTools.SetHitFlashWhite(hit_unit.gameObject, true);

                                mBoard.sUnitGetHitCount++;
                                // Units below the board's level threshold lose mDamage hp locally.
                                // Units at or above it are handed to the board's server request
                                // instead.
                                if (hit_ub.unitCfgData.Level < mBoard.GetMiniUnitLevelToReqHitDown())
                                {
                                    hit_ub.ChangeHp(-mCmpBullet.mDamage, EChangeHpCause.BulletHit);
                                }
                                else
                                {
                                    mBoard.ReqHitDownUnitBySrv(hit_ub, EChangeHpCause.BulletHit);
                                }
                                HandleStopMove();

                                // Returning here skips the final position update, so a hitting
                                // bullet never moves this frame.
                                mCmpBullet.DestroySelf(902);
                                return;
                            }
                        }
                    }

                    //判断是不是已经到达最终位置和已经发送碰撞检测
                    if (is_final_hit)
                    {
                        // After the sub-step at the planned end point, no further tests run.
                        break;
                    }
                }

                //到此说明没有发生碰撞或者没有检测到碰撞-设置tsf位置
                this.SetPositionImp(last_pos_plan);
            }
        }

        public void InitBullet(CmpGameBoardAirBattle board, CmpBullet bullet, int isid)
        {
            mBoard = board;
            mCmpBullet = bullet;
            mInSceneId = isid;
            //子弹（发射出去的）跟随地板（地面），与格子，因此和地板（地面）在同一个父结点之下
            //存储的Config要经过某种转换才能为Logic系统所用
            if (0 == mValidRect.size.x)
            {
                Vector2 size = Vector2.zero;
                size.x = (float)LogicSingleton<GlobalCfg>.Inst.MapValidSizeX;
                size.y = (float)LogicSingleton<GlobalCfg>.Inst.MapValidSizeY;
                // Centred on the origin: a size of 10x20 gives xMin -5 and yMin -10.
                mValidRect = new Rect(-0.5f * size, size);
            }
        }

        public void SetDirectionImp(Vector3 dir)
        {
            // Keeps z as forward and turns the object's up axis to point along the movement
            // direction.
            transform.localRotation = Quaternion.LookRotation(Vector3.forward, dir);
        }

        public void SetPositionImp(Vector3 pos)
        {
            transform.localPosition = pos;
        }

        /// <summary>
        /// Finds the board's GOCmpGameBoard through the hit unit's scene and spawns the hit
        /// particle at the bullet position, 50 units further along -z. For units whose L2 type
        /// ranks below Boss, it also shows the level text, with armor and hp added when the
        /// difficulty log is on, and sets the "hit" animator bool.
        /// </summary>
        public static void CreateBulletHitEffect(Vector3 bullet_pos, CmpUnitBase hit_ub)
        {
            GameObject hit_go = hit_ub.Obj.View.GetGameObject();
            CmpGameBoardAirBattle board = hit_ub.tsf.SceneBase.board;
            ViewGameBoardAirBattle board_view = board.Obj.View as ViewGameBoardAirBattle;
            GOCmpGameBoard goc_board = board_view.gocmpGameBoard;
            Vector3 bz = Vector3.zero;
            bz.x = bullet_pos.x;
            bz.y = bullet_pos.y;
            bz.z = bullet_pos.z - 50f;
            GOCmpEleParticle ele_ptl = goc_board.CreateParticle(LogicSingleton<GlobalCfg>.Inst.BulletHitEffect, bz);

            if ((int)hit_ub.unitCfgData.UnitL2Type < (int)EUnitL2Type.Boss)
            {
                // Expects the unit object to have a TopSpot child holding an LvText TextMesh.
                GameObject goc_level_root_go = hit_go.transform.Find("TopSpot").gameObject;
                TextMesh ttm = goc_level_root_go.transform.Find("LvText").GetComponent<TextMesh>();
                if (LogicSingleton<DebugConfig>.Inst.DiffcultyControlLog)
                {
                    UtilTools.SetActiveSafe(goc_level_root_go, true);
                    ttm.text = UtilTools.StringBuilder("LV.", hit_ub.unitCfgData.Level, "_", hit_ub.armor, "__", hit_ub.hp);
                }
                else
                {
                    ttm.text = UtilTools.StringBuilder("LV.", hit_ub.unitCfgData.Level);
                }
                UtilTools.SetActiveSafe(ttm.gameObject, true);

                Animator level_text_animator = goc_level_root_go.GetComponent<Animator>();
                if (null != level_text_animator)
                {
                    level_text_animator.SetBool("hit", true);
                }
            }
        }

        public void HandleStartMove(Vector3 dir, float speed)
        {
            dir.Normalize();
            mMoveDir = dir;
            mMoveDir.Normalize();
            mMoveSpeed = speed;
        }

        public void HandleStopMove()
        {
            mMoveDir = Vector3.zero;
            mMoveSpeed = 0f;
        }

        /// <summary>
        /// Used when the object is taken from or returned to the pool, switching the component and
        /// the GameObject together.
        /// </summary>
        public void PreUseImp()
        {
            this.enabled = true;
            UtilTools.SetActiveSafe(this.gameObject, true);
        }

        public void PreReclaimImp()
        {
            this.enabled = false;
            UtilTools.SetActiveSafe(this.gameObject, false);
        }
    }
}
