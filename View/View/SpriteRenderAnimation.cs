using UnityEngine;

namespace View
{
    /// <summary>
    /// A frame animation: shows its sprites one after another on the SpriteRenderer beside it, one
    /// every frameTime seconds, and stops on the last; RePlay starts it again from the first.
    /// </summary>
    public class SpriteRenderAnimation : MonoBehaviour
    {
        public Sprite[] sprites;
        public float frameTime = 0.1f;

        private int mFrame;
        private float mTime;

        public void RePlay()
        {
            mFrame = 0;
            mTime = 0f;
            Show();
        }

        void Update()
        {
            if (null == sprites || mFrame >= sprites.Length - 1)
            {
                return;
            }
            mTime += Time.deltaTime;
            if (mTime >= frameTime)
            {
                mTime -= frameTime;
                ++mFrame;
                Show();
            }
        }

        private void Show()
        {
            var sr = GetComponent<SpriteRenderer>();
            if (null != sr && null != sprites && mFrame < sprites.Length)
            {
                sr.sprite = sprites[mFrame];
            }
        }
    }
}
