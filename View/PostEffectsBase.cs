//实现了image effect基本组件
using UnityEngine;

//ExecuteInEditMode-在编辑器模式下也会响应Start()/Update()/OnGUI函数
//RequireComponent联用-在新增一个遵从RequireComponent属性的组件时会自动引用RequireComponent属性里的组件关联起来
[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
//后缀Base-分类时会分到一起
public class PostEffectsBase : MonoBehaviour
{
    // Use this for initialization
    protected void Start ()
    {
        bool result = CheckMachineSupport ();
        // A disabled component gets no OnRenderImage calls, so on machines without image-effect
        // support the camera image passes through untouched.
        enabled = result;
    }

    /// <summary>
    /// 检测是否支持画面特效
    /// </summary>
    /// <returns>布尔值-是否符合</returns>
    bool CheckMachineSupport ()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检测此Shader是否支持
    /// 在每个效果开始前使用这个方法检测是否支持，子类傻瓜化
    /// </summary>
    /// <param name="material">材质</param>
    /// <returns>布尔值-是否支持</returns>
    protected bool CheckShaderSupported (Material material)
    {
        // A null material or a null shader gives false before isSupported is read.
        if (material == null||material.shader == null)
        {
            return false;
        }

        // A shader that is assigned but cannot run on the current GPU also gives false, so a
        // subclass only has to check this one result.
        if (material.shader.isSupported) 
        {
            return true;
        }

        return false;
    }
}
