/*
 * Debug view that logs swipe, single-tap and double-tap events from a TouchInput on the same
 * object. It publishes the most recent ones as a comma-separated Instructions string, registered
 * as a binding source with BindingManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Gravity.DataBinding;

public class TouchInputDebug : BindableMonoBehaviour 
{
	private TouchInput touchInput;
	public int maxInstructionNumber = 8;
	private List<string> instructionList;
	private string instructions;
	public string Instructions
	{
		get
		{
			return instructions;
		}
		set
		{
			SetProperty(ref instructions, value, "Instructions");
		}
	}
	
	void Start()
	{
		sb = new StringBuilder();
		instructionList = new List<string>();
		touchInput = GetComponent<TouchInput>();
		touchInput.OnSwipe += touchInput_OnSwipe;
		touchInput.OnSingleTap += touchInput_OnSingleTap;
		touchInput.OnDoubleTap += touchInput_OnDoubleTap;
		BindingManager.Instance.AddSource(this, "TouchInputDebug");
	}
	
	/// <summary>
	/// BindingManager may already be gone during teardown, hence the null check.
	/// </summary>
	void OnDestroy()
	{
		BindingManager bm = BindingManager.Instance;
		if(bm != null)
		{
			bm.RemoveSource(this);
		}
	}

	void touchInput_OnDoubleTap()
	{
		SetInstruction("DoubleTap");
	}

	void touchInput_OnSingleTap()
	{
		SetInstruction("SingleTap");
	}
	
	void touchInput_OnSwipe (TouchInput.SwipeDirection direction)
	{
		SetInstruction(direction.ToString());	
	}
	private StringBuilder sb;
	private void SetInstruction(string instruction)
	{
		// The trim runs before the add, so the list holds up to maxInstructionNumber + 1 entries,
		// e.g. nine with the default of 8.
		if(instructionList.Count > maxInstructionNumber)
		{
			instructionList.RemoveAt(0);
		}
		instructionList.Add(instruction);
		Debug.Log(instruction);
		// The builder is reused; setting Length to zero empties it before the rebuild.
		sb.Length = 0;
		for(int i = 0;i < instructionList.Count;++i)
		{
			if(i != 0)
			{
				sb.Append(", ");
			}
			sb.Append(instructionList[i]);
		}
		Instructions = sb.ToString();
	}
}
