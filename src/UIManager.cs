/*
 * Owns the UI camera, the UI root and three full-screen overlay images, and animates screen fades
 * and flashes. Initialize must run first, because Update and the fade and flash methods use the
 * objects it builds. Since it is not a component, its owner has to call Update with the frame
 * time. FadeIn, FadeOut and PlayScreenFlash only set up the state that Update then steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager {
	public delegate void FadeCompleteDelegate ();
	private enum FadeState{INACTIVE,FADING_IN,FADING_OUT}

	private const float k_cameraPos = -1f;
	private const float k_frontFadeImagePos = -0.5f;
	private const float k_backFadeImagePos = 10.0f;

	private GameObject mUIRootObj;
	private GameObject mUICameraObj;
	private Camera mUICamera;
	private GameObject mBackFadeImageObj;
	private Image mBackFadeImage;
	private GameObject mFrontFadeImageObj;
	private Image mFrontFadeImage;
	private GameObject mScreenFlashImageObj;
	private Image mScreenFlashImage;
	private Material mScreenFlashMaterial;
	
	private Color mScreenFlashColor = Color.white;
	/// <summary>
	/// A flash time of 1 or more means no flash is playing, and 10 is the idle value.
	/// </summary>
	private float mScreenFlashTime = 10f;
	private float mScreenFlashTimeMultiplier = 1f;
	
	private FadeCompleteDelegate mFadeCompleteDelegate;
	private bool mFadeWorld;
	private bool mFadeUI;
	private FadeState mFadeState;
	private float mFadeRate = 1f;
	private float mFadeValue;
	private static UIManager s_Instance;

	public static UIManager Instance {
		get{
			if(s_Instance == null){
				s_Instance = new UIManager();
			}
			return s_Instance;
		}
	}		

	public Transform UICameraTransform{ 
		get {
			return mUICameraObj.transform;
		}
	}

	public Camera UICamera{
		get{ 
			return mUICamera;
		}
	}

	public void Initialize(){	
		mUICameraObj = new GameObject("UICamera");
		mUICamera = mUICameraObj.AddComponent<Camera>();
		// The camera clears only depth, so it draws over whatever earlier cameras rendered, and
		// its culling mask limits it to the UI layer.
		mUICamera.clearFlags = CameraClearFlags.Depth;
		mUICamera.cullingMask = (1 << LayerMask.NameToLayer("UI"));
		mUICamera.orthographic = true;

		mUIRootObj = DialogManager.Instance.CreateUIRoot(mUICamera);
		mUIRootObj.layer = LayerMask.NameToLayer("UI");
		DialogManager.Instance.SetDialogParents(mUIRootObj.transform, mUIRootObj.transform, mUIRootObj.transform);
		DialogManager.Instance.SetGetUIScaleDelegate(GetUIScale);

		// Create Screen-flash Image
		{
			mScreenFlashImageObj = new GameObject("ScreenFlashImage");
			RectTransform rectT = mScreenFlashImageObj.AddComponent<RectTransform>();
			rectT.anchorMin = Vector2.zero;
			rectT.anchorMax = Vector2.one;
			mScreenFlashImageObj.transform.SetParent(mUIRootObj.transform,false);
			mScreenFlashImageObj.layer = LayerMask.NameToLayer("UI");
			rectT.localPosition = new Vector3(0f, 0f, k_backFadeImagePos);
			
			mScreenFlashImage = mScreenFlashImageObj.AddComponent<Image>();
			mScreenFlashImage.color = Color.white;
			// The flash image stays white. Its visibility comes from the _MainColor alpha of the
			// loaded material, which starts at 0, and sorting order 101 puts it above both fade
			// images.
			mScreenFlashImage.material = Resources.Load<Material>("VFX/UI/ScreenFlashMat");
			mScreenFlashMaterial = mScreenFlashImage.material;
			mScreenFlashMaterial.SetColor("_MainColor", new Color(1f, 1f, 1f, 0f));
			
			Canvas canvas = mScreenFlashImageObj.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 101;
		}
		
		// Create backFade Image
		{
		mBackFadeImageObj = new GameObject("BackFadeImage");
		RectTransform rectT = mBackFadeImageObj.AddComponent<RectTransform>();
		rectT.anchorMin = Vector2.zero;
		rectT.anchorMax = Vector2.one;
		mBackFadeImageObj.transform.SetParent(mUIRootObj.transform,false);
		mBackFadeImageObj.layer = LayerMask.NameToLayer("UI");
		rectT.localPosition = new Vector3(0f, 0f, k_backFadeImagePos);

		mBackFadeImage = mBackFadeImageObj.AddComponent<Image>();
		// Both fade images start opaque black, so the screen stays covered until a fade towards 0
		// runs on them.
		mBackFadeImage.color = Color.black;
		
		Canvas canvas = mBackFadeImageObj.AddComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingOrder = -100;
		}
		
 			
		// Create frontFade Image
		{
		mFrontFadeImageObj = new GameObject("FrontFadeImage");
		RectTransform rectT = mFrontFadeImageObj.AddComponent<RectTransform>();
		rectT.anchorMin = Vector2.zero;
		rectT.anchorMax = Vector2.one;
		mFrontFadeImageObj.transform.SetParent(mUIRootObj.transform,false);
		mFrontFadeImageObj.layer = LayerMask.NameToLayer("UI");
		rectT.localPosition = new Vector3(0f, 0f, k_frontFadeImagePos);

		mFrontFadeImage = mFrontFadeImageObj.AddComponent<Image>();
		mFrontFadeImage.color = Color.black;

		Canvas canvas = mFrontFadeImageObj.AddComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingOrder = 100;
		}
	}
		

	public void Update(float dTime)
	{
		// A fade runs from 1 to 0 (in) or 0 to 1 (out) and is clamped at the end; the callback is
		// cleared before it fires once, so a fade it starts keeps its own delegate.
		if(mFadeState != FadeState.INACTIVE){
			bool fadeComplete = false;

			if(mFadeState == FadeState.FADING_IN){
				mFadeValue -= dTime * mFadeRate;

				if(mFadeValue <= 0f){
					mFadeValue = 0f;
					fadeComplete = true;
				}
			}
			else{
				mFadeValue += dTime * mFadeRate;

				if(mFadeValue >= 1f){
					mFadeValue = 1f;
					fadeComplete = true;
				}
			}

			// The world flag drives the back image and the ui flag drives the front one; an image
			// whose flag is off keeps its last color. The state is not reset when a fade ends, so
			// later updates reapply the end value.
			if(mFadeWorld){
				mBackFadeImage.color = new Color(0f, 0f, 0f, mFadeValue);
			}
			if(mFadeUI){
				mFrontFadeImage.color = new Color(0f, 0f, 0f, mFadeValue);
			}

			if(fadeComplete == true && mFadeCompleteDelegate != null){
				FadeCompleteDelegate fadeCompleteDelegate = mFadeCompleteDelegate;
				mFadeCompleteDelegate = null;
				fadeCompleteDelegate();
			}
		}
		
		// The flash alpha follows sin(-π/2 + 1.5πt) × 0.5 + 0.5. It rises from 0 to full at two
		// thirds of the duration, falls back to 0.5 at t = 1 and is then cut to 0. For a 0.3
		// second flash, the peak comes at 0.2 seconds.
		if ( mScreenFlashTime < 1 ) {
			mScreenFlashTime += dTime*mScreenFlashTimeMultiplier;
			if ( mScreenFlashTime >= 1 ) {
				mScreenFlashTime = 10;
				mScreenFlashMaterial.SetColor("_MainColor", new Color(1, 1, 1, 0));
			}
			else {
				float alpha = Mathf.Sin(-Mathf.PI/2+ mScreenFlashTime*1.5f*Mathf.PI )*0.5f + 0.5f;
				mScreenFlashMaterial.SetColor("_MainColor", new Color(mScreenFlashColor.r, mScreenFlashColor.g, mScreenFlashColor.b, alpha));
			}
		}
	}

	/// <summary>
	/// Runs from opaque (1) to clear (0) at a rate of 1/time per unit of dTime, so a 0.5 time moves
	/// 2 per unit. A time of 0.01 or less makes the fade finish on the next normal Update. A new
	/// fade replaces any callback still pending, and that callback is then never called.
	/// </summary>
	public void FadeIn(bool world, bool ui, float time, FadeCompleteDelegate fadeCompleteDelegate = null){
		mFadeWorld = world;
		mFadeUI = ui;
		mFadeCompleteDelegate = fadeCompleteDelegate;
		mFadeValue = 1f;
		mFadeState = FadeState.FADING_IN;

		if(time > 0.01f){
			mFadeRate = 1f / time;
		}
		else{
			mFadeRate = 100000f;
		}
	}

	/// <summary>
	/// Same as FadeIn, but it runs from clear (0) to opaque (1), and the callback has no default.
	/// </summary>
	public void FadeOut(bool world, bool ui, float time, FadeCompleteDelegate fadeCompleteDelegate){
		mFadeWorld = world;
		mFadeUI = ui;
		mFadeCompleteDelegate = fadeCompleteDelegate;
		mFadeValue = 0f;
		mFadeState = FadeState.FADING_OUT;

		if(time > 0.01f){
			mFadeRate = 1f / time;
		}
		else{
			mFadeRate = 100000f;
		}
	}

	/// <summary>
	/// Passed to DialogManager in Initialize, and it reports only the root's X scale.
	/// </summary>
	private float GetUIScale(){
		return mUIRootObj.GetComponent<RectTransform>().localScale.x;
	}
	
	public void PlayScreenFlash(Color color, float duration) {
		mScreenFlashTime = 0;
		mScreenFlashColor = color;
		// The duration uses the same units as the dTime given to Update, since the flash time
		// advances by dTime divided by duration.
		mScreenFlashTimeMultiplier = 1/duration;
	}

	// Grabs the root canvas for use by other UI screens (outside of dialogs)
	public Canvas GetRootCanvas() {
		return mUIRootObj.GetComponent<Canvas>();
	}

}
