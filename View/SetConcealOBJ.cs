/*
 * Hides its own GameObject when the private SetObjStast method runs.
 */
using UnityEngine;

public class SetConcealOBJ : MonoBehaviour {

    private void SetObjStast()
    {
        this.transform.gameObject.SetActive(false);
    }
}
