/*
 * When flickering, the light's range pulses between 90% and 100% of its starting range;
 * randomFlickerDur varies the period and raises the floor.
 */
using UnityEngine;

public class localLight : MonoBehaviour {
	
	public GameObject lightObj;
	
	public bool flickering;
	public bool randomFlickerDur;
	
	Light lightCompo;
	float lightRange;
	float maxLightBonus;
	float durat = 1.5f;
	
	void Awake(){
		lightCompo = lightObj.GetComponent<Light>();
		lightRange = lightCompo.range;
		
		if ( randomFlickerDur ){
			durat *= Random.Range(0.9f, 1.1f);
			maxLightBonus = Random.Range(0, 0.05f);
		}
	}
	
	void Update () {
		if ( flickering ){
			float value = Mathf.PingPong(Time.time, durat);
			// Example: with durat 1.5 and PingPong 0.75 the value is 0.95 plus the bonus, capped
			// at 1.
			value = value / durat * 0.1f + 0.9f + maxLightBonus;
			if ( value > 1f ) value = 1f;
			lightCompo.range = lightRange * value;
		}
	}
}
