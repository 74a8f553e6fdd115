/*
 * Destroys its own GameObject once mCDSec seconds of scaled frame time have passed, and can change
 * the duration and looping of a ParticleSystem on the same object.
 */
using UnityEngine;

namespace View
{
    public class SetEffectManager : MonoBehaviour
    {
        TaskManager.Task mTask;

        float m_timer = 0.0f;
        public float mCDSec = 5.0f;

        void Update()
        {
            // Time.deltaTime is scaled, so a time scale of 0 stops the countdown.
            m_timer += Time.deltaTime;
            if (m_timer >= mCDSec)
            {
                GameObject.Destroy(this.gameObject);
                m_timer = 0.0f;
            }
        }

        public void SetParticleParam(float duration,bool loop)
        {
            var ps = this.gameObject.GetComponent<ParticleSystem>();

            if (ps != null)
            {
                var main = ps.main;
                main.duration = duration;
                main.loop = loop;
            }
        }
    }
}
