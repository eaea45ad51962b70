/*
 * Plays the attached audio source when the scene starts: if an object named PermanentVariable
 * exists, it plays only when musicOn and mainMenuMusic are both set; otherwise it always plays.
 */
using UnityEngine;

[System.Serializable]
public class BgMusic : MonoBehaviour {

	public SoundPlayer soundPlayer;
	public PermanentVariable permanentVariable;

	public bool mainMenuMusic;

	public virtual void Start () {
		GameObject gameobject = GameObject.Find("PermanentVariable");
		if(gameobject != null){
			permanentVariable = (PermanentVariable) gameobject.GetComponent("PermanentVariable");
			if(permanentVariable.musicOn && mainMenuMusic){
				this.audio.Play();
			}
		}else{
			this.audio.Play();
		}
	}
	
	public virtual void Update () {}
}
