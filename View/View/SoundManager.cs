/*
 * Plays 2D sounds. Clips are loaded through ResourceManager and cached by path, and each Play
 * takes a pooled Audio/PlayAudio object, resets its AudioSource and starts it. Init registers the
 * pool, and Play calls Init on first use. The four pool callbacks create, rename, park and destroy
 * the pooled objects under a shared AudioRoot GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ElnoNia;
using CyroZa;
using JALNEDOR;

namespace View
{
    // 音效管理器 
    public class SoundManager : SingletonView<SoundManager>, IDisposable
    {
        private GameObject mRoot;
        private Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();
        private ObjPoolExGroup<GOCmpEleParticle> mAudioPoolGroup = new ObjPoolExGroup<GOCmpEleParticle>();

        //-------------------------------------------------------------
        public new void Dispose()
        {
            mClips.Clear();
            mAudioPoolGroup.Dispose();
        }

        //-------------------------------------------------------------
        public void Init()
        {
            // mRoot doubles as the initialised flag, so repeated calls register the pool only
            // once.
            if (null != mRoot)
            {
                return;
            }

            mRoot = new GameObject("AudioRoot");
            // The prefab path given here is also the key Play asks the pool group for.
            mAudioPoolGroup.AddPool(16, 32, "Audio/PlayAudio", AudioPool_Create, AudioPool_PreReuse, AudioPool_Reclaim, AudioPool_FinalDestroy);
        }

        //-------------------------------------------------------------
        public GOCmpEleParticle AudioPool_Create(ObjPoolEx<GOCmpEleParticle> pool, string prefab_path)
        {
            try
            {
                // New objects are parented to mRoot and parked at the far-away pool position until
                // used; a leading underscore in the name marks an idle object.
                var go = GameObjectUtil.CreateGO(mRoot.transform, prefab_path, Vector3.up, true, 0f, false);
                go.transform.localPosition = MathConst.FarAwayPosForPool;
                go.name = UtilTools.StringBuilder("_Audio_", prefab_path);
                var cmp = go.GetComponent<GOCmpEleParticle>();
                return cmp;
            }
            catch (Exception ecp)
            {
                // Any creation error, including mRoot not existing yet, is logged and becomes
                // null, which Play treats as nothing to play.
                LogHelper.ErrorFormat("Exp3990223 Create ele failed ! Prefab '{0}'. Exp '{1}'. ", prefab_path, ecp.ToString());
            }

            return null;
        }

        //-------------------------------------------------------------
        public void AudioPool_PreReuse(ObjPoolEx<GOCmpEleParticle> pool, string prefab_path, GOCmpEleParticle cmp)
        {
            // Removing the leading underscore marks the object as in use.
            cmp.gameObject.name = UtilTools.StringBuilder("Audio_", prefab_path);
        }

        //-------------------------------------------------------------
        public void AudioPool_Reclaim(ObjPoolEx<GOCmpEleParticle> pool, GOCmpEleParticle cmp)
        {
            cmp.gameObject.name = UtilTools.StringBuilder("_Audio_", cmp.GetUniqueKey());
            // The source is stopped so that a reclaimed object does not keep sounding while
            // parked.
            var source = cmp.GetComponent<AudioSource>();
            if (null != source)
            {
                source.Stop();
            }

            cmp.transform.localPosition = MathConst.FarAwayPosForPool;
        }

        //-------------------------------------------------------------
        public void AudioPool_FinalDestroy(ObjPoolEx<GOCmpEleParticle> pool, GOCmpEleParticle cmp)
        {
            cmp.Dispose();
            UnityEngine.Object.Destroy(cmp.gameObject);
        }

        //-------------------------------------------------------------
        public AudioClip GetClip(string clip_path)
        {
            AudioClip clip = null;
            mClips.TryGetValue(clip_path, out clip);
            return clip;
        }

        //-------------------------------------------------------------
        public AudioClip LoadClip(string clip_path)
        {
            var clip = Singleton<ResourceManager>.Instance.Load(clip_path) as AudioClip;
            if (null == clip)
            {
                LogHelper.ErrorFormat("Exp3930911 load failed : {0}", clip_path);
                return null;
            }

            // Only successful loads are cached, so a failed path is retried on every Play; calling
            // this for a path that is already cached makes Add throw.
            mClips.Add(clip_path, clip);
            return clip;
        }

        //-------------------------------------------------------------
        public void Play(string clip_path)
        {
            var clip = GetClip(clip_path);
            if (null == clip)
            {
                clip = LoadClip(clip_path);
            }

            Play(clip);
        }

        //-------------------------------------------------------------
        public void Play(AudioClip clip)
        {
            if (null == clip)
            {
                return;
            }

            if (null == mRoot)
            {
                Init();
            }

            // Each call takes a separate pooled object, so several sounds overlap instead of
            // replacing each other.
            var cmp = mAudioPoolGroup.Create("Audio/PlayAudio");
            if (null == cmp)
            {
                return;
            }

            var source = cmp.GetComponent<AudioSource>();
            if (null != source)
            {
                source.clip = clip;
                source.minDistance = 1f;
                source.maxDistance = 100f;
                source.rolloffMode = AudioRolloffMode.Linear;
                source.transform.localPosition = Vector3.zero;
                source.time = 0f;
                source.volume = 1f;
                // A spatialBlend of 0 makes the source fully 2D, so the distance and rolloff
                // values above have no audible effect.
                source.spatialBlend = 0f;

                // With sound switched off, the clip is still assigned but the source is paused, so
                // nothing is heard.
                if (!Singleton<ClientEnv>.Instance.IsSoundClose())
                {
                    if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                    {
                        LogHelper.InfoFormat("Sound Manager - Play : {0}", clip.name);
                    }

                    source.Play();
                }
                else
                {
                    source.Pause();
                }
            }
        }
    }
}
