/*
 * Shows recent messages in this object's GUIText: Start registers the singleton, Post and
 * PostDebug start a PostMessage coroutine, and PostDebug does nothing before any Messenger has
 * started.
 */
using System;
using System.Collections;
using UnityEngine;

/* Messenger
	A stack of messages that are displayed on the screen as feedback
	about actions in the game.
*/

[Serializable]
public class Messenger : MonoBehaviour
{
	public static Messenger singleton;

	public UnityScript.Lang.Array messages;
	public int maxLines;
	public float postingDelay;
	
	public Messenger()
	{
		this.maxLines = 5;
		this.postingDelay = 8;
	}
	
	public void Start()
	{
		singleton = this;
		messages = new UnityScript.Lang.Array();
	}
	
	public static void PostDebug( string str )
	{
		if (singleton)
			singleton.StartCoroutine(singleton.PostMessage(str));	
	}
	public static void Post( string str )
	{
		singleton.StartCoroutine(singleton.PostMessage(str));	
	}

	/// <summary>
	/// Keeps at most maxLines lines, dropping the oldest, then after postingDelay seconds clears
	/// the text only if no newer post has changed it.
	/// </summary>
	public IEnumerator PostMessage( string str )
	{
		messages.Add(str + "\n");
		if (this.messages.length > this.maxLines)
		{
			this.messages.Shift();
		}
		var newText = string.Empty;
		for (var i = 0; i < this.messages.length; i++)
		{
			newText = newText + this.messages[i];
		}
		if (this.guiText)
		{
			this.guiText.text = newText;
		}
		yield return new WaitForSeconds(this.postingDelay);
		if (this.guiText && this.guiText.text == newText)
		{
			this.guiText.text = string.Empty;
		}
	}
}
