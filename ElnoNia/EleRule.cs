/*
 * Provides a static element-function trigger whose body is empty.
 */
using UnityEngine;
using VectorI2 = UnityEngine.Vector2Int;

using CyroZa;
using IntMath;


namespace ElnoNia
{
    public class EleRule
    {
        public static void TriggerEleFun()
        {

        }
    }
}
