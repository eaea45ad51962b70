/*
 * Holds two titles and four text strings for one tutorial.
 */
using UnityEngine;

[System.Serializable]
public class Tutorial
{
	public string title1;
	public string title2;
	
	public string text1;
	public string text2;
	public string text3;
	public string text4;
}
