/*
 * An Effect that removes itself with Kill about 1.05 seconds after it is initialized.
 * SetNumberValue replaces its displayed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackText : Effect 
{

	private float time;
	public Text numberValue;


	public void SetNumberValue(string value)
	{
		if (numberValue.text != null)
			numberValue.text = value;

	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		time = 0f;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Once time passes 1.05 the counter stops advancing, so Kill is reached only on the frame
		// that crosses it.
		if(time < 1.05f)
		{
			time+= Time.deltaTime;

			if (time > 1.05f)
				Kill();
		}
	}
}
