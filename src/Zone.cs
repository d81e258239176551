/*
 * Acts as a trigger area on a child of an AI unit and forwards contacts with other forces to the
 * parent's AI_unit. Awake caches the parent's obj and AI_unit. OnTriggerEnter2D sorts each
 * collider: a danger zone reacts only to shots, while other zones check for destructibles first
 * and then for trigger colliders on units. On exit, only units are reported. Each forwarder drops
 * objects whose obj force matches the parent's.
 */
using UnityEngine;

public class Zone : MonoBehaviour {

	/// <summary>
	/// The index is passed to the AI so it can tell which zone fired; -1 is passed as is if it is
	/// never set.
	/// </summary>
	public int index = -1;
	public bool dangerZone;
	public bool HitGrounded;
	
	private GameObject parent;
	private obj parentObjCompo;
	private AI_unit parentAICompo;
	
    void Awake()
	{
		parent = transform.parent.gameObject;
		parentObjCompo = parent.GetComponent<obj>();
		parentAICompo = parent.GetComponent<AI_unit>();
	}
	
	void UnitEnters(GameObject obj)
	{
		if (parent == null) {return;}
		if (!parentObjCompo || !parentAICompo) {return;}
		
		obj newTarget = obj.GetComponent<obj>();
		if (!newTarget) {return;}
		if (newTarget.force == parentObjCompo.force) {return;}
		
		parentAICompo.ZoneUnitEnters(obj,index);
	}
	
	void UnitLeaves(GameObject obj)
	{
		if (parent == null) {return;}
		if (!parentObjCompo || !parentAICompo) {return;}
		
		obj newTarget = obj.GetComponent<obj>();
		if (!newTarget) {return;}
		if (newTarget.force == parentObjCompo.force) {return;}
		
		parentAICompo.ZoneUnitLeaves(obj,index);
	}
	
	void DestrEnters(GameObject obj)
	{
		if (parent == null) {return;}
		if (!parentObjCompo || !parentAICompo) {return;}
		
		obj newTarget = obj.GetComponent<obj>();
		if (!newTarget) {return;}
		if (newTarget.force == parentObjCompo.force) {return;}
		
		parentAICompo.ZoneDestrEnters(obj,index);
	}

	void ShotEnters(GameObject obj)
	{
		if (parent == null) {return;}
		if (!parentObjCompo || !parentAICompo) {return;}
		
		obj newTarget = obj.GetComponent<obj>();
		if (!newTarget) {return;}
		if (newTarget.force == parentObjCompo.force) {return;}
		
		// Danger gets neither the shot nor the zone index.
		parentAICompo.Danger();
	}

    void OnTriggerEnter2D (Collider2D other)
	{
		if (parent == null) {return;}
		if (!parentAICompo) {return;}

		if (dangerZone)
		{
			if (other.GetComponent<obj_shot>())
			{
				ShotEnters(other.gameObject);
			}
		}else
		if (other.GetComponent<obj_destr>())
		{
			DestrEnters(other.gameObject);
		}else
		if (other.isTrigger && other.GetComponent<obj_unit>())
		{
			UnitEnters(other.gameObject);
		}
	}

    void OnTriggerExit2D (Collider2D other) 
	{
		// Danger zones, and destructibles leaving any zone, produce no exit call.
		if (dangerZone) {return;}
		if (parent == null) {return;}
		if (!parentAICompo) {return;}
		
		if (other.isTrigger && other.GetComponent<obj_unit>())
		{
			UnitLeaves(other.gameObject);
		}
	}
}
