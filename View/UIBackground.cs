/*
 * Makes a panel's background close that panel when clicked. In Awake, when isClickClose is set, it
 * takes or adds a Button with no visual transition and replaces its listeners with OnClickClose.
 * The click finds the View.UIBase on the direct parent and calls UIMgr's non-public instance
 * CloseUI by reflection, passing that type's name, true and false. If there is no parent, no
 * UIBase or no such method, nothing happens.
 */
using UnityEngine.UI;

// 所有Panel的背景需要外部点击关闭的
public class UIBackground : UnityEngine.MonoBehaviour
{
    // 外部是否可以点击关闭
    public bool isClickClose = true;

    private void Awake()
    {
        if (isClickClose)
        {
            // 设置按钮
            UnityEngine.UI.Button btnAdd = GetComponent<Button>();
            if (null == btnAdd)
            {
                btnAdd = gameObject.AddComponent<Button>();
            }
            btnAdd.transition = Selectable.Transition.None;
            // Listeners already on an existing Button are removed, so a click only closes.
            btnAdd.onClick.RemoveAllListeners();
            btnAdd.onClick.AddListener(OnClickClose);
        }
    }

    // 关闭点击
    void OnClickClose()
    {
        // 其父级的View.UIBase组建
        UnityEngine.Transform tempTransform = transform.parent;
        if (null == tempTransform)
        {
            return;
        }

        View.UIBase tempBase = tempTransform.GetComponent<View.UIBase>();
        if (null == tempBase)
        {
            return;
        }

        // 关闭逻辑
        System.Reflection.MethodInfo tempMethod = SingletonView<View.UIMgr>.Instance.GetType().GetMethod(
            "CloseUI", System.Reflection.BindingFlags.Default | 
            System.Reflection.BindingFlags.Instance | 
            System.Reflection.BindingFlags.NonPublic
            );
        if (null == tempMethod)
        {
            return;
        }

        tempMethod.Invoke(SingletonView<View.UIMgr>.Instance, new object[]{tempBase.GetType().Name, true, false});
    }
}
