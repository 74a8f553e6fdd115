/*
 * Shakes this object's position with DOTween, using a duration and an x/y strength given as
 * strings.
 */
using UnityEngine;
using DG.Tweening;

public class ShakeCamera : MonoBehaviour
{
	private Vector3 vec3Strength = Vector3.zero;
	
	public void DoShakeCamera (string strTime, string strStrength)
	{
		// Empty time, "0", or empty strength skip the shake; a time that won't parse leaves fTime
		// at 0.
		if (string.IsNullOrEmpty (strTime) || strTime.Equals ("0") || string.IsNullOrEmpty (strStrength))
		{
			return;
		}
		
		float fTime = 0;
		float.TryParse(strTime,out fTime);
		Vector2 vecShake = UtilTools.StringToVector2(strStrength);
		vec3Strength.x = vecShake.x;
		vec3Strength.y = vecShake.y;

		vec3Strength.z = 0;
		transform.DOShakePosition (fTime, vec3Strength, 10, 90);

	}


}
