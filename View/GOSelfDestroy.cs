/*
 * Counts frame time from the first frame and, once the total exceeds Time1 seconds, destroys its
 * own GameObject if DestroyObj is set, otherwise deactivates it if ConcealObj is set; DestroyObj
 * takes precedence.
 */
using UnityEngine;
using UnityEngine.UI;
public class GOSelfDestroy : MonoBehaviour 
{
	public float Time1 = 2.00f;   
	public bool DestroyObj = true;
	public bool ConcealObj = false;
	private float Timer = 0f;
	public Text mText;

	// Use this for initialization
	void Start () 
	{
		GameDefine.SetActiveSafe(this.transform.gameObject,true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (this.DestroyObj) {
			this.Timer += Time.deltaTime;
			// The check is strictly greater, so with Time1 = 2 the action happens on the first
			// frame that pushes Timer past 2 seconds.
			if (this.Timer > this.Time1) {
				GameObject.Destroy (this.transform.gameObject);
			}
		} else if (this .ConcealObj) {
			this.Timer += Time.deltaTime;
			if (this.Timer > this.Time1) {
				GameDefine.SetActiveSafe(this.transform.gameObject,false);
			}
		}
	}
} 
