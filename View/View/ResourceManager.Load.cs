using UnityEngine;

namespace View
{
    public partial class ResourceManager
    {
        //-------------------------------------------------------------
        // 加载资源对象 */ : from the cache, else from a downloaded asset bundle, else from Resources;
        // what is found is kept under its full name. Null when nothing holds it.
        public T Load<T>(string fullName) where T : UnityEngine.Object
        {
            ObjectRef<UnityEngine.Object> objRef;
            if (mLoadedAssets.TryGetValue(fullName, out objRef) && objRef.obj is T)
            {
                return objRef.obj as T;
            }

            T obj = LoadFromABF<T>(fullName);
            if (null == obj)
            {
                obj = Resources.Load<T>(fullName);
            }
            if (null != obj)
            {
                mLoadedAssets[fullName] = new ObjectRef<UnityEngine.Object>(obj);
            }
            return obj;
        }
    }
}
