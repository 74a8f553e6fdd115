/*
 * Lazily loads three background sprites and keeps the first sprite found at each Resources path
 * for later calls.
 */
using UnityEngine;


namespace View
{
    /// <summary>
    /// 资源单例
    /// </summary>
    public class ResourceSingleton
    {
        static private Sprite mRedBgForModel;
        static private Sprite mGreenBgForModel;
        static private Sprite mBgHaloForModel;

        public ResourceSingleton()
        {

        }

        static public Sprite GetRedBgForModel()
        {
            if (null == mRedBgForModel )
            {
                string spritePathRed = "Texture/rect_red_edge_white";
                Sprite[] tempArrayRed = Resources.LoadAll<Sprite>(spritePathRed);
                // An empty result leaves the field null, so the getter returns null and loads
                // again on its next call; the other two getters behave the same.
                if (tempArrayRed.Length > 0)
                {
                    mRedBgForModel = tempArrayRed[0];
                }
            }
            return mRedBgForModel;
        }

        static public Sprite GetGreenBgForModel()
        {
            if (null == mGreenBgForModel)
            {
                string spritePathGreen = "Texture/rect_green_edge_white";
                Sprite[] tempArrayGreen = Resources.LoadAll<Sprite>(spritePathGreen);
                if (tempArrayGreen.Length > 0)
                {
                    mGreenBgForModel = tempArrayGreen[0];
                }
            }
            return mGreenBgForModel;
        }

        static public Sprite GetBgHaloForModel()
        {
            if(null == mBgHaloForModel)
            {
                string spritePath = "Texture/model_bg_halo";
                Sprite[] tempArray = Resources.LoadAll<Sprite>(spritePath);
                if (tempArray.Length > 0)
                {
                    mBgHaloForModel = tempArray[0];
                }
            }

            return mBgHaloForModel;
        }
    }
}
