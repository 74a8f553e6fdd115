/*
 * Pre-game start window. PlayAnim fires the Animator trigger "Play" when an Animator is attached,
 * and Reset does nothing.
 */
using UnityEngine;
using UnityEngine.UI;


namespace View
{
    public class WndPreGameStart : MonoBehaviour
    {

        void Start()
        {
        }

        public void Reset()
        {

        }

        public void PlayAnim()
        {
            Animator anim_cmp = this.GetComponent<Animator>();
            if (null != anim_cmp)
            {
                anim_cmp.SetTrigger("Play");
            }
        }
    }
}
