/*
 * Groups ten input names, one for each direction and button. The constructor takes them in the
 * same order as the fields.
 */
using UnityEngine;

struct controller {
	public string right;
	public string down;
	public string left;
	public string up;
	public string x;
	public string square;
	public string o;
	public string triangle;
	public string start;
	public string block;
	
	public controller (string _right, string _down, string _left, string _up,
					   string _x, string _squ, string _o, string _tri,
					   string _sta, string _blo)
	{
		right = _right;
		down = _down;
		left = _left;
		up = _up;
		x = _x;
		square = _squ;
		o = _o;
		triangle = _tri;
		start = _sta;
		block = _blo;
	}
}
