/*
 * Reveals a UILabel's text one character at a time and reports completion through TapFinished.
 * Text assigned before Start is captured, and text assigned later needs ResetTapLableText.
 */
using UnityEngine;

[AddComponentMenu("CustomComponent/TapLabel")]
[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class TapLabel : MonoBehaviour 
{
	public float detalTime = 0.02f;
	
	private float fNextTime = 0.0f;
	private UILabel BindLabel = null;
	private string TextCopy = "";
	private int tapIndex = 0;
	private bool finished = false;
	
	public bool TapFinished{
		get { return finished; }
	}
	
	void Start ()
	{
		BindLabel = GetComponent<UILabel>();
		if( BindLabel != null ) 
		{
			TextCopy = BindLabel.text;
			tapIndex = 0;
			fNextTime = 0.0f;
			finished = false;
		}
		
		// Caps the interval at 0.02 seconds, so larger values set in the inspector are lowered.
		if(detalTime > 0.02f){
			detalTime = 0.02f;
		}
	}
	
	void Update() 
	{
		if(BindLabel == null) return;
		if(TextCopy.Length <= 0 || tapIndex >= TextCopy.Length)
		{
			finished = true;
			return;
		}

		// Real time is used, so the reveal keeps going even while Time.timeScale is zero.
		float fTime = Time.realtimeSinceStartup;
		if( fTime > fNextTime ) 
		{
			BindLabel.text = TextCopy.Substring(0, tapIndex + 1);
			++tapIndex;
			fNextTime = fTime + detalTime;
		}
	}
	
	public void ResetTapLableText()
	{
		if( BindLabel != null ) 
		{
			tapIndex = 0;
			fNextTime = 0.0f;
			finished = false;
			// Captures whatever text the label holds at this moment, so assign the new text first.
			TextCopy = BindLabel.text;
		}
	}
	
	private void Reset()
	{
		if( BindLabel != null ) 
		{
			tapIndex = 0;
			fNextTime = 0.0f;
			finished = false;
		}
	}
	
	public void ShowImmediate()
	{
		if( BindLabel != null ) 
		{
			tapIndex = TextCopy.Length;
			fNextTime = 0.0f;
			finished = true;
			BindLabel.text = TextCopy;
		}
	}	
}
