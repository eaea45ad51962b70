using UnityEngine;

[System.Serializable]
public class Initialize : MonoBehaviour {
	
	
	
	/// <summary>
	/// The Find check keeps a second PermanentVariable from being made when this scene loads again,
	/// because the first survives loads.
	/// </summary>
	public void Start () {
		
		var Variable = GameObject.Find("PermanentVariable");
	    if ( Variable == null ) {
			Variable = new GameObject("PermanentVariable");
			Variable.AddComponent("PermanentVariable");
			DontDestroyOnLoad(Variable);
		}
		
	}
	
	public void Update () {
		
	}
	

}
