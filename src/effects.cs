/*
 * Lets an animation remove its own object by passing it to the camera's s2df_main_cam kill.
 */
using UnityEngine;

public class effects : MonoBehaviour {

	private s2df_main_cam GC_main;

	void Awake ()
	{
		GC_main = Camera.main.GetComponent<s2df_main_cam>();
	}

	public void end_animation()
	{
		GC_main.kill(this.gameObject);
	}
}
