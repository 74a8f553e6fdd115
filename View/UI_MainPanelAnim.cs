/*
 * Slides UI icons downward once each. LoadAir adds this component to every child of
 * manifestationObj, gives each child a random sprite and a duration of 1 or 2 s, and starts
 * SetAnimOne. SetAnimOne tweens the icon down by movelength, then SetStateObj hides it, clears
 * mMover and snaps it back to its Awake position. The SetAnimOne chained after that snap does
 * nothing until mMover is set again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_MainpanelAnim : MonoBehaviour {

	public Vector3 vectorStatr;
	public Vector3 move01;
	public float movelength = 450;
	public bool mMover = false;
	public float mTime;

	public Sprite[] mEleSprites = new Sprite[20];

	public GameObject manifestationObj;
	private string airplaneIcon = "0,6,9,10,11,12,13,18,19,20,23,25,26,28,29,52";



	void Awake()
	{
		// Captures the resting position that SetStateObj snaps back to.
		vectorStatr = transform.localPosition;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetAnimOne()
	{
		if (mMover)
		{
         
				gameObject.SetActive(true);
			Tweener t1 = transform.DOLocalMoveY(-movelength, mTime);
			t1.OnComplete(SetStateObj);
		}
         
	}

	public void SetStateObj()
	{
		if (mMover)
		{
			gameObject.SetActive(false);
			mMover = false;

			Tweener t1 = transform.DOLocalMove (vectorStatr, 0.01f);
			t1.OnComplete (SetAnimOne);
		}
	}



	public void LoadAir()
	{
		for (int i = 0; i < manifestationObj.transform.childCount; i++) 
        {
				var aa = manifestationObj.transform.GetChild(i).gameObject;
				// If the child is active, AddComponent runs Awake at once, so vectorStatr already
				// holds the child's position when move01 is built from it.
				aa.AddComponent<UI_MainpanelAnim> ();

			// The index array is rebuilt on every pass and only entry i is read; its values index
			// mEleSprites, which holds 20 entries by default.
			int[] bb = GameDefine.GetRandomUnrepeatArray (0, 19, manifestationObj.transform.childCount);

			var pp = manifestationObj.transform.GetChild (i).GetComponent<Image>();
			var aCOMPONENT = mEleSprites[bb [i]];
			
			pp.overrideSprite = aCOMPONENT;
			
			var bbaa = aa.GetComponent<UI_MainpanelAnim> ();
			System.Random ran = new System.Random();
			int aa1 = ran.Next(80,160);
			
			float aa2 = (float)aa1;
			

			bbaa.move01 = new Vector3(bbaa.vectorStatr.x + aa2,bbaa.vectorStatr.y,0);
			
			// A freshly added component has mTime 0, so adding ranok (1 or 2) gives a 1 or 2 s
			// slide.
			int ranok = ran.Next(1,3);
			bbaa.mTime = bbaa.mTime+ranok;
			
			bbaa.mMover = true;
			bbaa.SetAnimOne ();

        }
	}
}
