using UnityEngine;
using System.Collections;

[System.Serializable]

public class SoundPlayer
{
	
	Hashtable soundFiles;
	AudioSource soundClip;
	bool soundOn;
	//The AudioSource should be added prior to creation of this class and should be assigned at the point of instantiation.
	public SoundPlayer (AudioSource audio)
	{
		soundFiles = new Hashtable();
		soundClip = audio;
	}
	public virtual void setSound(bool onOff)
	{
		soundOn = onOff;
	}
	public virtual void loadSound(string soundName, string path)
	{
		// Reloading a name replaces its clip; a missing or non-clip resource stores null.
		soundFiles[soundName] = Resources.Load(path, typeof(AudioClip)) as AudioClip;
	}
	public virtual void play(string soundName, bool loop)
	{
		// A name never loaded reads as null from the Hashtable, so play does nothing; soundOn
		// starts false, so nothing plays until setSound(true).
		if(soundFiles[soundName] != null && soundOn)
		{
		soundClip.clip = (AudioClip)soundFiles[soundName];
		soundClip.loop = loop;
		soundClip.Play();
		}
		
	}
	public virtual void stop()
	{
	soundClip.Stop();
	}
}
