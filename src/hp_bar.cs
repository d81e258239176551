/*
 * Drives a bar whose fill is scaled along x to a fraction from 0 to 1, and can switch once to a
 * kombi layout with four cooldown markers. Awake caches the fill's renderer and transform, so fill
 * must be assigned before Awake. ini_kombi_bar swaps the sprites and sets is_kombi; onCD and
 * readyCD hide or show a marker only after that.
 */
using UnityEngine;

public class hp_bar : MonoBehaviour {
	
	public GameObject fill;
	private SpriteRenderer fillSpriteRen;
	private Transform fillTransform;
	public GameObject background;
	
	//kombi
	public GameObject kBG2;
	public GameObject kCD1;
	public GameObject kCD2;
	public GameObject kCD3;
	public GameObject kCD4;
	/// <summary>
	/// Must hold four sprites, where index 0 to 3 go to kCD1 to kCD4.
	/// </summary>
	public Sprite[] kombi_cd = new Sprite[4];
	public bool is_kombi;
	public Sprite kombi_bg;
	public Sprite kombi_hp;
	public Sprite kombi_bg2;
	
	void Awake ()
	{
		fillSpriteRen = fill.GetComponent<SpriteRenderer>();
		fillTransform = fill.transform;
	}
	
	public void update_fill (float perc)
	{
		// A NaN value keeps the last width. Other values are clamped, so 1.4 becomes 1 and -0.2
		// becomes 0.
		if (fill == null || float.IsNaN(perc)) {return;}
		
		float perc_ = perc;
		if (perc_ < 0.0f) {perc_ = 0.0f;} else
		if (perc_ > 1.0f) {perc_ = 1.0f;}
		
		Vector3 _size = fillTransform.localScale;
		_size.x = perc_;
		fillTransform.localScale = _size;
	}
	
	public void onCD(int i)
	{
		if (!is_kombi) {return;}
		// An i of 0 to 2 picks markers 1 to 3, and any other value, including a negative one,
		// picks kCD4.
		if (i == 0) {kCD1.SetActive(false);}
		else if (i == 1) {kCD2.SetActive(false);}
		else if (i == 2) {kCD3.SetActive(false);}
		else {kCD4.SetActive(false);}
	}
	
	public void readyCD(int i)
	{
		if (!is_kombi) {return;}
		if (i == 0) {kCD1.SetActive(true);}
		else if (i == 1) {kCD2.SetActive(true);}
		else if (i == 2) {kCD3.SetActive(true);}
		else {kCD4.SetActive(true);}
	}
	
	public void set_fill_color (Color new_col)
	{
		if (fill == null) {return;}
		fillSpriteRen.color = new_col;
	}
	
	public void ini_kombi_bar()
	{
		if (fill == null || background == null || kBG2 == null || 
			kCD1 == null || kCD2 == null || kCD3 == null || kCD4 == null) {return;}
		
		// A second call returns here, so the sprites are swapped only once.
		if (is_kombi) {return;} else {is_kombi = true;}
		
		background.GetComponent<SpriteRenderer>().sprite = kombi_bg;
		fill.GetComponent<SpriteRenderer>().sprite = kombi_hp;
		kBG2.GetComponent<SpriteRenderer>().sprite = kombi_bg2;
		kCD1.GetComponent<SpriteRenderer>().sprite = kombi_cd[0];
		kCD2.GetComponent<SpriteRenderer>().sprite = kombi_cd[1];
		kCD3.GetComponent<SpriteRenderer>().sprite = kombi_cd[2];
		kCD4.GetComponent<SpriteRenderer>().sprite = kombi_cd[3];
	}
}
