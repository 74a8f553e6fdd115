/*
 * Repeats a tween on this object back and forth between two ends. The first set flag, in the order
 * mMover, mRotate, mScale, picks the kind of tween. SetAnimOne tweens to one end and SetStateObj
 * to the other, and each starts the other when its tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class UI_UniversalAnim : MonoBehaviour {

	public float mTime;
	public bool mMover = false;

	public bool mRotate = false;
	private Vector3 rVec01;
	public Vector3 rVec02;

	public bool mScale = false;
	private float mSle01;
	public int mSle02;


	public Vector3 moveVec01;
	public Vector3 moveVec02;

	private string airplaneIcon = "0,6,9,10,11,12,13,18,19,20,23,25,26,28,29,19";

	void Awake()
	{
		// The Awake position is the end that the mover snaps back to.
		moveVec02 = gameObject.transform.localPosition;
	}

	// Use this for initialization
	void Start () {
		// The starting rotation and x scale become the first ends. DOScale with a single float
		// sets all three axes, so the scale tween is uniform.
		rVec01 = gameObject.transform.localEulerAngles;
		mSle01 = gameObject.transform.localScale.x;
		SetAnimOne ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	public void SetAnimOne()
	{
		if (mMover) 
		{
			gameObject.SetActive(true);
			Tweener t1 = transform.DOLocalMove(moveVec01,mTime);

			t1.OnComplete(SetStateObj);
		}
		else if (mRotate) {
			transform.DOLocalRotate (rVec01,mTime).OnComplete(SetStateObj);
		} 
		else if (mScale) 
		{
			transform.DOScale (mSle01,mTime).OnComplete(SetStateObj);
		}

	}

	public void SetStateObj()
	{
		if (mMover)
		{
			// The mover is hidden during its 0.001 s snap back to moveVec02 and shown again by
			// SetAnimOne.
			gameObject.SetActive(false);

			Tweener t2 = transform.DOLocalMove (moveVec02, 0.001f);
			t2.OnComplete (SetAnimOne);
		}
		else if (mRotate)
		{
			Tweener t3 = transform.DOLocalRotate (rVec02, mTime);
			t3.OnComplete (SetAnimOne);
		}
		else if (mScale)
		{
			Tweener t4 = transform.DOScale (mSle02, mTime);
			t4.OnComplete (SetAnimOne);
		}
	}



}
