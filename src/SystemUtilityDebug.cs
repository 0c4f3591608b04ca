/*
 * Draws a draggable IMGUI window where text can be typed, copied to the clipboard, or replaced by
 * the clipboard's contents through SystemUtility.
 */
using System;
using Gravity.Platform;
using UnityEngine;

public class SystemUtilityDebug : MonoBehaviour
{
	public Rect windowRect = new Rect(10f, 10f, 500f, 500f);
	public string content;
	public int windowID;

	private void OnGUI()
	{
		GUILayout.Window(this.windowID, this.windowRect, DebugWindow, "System Utility Debug");
	}

	private void DebugWindow(int id)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Content", GUILayout.Width(100f));
		this.content = GUILayout.TextField(this.content);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Clipboard", GUILayout.Width(100f));
		if (GUILayout.Button("Copy"))
		{
			SystemUtility.Instance.SetClipboard(this.content);
		}
		if (GUILayout.Button("Paste"))
		{
            // Reading the clipboard works through a callback, which overwrites content; the text
            // field shows the new text when it is next drawn.
            SystemUtility.Instance.GetClipboard((Action<string>)delegate(string x)
			{
				this.content = x;
			});
		}
		GUILayout.EndHorizontal();
		GUI.DragWindow();
	}
}
