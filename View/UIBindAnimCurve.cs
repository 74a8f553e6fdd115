/*
 * Holds a set of animation curves assigned in the Unity inspector.
 */
using UnityEngine;

// 绑定动画曲线集
public class UIBindAnimCurve : MonoBehaviour 
{
    public AnimationCurve[] mAnimCurveArry;
}
