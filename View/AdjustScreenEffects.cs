/*
 * Adjusts the camera image's colour tint, brightness, saturation and contrast as a post effect.
 * Start runs the base support check and then records whether the assigned material's shader is
 * supported. Each OnRenderImage copies the six slider values into that material and blits through
 * it, or makes a plain copy when the shader check failed.
 */
using UnityEngine;

//调整视图效果
public class AdjustScreenEffects : PostEffectsBase
{
	public Material myMaterial;
	bool bUseEffect = false;

	[Range(0f, 3f)]
	public float fCustomColorR = 1f;    //自定义颜色 - 红色
	[Range(0f, 3f)]
	public float fCustomColorG = 1f;    //自定义颜色 - 绿色	
	[Range(0f, 3f)]
	public float fCustomColorB = 1f;    //自定义颜色 - 蓝色	

	[Range(0f, 3f)]
	public float fLightOrDark = 1f;    //亮度

	[Range(0f, 3f)]
	public float fSaturation = 1f;    //饱和度	

	[Range(0f, 3f)]
	public float fContrast = 1f;    //对比度	

	// Use this for initialization
	protected void Start ()
	{
		base.Start ();
        // False when no material or shader is assigned or the shader is unsupported; the frame is
        // then copied unchanged.
        bUseEffect = CheckShaderSupported(myMaterial);
    }
	
	//通过 Graphics.Blit 函数来在屏幕后面加一个效果。
	void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
		if (bUseEffect)
		{
			myMaterial.SetFloat ("_CustomColorR", fCustomColorR);
			myMaterial.SetFloat ("_CustomColorG", fCustomColorG);
			myMaterial.SetFloat ("_CustomColorB", fCustomColorB);

			myMaterial.SetFloat ("_LightOrDark", fLightOrDark);
			myMaterial.SetFloat ("_Saturation", fSaturation);
			myMaterial.SetFloat ("_Contrast", fContrast);			
			
			Graphics.Blit (sourceTexture, destTexture, myMaterial); 		
		} 
		else
		{			
			Graphics.Blit (sourceTexture, destTexture);      
		}	
	}
}
