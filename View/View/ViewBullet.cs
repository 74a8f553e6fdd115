using IntMath;
using GarteVik;
using ElnoNia;
using CyroZa;
using System;
using UnityEngine;

namespace View
{
    public class ViewBullet : IObjView
    {
        CmpBullet mBullet;
        CmpTransform mBulletTsf;
        GOCmpBullet mGocBullet;

        public ViewBullet()
        { 
        }

        public bool IsVisible()
        {
            return true;
        }

        public void SetVisible(bool visible)
        {
        }

        /// <summary>
        /// Any failure here is logged, leaving mGocBullet possibly null; later calls then throw.
        /// </summary>
        public void InitView(LogicObj lo)
        {
            try
            {
                mBullet = lo.GetCmp<CmpBullet>();
                mBulletTsf = lo.GetCmp<CmpTransform>();

                CmpGameBoardAirBattle board = mBulletTsf.SceneBase.board;
                // Created with up-facing rotation; the real direction and position are applied
                // just below.
                GameObject go = GameObjectUtil.CreateGO(Launcher.Inst.m3DSpriteTsf,
                    mBullet.prefabPath, Vector3.up);
                mGocBullet = go.GetComponent<GOCmpBullet>();

                mGocBullet.InitBullet(board, mBullet, (int)mBulletTsf.InSceneId);

                SetDirection(MathUtil2D.ToVector3(mBulletTsf.Dir));
                SetPosition(MathUtil2D.ToVector3(mBulletTsf.Pos)); 
            }
            catch (System.Exception exp)
            { LogHelper.Error("Exp4930042 " + exp); }
           
        }

        public void DeInitView()
        {
            GameObject.Destroy(mGocBullet.gameObject);
        }

        public void Refresh()
        {
        }

        public void SetDirection(Vector3 dir)
        {
            mGocBullet.SetDirectionImp(dir);
        }

        public void SetPosition(Vector3 pos)
        {
            mGocBullet.SetPositionImp(pos);
        }

        public Transform GetTransform()
        {
            return mGocBullet.transform;
        }

        public GameObject GetGameObject()
        {
            return mGocBullet.gameObject;
        }

        public void OnLogicEvent(int event_id, params object[] args)
        {
            EGameEvent egv = (EGameEvent)event_id;
            switch (egv)
            {
                case EGameEvent.ElePreReuse:
                    {
                        PreUseImp();
                    }
                    break;
                case EGameEvent.ElePreReclaim:
                    {
                        PreReclaimImp();
                    }
                    break;
                case ElnoNia.EGameEvent.BulletStartMove:
                    {
                        Vector3 dir = MathUtil2D.ToVector3(mBullet.dir);
                        float speed = (float)mBullet.moveSpeed;
                        mGocBullet.HandleStartMove(dir, speed);
                    }
                    break;
                case ElnoNia.EGameEvent.BulletStopMove:
                    {
                        mGocBullet.HandleStopMove();
                    }
                    break;
                case ElnoNia.EGameEvent.BulletChangeViewPos:
                    {
                        // args[0] must be a DVector3 with the new position; the view snaps
                        // there.
                        DVector3 pos = (DVector3)args[0];
                        Vector3 vpos = MathUtil2D.ToVector3(pos);
                        mGocBullet.SetPositionImp(vpos);
                    }
                    break;
                case EGameEvent.BulletChangeViewDir:
                    {
                        // Despite the variable name, args[0] holds the new direction.
                        DVector3 pos = (DVector3)args[0];
                        Vector3 vpos = MathUtil2D.ToVector3(pos);
                        mGocBullet.SetDirectionImp(vpos);
                    }
                    break;
                case EGameEvent.BulletHit:
                    {
                        // args[1] may be null or not a CmpUnitBase; it is passed on as given.
                        DVector3 pos = (DVector3)args[0];
                        CmpUnitBase unit = args[1] as CmpUnitBase;
                        Vector3 vpos = MathUtil2D.ToVector3(pos);

                        GOCmpBullet.CreateBulletHitEffect(vpos, unit);
                    }
                    break;
            }
        }

        public void PreUseImp()
        {
            mGocBullet.PreUseImp();
        }

        public void PreReclaimImp()
        {
            mGocBullet.PreReclaimImp();
        }
    }
}
