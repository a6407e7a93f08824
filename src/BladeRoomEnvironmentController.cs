/*
 * Drives two Unity transforms from the shared BladeRoomModel state. The constructor subscribes to
 * the model's "change" event. onModelChange then starts a BasicTween of the environment's local Z
 * toward 0 for "chooseBlade" or toward modifyEnvironmentZ for "modifyBlade". Update must be called
 * every frame: it advances that tween while _tweening is set and eases the blade toward the pose
 * for the current state. onTweenComplete and Exit clear the flag, and Exit also removes the
 * listeners.
 */
using UnityEngine;

public class BladeRoomEnvironmentController
{
	
	private Transform environmentTransform;
	private Transform bladeTransform;
	/// <summary>
	/// Target local Z of the environment in "modifyBlade"; the "chooseBlade" state tweens it back
	/// to 0 instead.
	/// </summary>
	private float modifyEnvironmentZ = -0.75f;
	private float modifyBladeY = 0.26f;
	private float modifyBladeZ = -0.94f;
	private float modifyBladeRotationX = 15;
	private float chooseBladeY = 0.15f;
	private float chooseBladeZ = -0.55f;
	private float chooseBladeRotationX = 10;
	
	private BladeRoomModel model;
	
	private BasicTween environmentTween;
	/// <summary>
	/// Guards Update, since environmentTween stays null until the model first reports one of the
	/// two handled states.
	/// </summary>
	private bool _tweening = false;
	
	public BladeRoomEnvironmentController (Transform environmentTransform, Transform bladeTransform)
	{
		this.environmentTransform = environmentTransform;
		this.bladeTransform = bladeTransform;
		model = BladeRoomModel.Instance;
		model.AddEventListener("change", onModelChange);
	}
	
	private void onModelChange()
	{
		switch(model.State)
		{
		case "chooseBlade":
			environmentTween = new BasicTween(environmentTransform.localPosition.z, 0, 0.75f, Ease.ExpoEaseOut);
			environmentTransform.localPosition = new Vector3(environmentTransform.localPosition.x, environmentTransform.localPosition.y, environmentTween.value);
			environmentTween.AddEventListener("complete", onTweenComplete);
			_tweening = true;
			break;
			
		case "modifyBlade":
			environmentTween = new BasicTween(environmentTransform.localPosition.z, modifyEnvironmentZ, 0.75f, Ease.ExpoEaseOut);
			environmentTransform.localPosition = new Vector3(environmentTransform.localPosition.x, environmentTransform.localPosition.y, environmentTween.value);
			environmentTween.AddEventListener("complete", onTweenComplete);
			_tweening = true;
			break;
		}	
	}
	
	public void Update()
	{
		if(_tweening)
		{
			float value = environmentTween.Update();
			environmentTransform.localPosition = new Vector3(environmentTransform.localPosition.x, environmentTransform.localPosition.y, value);
		}
		
		// Any state other than "modifyBlade" falls through to the choose-blade pose.
		float targetY = chooseBladeY;
		float targetZ = chooseBladeZ;
		float targetRotationX = chooseBladeRotationX;
		
		// Each frame closes 20% of the remaining gap, e.g. BladeY going from 0.15 toward 0.26
		// moves by 0.022 to 0.172 on the first frame.
		float ease = 0.2f;
		
		if(model.State == "modifyBlade")
		{
			targetY = modifyBladeY;
			targetZ = modifyBladeZ;
			targetRotationX = modifyBladeRotationX;
		}
		
		BladeY += (targetY - BladeY) * ease;
		BladeZ += (targetZ - BladeZ) * ease;
		BladeRotationX += (targetRotationX - BladeRotationX) * ease;
	}
	
	private float BladeY
	{
		get { return bladeTransform.localPosition.y; }
		set { bladeTransform.localPosition = new Vector3(bladeTransform.localPosition.x, value, bladeTransform.localPosition.z); }
	}
	
	private float BladeZ
	{
		get { return bladeTransform.localPosition.z; }
		set { bladeTransform.localPosition = new Vector3(bladeTransform.localPosition.x, bladeTransform.localPosition.y, value); }
	}
	
	private float BladeRotationX
	{
		get { return bladeTransform.localEulerAngles.x; }
		// Writing replaces the whole rotation, so the Y and Z Euler angles are reset to 0.
		set { bladeTransform.localEulerAngles = new Vector3(value, 0, 0); }
	}
	
	public void Exit()
	{
		model.RemoveEventListener("change", onModelChange);
		if(environmentTween != null)
		{
			environmentTween.RemoveEventListener("complete", onTweenComplete);
		}
		_tweening = false;
	}
	
	private void onTweenComplete()
	{
		environmentTween.RemoveEventListener("complete", onTweenComplete);
		_tweening = false;
	}
}
