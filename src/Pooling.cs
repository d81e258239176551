/*
 * Pre-builds inactive instances of each prefab path in poolPaths and hands them out and takes them
 * back. It keeps one queue per path in Qs at the same index. Lookups match the exact path string,
 * so Remove needs the object's name to equal its path. Create neither activates nor resets an
 * object. ResetObj calls Reset on each known component present.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pooling : MonoBehaviour {
	public GameObject parentPool;
	public string[] poolPaths = new string[]{};

	private List<Queue<GameObject>> Qs = new List<Queue<GameObject>>();
	private int poolSize = 12;
	private int poolSizeEffect = 20;
	private int poolSizeDestr = 150;
	private int poolSizeEnemy = 20;
	private int poolSizeAbyss = 200;

	/// <summary>
	/// Off-screen position for pooled instances.
	/// </summary>
	private Vector2 p = new Vector2(-1000,-1000);

	private void Start () {
		if(poolPaths.Length > 0){
			for(int i=0; i<poolPaths.Length; i++){
				Queue<GameObject> Q = new Queue<GameObject>();
				Qs.Add(Q);
				IniPool(poolPaths[i], Q);
			}
		}
	}

	/// <summary>
	/// Later checks win, so a path containing both "Effects/" and "Enemies/" gets 20.
	/// </summary>
	private void IniPool(string prefabName, Queue<GameObject> Q){
		int count = poolSize;
		if(prefabName.IndexOf("Effects/") >= 0){
			count = poolSizeEffect;
		}
		if(prefabName.IndexOf("Destrs/") >= 0){
			count = poolSizeDestr;
		}
		if(prefabName.IndexOf("Enemies/") >= 0){
			count = poolSizeEnemy;
		}
		if(prefabName.IndexOf("Room/abyss") >= 0){
			count = poolSizeAbyss;
		}
		IniPool(prefabName, Q, count);
	}
	private void IniPool(string prefabName, Queue<GameObject> Q, int count){
		if(count < 1){
			return;
		}
		for(int i=0; i<count; i++){
			GameObject obj = GSF.createObjRaw(parentPool, prefabName, p.x,p.y);
			obj.SetActive(false);
			Q.Enqueue(obj);
		}
	}

	/// <summary>
	/// Builds an extra instance without enqueuing it; the caller decides where it goes.
	/// </summary>
	private GameObject IncreasePoolByOne(int i){
		if(i < 0 || i >= poolPaths.Length){
			return null;
		}
		string name = poolPaths[i];
		GameObject obj = GSF.createObjRaw(parentPool, name, p.x,p.y);
		obj.SetActive(false);
		return obj;
	}

	public void PrintPool(){
		if(poolPaths.Length <= 0){
			return;
		}
		string text = string.Empty;
		for(int i=0; i<poolPaths.Length; i++){
			text += poolPaths[i]+", "+Qs[i].Count+"\n";
		}
		print(text);
	}

	public GameObject Create(string prefabName){
		int i = getPoolIndex(prefabName);
		if(i < 0 || i >= poolPaths.Length){
			return null;
		}
		Queue<GameObject> Q = Qs[i];
		GameObject obj;
		// When the queue is empty, the pool grows by one instead of failing.
		if(Q.Count <= 0){
			obj = IncreasePoolByOne(i);
		}else{
			obj = Q.Dequeue();
		}
		return obj;
	}

	public bool Remove(GameObject obj){
		int i = getPoolIndex(obj.name);
		if(i < 0 || i >= poolPaths.Length){
			return false;
		}
		Queue<GameObject> Q = Qs[i];
		obj_unit ou = obj.GetComponent<obj_unit>();
		if(ou){
			// Bosses are not taken back. A fresh instance replaces them so the queue count stays
			// level, and the boss object is left untouched.
			if(ou.is_boss || ou.is_bossAd){
				Q.Enqueue(IncreasePoolByOne(i));
				return false;
			}
		}
		obj.SetActive(false);
		obj.transform.parent = parentPool.transform;
		Q.Enqueue(obj);
		return true;
	}
	
	public void ResetObj(GameObject obj){
		if(obj.GetComponent<obj>()){
			obj.GetComponent<obj>().Reset();
		}
		if(obj.GetComponent<obj_shot>()){
			obj.GetComponent<obj_shot>().Reset();
		}
		if(obj.GetComponent<obj_unit>()){
			obj.GetComponent<obj_unit>().Reset();
		}
		if(obj.GetComponent<obj_destr>()){
			obj.GetComponent<obj_destr>().Reset();
		}
		if(obj.GetComponent<AI_unit>()){
			obj.GetComponent<AI_unit>().Reset();
		}
		if(obj.GetComponent<AnimationSimple>()){
			obj.GetComponent<AnimationSimple>().Reset();
		}
		if(obj.GetComponent<AnimationController>()){
			obj.GetComponent<AnimationController>().Reset();
		}
	}

	/// <summary>
	/// j always equals i; the first matching path wins.
	/// </summary>
	private int getPoolIndex(string prefabName){
		int j = -1;
		for(int i=0; i<poolPaths.Length; i++){
			j ++;
			if(poolPaths[i] == prefabName){
				return j;
			}
		}
		return -1;
	}
}
