/*
 * Holds the ordered control-point transforms that BezierCurvePath reads to draw and save one
 * curve.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BaseAirLineInfo : MonoBehaviour
{
    public List<Transform> tranPoints = new List<Transform>();
}
