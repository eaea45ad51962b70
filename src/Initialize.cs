/*
 * Ensures one PermanentVariable object exists, creating it on first start and keeping it across
 * scene loads.
 */
using UnityEngine;

[System.Serializable]
public class Initialize : MonoBehaviour {
	
	
	
	public void Start () {
		
		var permanentObject = GameObject.Find("PermanentVariable");
	    if ( permanentObject == null ) {
			permanentObject = new GameObject("PermanentVariable");
			permanentObject.AddComponent("PermanentVariable");
			DontDestroyOnLoad(permanentObject);
		}
		
	}
	
	public void Update () {
		
	}
	

}
