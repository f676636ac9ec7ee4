/*
 * Clones ArrayObject into an xCount by yCount by zCount grid parented to this object, then
 * destroys the template. Each copy is offset by the axis steps, jittered on each axis within
 * ±positionRandomness, and yawed within ±angleRandomness degrees. By default this runs in Awake. A
 * repeat call with generated set first destroys the earlier copies.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]

public class GenerateArray : MonoBehaviour{
	
	public GameObject ArrayObject;
	
	public bool generateOnStart = true;
	
	public bool generated = false;
	
	public Array generatedObjects;
	
	public int xCount = 4;
	
	public Vector3 xOffset = new Vector3(3,0,0);
	
	public int yCount = 1;
	
	public Vector3 yOffset = new Vector3(0,3,0);
	
	public int zCount = 4;
	
	public Vector3 zOffset = new Vector3(0,0,3);
	
	public float angleRandomness = 4;
	
	public Vector3 positionRandomness = Vector3.zero;
	
	public void Awake (){
		generatedObjects = new Array();
		if(generateOnStart)Generate();
	}
	
	public void Generate (){
		if(!ArrayObject) return;
		if(generated){
			for(int i =0;i<generatedObjects.length;i++){
				Destroy((Object)generatedObjects[i]);
			}
			generatedObjects = new Array();
		}
		
		for(int k = 0;k<zCount;k++){
		for(int j = 0;j<yCount;j++){
		for(int i = 0;i<xCount;i++){
			// For example, with the defaults and i=2, j=0, k=3, a copy lands at the template
			// position plus (6,0,9) before jitter; the defaults make 16 copies.
			GameObject tmp = (GameObject)Instantiate(ArrayObject,ArrayObject.transform.position + xOffset * i + yOffset * j + zOffset * k+new Vector3(Random.Range(positionRandomness.x*-1,positionRandomness.x),Random.Range(positionRandomness.y*-1,positionRandomness.y),Random.Range(positionRandomness.z*-1,positionRandomness.z)),ArrayObject.transform.rotation * Quaternion.Euler(0,Random.Range(angleRandomness*-1,angleRandomness),0));
			tmp.transform.parent = transform;
			tmp.name+=("-"+i+"x"+j+"x"+k);
			generatedObjects.Add(tmp);
		}}}
		generated = true;
		Destroy(ArrayObject);
	}
	
	public void Main (){}
}
