/*
 * Pooled particle effect with a limited lifetime. Awake gives it a sequential id and caches every
 * child particle system and audio source. InitPreUse, called when the pool hands the effect out,
 * restarts them and sets the countdown to mLifeLengthSec. Update returns the object through
 * mPool.Destroy once the countdown runs out. PreReclaim stops the particles and disables the
 * audio, and Dispose renames the object and drops the pool link.
 */
namespace View
{
    using UnityEngine;
    using JALNEDOR;
    using ElnoNia;
    using CyroZa;

    public class GOCmpEleParticle : MonoBehaviour, System.IDisposable, IObjInPoolEx
    {
        public uint mId = 0;
        public bool mRun = false;
        public string mPrefabPath = string.Empty;
        private ObjPoolEx<GOCmpEleParticle> mPool;
        /// <summary>
        /// Lifetime in seconds; InitPreUse copies it into mLifeCDSec.
        /// </summary>
        public float mLifeLengthSec = 5f;
        public float mLifeCDSec = 0f;
        /// <summary>
        /// Static counter shared by all instances, so ids are 1, 2, 3 and so on in Awake order.
        /// </summary>
        public static uint mLastId = 0;
        private ParticleSystem[] mParticleArry = null;
        private AudioSource[] mAudioSourArry = null;

        public bool IsLiving()
        {
            return mLifeCDSec > 0;
        }

        public void Dispose()
        {
            this.gameObject.name = UtilTools.StringBuilder("_Ptl_", GetUniqueKey());
            mPool = null;
            mLifeCDSec = 0;
        }

        public string GetUniqueKey()
        {
            return mPrefabPath;
        }

        public void InitPreUse(string prefab_path, object pool)
        {
            mPrefabPath = prefab_path;
            mPool = pool as ObjPoolEx<GOCmpEleParticle>;
            mRun = true;

            mLifeCDSec = mLifeLengthSec;
            if (null != mParticleArry)
            {
                for (var i = 0; i < mParticleArry.Length; i++)
                {
                    mParticleArry[i].Play();
                }
            }

            if (null != mAudioSourArry)
            {
                for (var i = 0; i < mAudioSourArry.Length; i++)
                {
                    mAudioSourArry[i].enabled = true;
                }
            }
        }

        public void PreReclaim()
        {
            mRun = false;
            if (null != mParticleArry)
            {
                for (var i = 0; i < mParticleArry.Length; i++)
                {
                    mParticleArry[i].Stop();
                }
            }
            if (null != mAudioSourArry)
            {
                for (var i = 0; i < mAudioSourArry.Length; i++)
                {
                    mAudioSourArry[i].enabled = false;
                }
            }
        }

        void Awake()
        {
            mLastId++;
            mId = mLastId;
            mParticleArry = GetComponentsInChildren<ParticleSystem>();
            mAudioSourArry = GetComponentsInChildren<AudioSource>();
        }

        // Update is called once per frame
        void Update()
        {
            if (mRun)
            {
                if (mLifeCDSec > 0f)
                {
                    mLifeCDSec -= Time.deltaTime;
                }
                // Without a pool reference (never pooled, or after Dispose), nothing happens here
                // and the countdown stays at or below zero.
                if (mLifeCDSec <= 0f)
                {
                    if (null != mPool)
                    {
                        mPool.Destroy(this);
                    }
                }
            }
        }

        public void SetParticleStartColor(Color c1)
        {
            SetColorOnParticleSystem(transform, c1);
        }

        private static void SetColorOnParticleSystem(Transform tsf, Color c1)
        {
            ParticleSystem eff = tsf.gameObject.GetComponent<ParticleSystem>();
            if (null != eff)
            {
                var main = eff.main;
                // The start colour is picked between half of c1 and c1. Multiplying a Color halves
                // alpha too, so green (0,1,0,1) gives (0,0.5,0,0.5) to (0,1,0,1).
                main.startColor = new ParticleSystem.MinMaxGradient(c1 * 0.5f, c1);
            }
        }

        /// <summary>
        /// Plays only the root particle system (including its children) and the root AudioSource.
        /// Sound is skipped when closed in ClientEnv, and then the GOCmpOperationSound trigger
        /// plays if present.
        /// </summary>
        public void Play()
        {
            PlayParticleSystemImp(this.transform);

            AudioSource audio = transform.gameObject.GetComponent<AudioSource>();
            if (null != audio && !Singleton<ClientEnv>.Instance.IsSoundClose())
            {
                if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                {
                    LogHelper.InfoFormat("Pre play sound of ele particle : clip '{0}'.", audio.clip.name);
                }
                // PreReclaim disables audio sources, so a reclaimed effect stays silent until
                // InitPreUse enables them again.
                if (audio.enabled)
                {
                    audio.Play();
                }
            }
            GOCmpOperationSound goc_os = transform.gameObject.GetComponent<GOCmpOperationSound>();
            if (null != goc_os)
            {
                goc_os.PlayTriggerSound();
            }
        }

        private static void PlayParticleSystemImp(Transform tsf1)
        {
            ParticleSystem ps = tsf1.GetComponent<ParticleSystem>();
            if (null != ps)
            {
                ps.Play(true);
            }
        }

        /// <summary>
        /// Inspector context-menu entries for testing the colour and playback from the editor.
        /// </summary>
        [ContextMenu("TestSetColor")]
        public void TestSetColor()
        {
            SetParticleStartColor(Color.green);
        }

        [ContextMenu("TestPlay")]
        public void TestPlay()
        {
            Play();
        }
    }
}
