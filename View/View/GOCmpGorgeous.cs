/*
 * Shows one of 15 sprite and sound pairs, chosen at random. Init picks an index and sets both the
 * sprite and the audio clip from it, and Play then starts the particle system, the sound and the
 * Display animator.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;
using JALNEDOR;

namespace View
{
    /// <summary>
    /// 漂亮特效
    /// </summary>
    public class GOCmpGorgeous : MonoBehaviour
    {
        public const int SpriteCount = 15;

        private ParticleSystem mPS;
        private AudioSource mAudioSource;
        private Animator mAnimator;
        private SpriteRenderer mSR;

        /// <summary>
        /// These are set in the Inspector. Both arrays are read with the same index, so entry i in
        /// one array belongs with entry i in the other.
        /// </summary>
        public Sprite[] mSprites = new Sprite[SpriteCount];
        public AudioClip[] mAudioClips = new AudioClip[SpriteCount];

        public GOCmpGorgeous()
        {
        }

        void Awake()
        {
            mPS = transform.GetComponent<ParticleSystem>();
            mAudioSource = transform.GetComponent<AudioSource>();
            mAnimator = transform.Find("Display").GetComponent<Animator>();
            mSR = transform.Find("Display/Sprite").GetComponent<SpriteRenderer>();
        }

        void OnEnable() { }
        void OnDisable() { }

        void Start() { }

        public void Init(RandomNumber random)
        {
            // If Next() returns 37, the index is 37 % 15 = 7.
            int art_index = random.Next() % SpriteCount;
            if (null != mSR)
            {
                mSR.sprite = mSprites[art_index];
            }
            if (null != mAudioSource)
            {
                mAudioSource.clip = mAudioClips[art_index];
            }
        }

        public void Play()
        {
            if (null != mPS)
            {
                mPS.Play(true);
            }
            // The sound is skipped when the client has sound turned off, but the particles and the
            // animation still play.
            if (null != mAudioSource &&  !Singleton<ClientEnv>.Instance.IsSoundClose())
            {
                if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                {
                    LogHelper.InfoFormat ("Pre play sound of gorgeous : clip '{0}'.", mAudioSource.clip.name);
                }
                mAudioSource.Play();
            }
            mAnimator.SetTrigger("Trigger");
        }
    }
}
