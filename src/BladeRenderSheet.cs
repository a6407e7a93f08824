/*
 * Renders one blade configuration into a PNG sheet over several frames with the attached camera.
 * Assigning a configuration makes Update load the three parts under a holder and stack them. After
 * that, each state re-poses the holder and moves the camera viewport, so that frame's render lands
 * in its own region of the camera's target texture. After the eighth step OnPostRender reads the
 * texture back and saves it, and the next Update destroys the parts and goes idle. The state
 * counter is the only link between the two callbacks.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class BladeRenderSheet : MonoBehaviour {

	/// <summary>
	/// Each flag decides whether that part is active while rendering. With both the middle and
	/// bottom flags off, only the upper half of the sheet is saved.
	/// </summary>
	public bool mRenderTop = true;
	public bool mRenderMiddle = true;
	public bool mRenderBottom = true;

	/// <summary>
	/// Setting this starts a run, and the run clears it at the end. Start clears it too, so a value
	/// set before Start is dropped.
	/// </summary>
	public BladeConfiguration mBladeConfiguration;

	private TextMesh mTextMesh;
	private TextMesh mTopNameMesh;

	private int mLayerId;
	/// <summary>
	/// 0 is idle, and 1 to 8 pick the pose and viewport for that frame. 9 tells OnPostRender the
	/// sheet is complete, and any value above 8 sends Update into cleanup.
	/// </summary>
	private int mState;
	private BladeLayer mTop;
	private BladeDisk mMiddle;
	private BladeDriver mBottom;
	private RenderTexture mRenderTexture;
	private Texture2D mDestTexture;	
	private Texture2D mDestHalfTexture;	
	private Transform mHolder;
	private Camera mCamera;
	private Quaternion mRotation;

	void Start() {
		mBladeConfiguration = null;
		mState = 0;
		mLayerId = LayerMask.NameToLayer("Offscreen 3D");
		mCamera = gameObject.GetComponent<Camera>();

		mRenderTexture = mCamera.targetTexture;
		mDestTexture = new Texture2D(1536, 2048, TextureFormat.RGBA32, false);
		mDestHalfTexture = new Texture2D(1536, 1024, TextureFormat.RGBA32, false);

		transform.position = new Vector3(0f, 100f, 0f);
		mHolder = transform.GetChild(0);
		mTextMesh = transform.GetChild(1).GetComponent<TextMesh>();
		mTopNameMesh = transform.GetChild(2).GetComponent<TextMesh>();

		mTop = null;
		mMiddle = null;
		mBottom = null;
		mRotation = new Quaternion();
		mCamera.clearFlags = CameraClearFlags.SolidColor;
		mTextMesh.text = string.Empty;
	}

	void Update() {
		// The first frame renders the whole blade tilted 15 degrees about X into the upper-left
		// region, which is half the width and half the height, with both labels shown.
		if ( mBladeConfiguration != null &&	mTop == null ) {
			LoadBladeConfiguration();
			mRotation.eulerAngles = new Vector3(-15,0,0);
			mHolder.localRotation = mRotation;
			mCamera.rect = new Rect(0,0.5f,0.5f,0.5f);
			mCamera.clearFlags = CameraClearFlags.Skybox;
			mState = 1;
		}
		else if ( mState != 0 ) {

			// Each case sets up the render of the same frame. Viewport rects start at the
			// bottom-left, so a y of 0.5 and above is the upper half of the sheet.
			switch ( mState ) {
			case 1:
			{
				mTextMesh.text = string.Empty;
				mTopNameMesh.text = string.Empty;

				mRotation.eulerAngles = new Vector3(-90,0,0);
				mHolder.localRotation = mRotation;
				mCamera.rect = new Rect(0.5f,0.75f,0.25f,0.25f);
				mState++;
				break;
			}
			case 2:
			{
				mHolder.localRotation = Quaternion.identity;
				mCamera.rect = new Rect(0.5f,0.5f,0.25f,0.25f);
				mState++;
				break;
			}
			case 3:
			{
				// Parts not shown are parked at local y 100 on the holder, and the shown part is
				// lowered by half its bound span. For example, TopBound 2 and BottomBound -1 give
				// y -1.5.
				mTop.transform.localPosition = new Vector3(0, (mTop.TopBound-mTop.BottomBound)*-0.5f, 0);
				mMiddle.transform.localPosition = new Vector3(0, 100, 0);
				mBottom.transform.localPosition = new Vector3(0, 100, 0);
				mRotation.eulerAngles = new Vector3(-90,0,0);
				mHolder.localRotation = mRotation;
				mCamera.rect = new Rect(0,0.25f,0.25f,0.25f);
				mState++;
				break;
			}
			case 4:
			{
				mHolder.localRotation = Quaternion.identity;
				mCamera.rect = new Rect(0,0,0.25f,0.25f);
				mState++;
				break;
			}
			case 5:
			{	
				mTop.transform.localPosition = new Vector3(0, 100, 0);
				mMiddle.transform.localPosition = new Vector3(0, (mMiddle.TopBound-mMiddle.BottomBound)*-0.5f, 0);
				mBottom.transform.localPosition = new Vector3(0, 100, 0);

				mRotation.eulerAngles = new Vector3(-80,-10,0);
				mHolder.localRotation = mRotation;
				mCamera.rect = new Rect(0.25f,0.25f,0.25f,0.25f);
				mState++;
				break;
			}
			case 6:
			{
				mHolder.localRotation = Quaternion.identity;
				mCamera.rect = new Rect(0.25f,0,0.25f,0.25f);
				mState++;
				break;
			}
			case 7:
			{	
				mTop.transform.localPosition = new Vector3(0, 100, 0);
				mMiddle.transform.localPosition = new Vector3(0, 100, 0);
				mBottom.transform.localPosition = new Vector3(0, (mBottom.TopBound-mBottom.BottomBound)*-0.5f, 0);

				mRotation.eulerAngles = new Vector3(-90,0,0);
				mHolder.localRotation = mRotation;
				mCamera.rect = new Rect(0.5f,0.25f,0.25f,0.25f);
				mState++;
				break;
			}
			case 8:
			{
				mHolder.localRotation = Quaternion.identity;
				mCamera.rect = new Rect(0.5f,0,0.25f,0.25f);
				mState++;
				break;
			}
			default:
			{
				// Destroy takes effect only at the end of the frame, so the parts are also
				// deactivated now. Clearing every reference lets the next configuration trigger a
				// fresh load.
				mTop.gameObject.SetActive(false);
				mMiddle.gameObject.SetActive(false);
				mBottom.gameObject.SetActive(false);

				GameObject.Destroy(mTop.gameObject);
				GameObject.Destroy(mMiddle.gameObject);
				GameObject.Destroy(mBottom.gameObject);

				mTop = null;
				mMiddle = null;
				mBottom = null;
				mBladeConfiguration = null;
				mCamera.clearFlags = CameraClearFlags.SolidColor;
				mCamera.rect = new Rect(0,0,1,1);
				mState = 0;
				break;
			}
			}
		}
	}

	void OnPostRender() {
		// Runs after the camera has drawn the state-9 frame, which fills the last region. It runs
		// before the next Update clears the configuration whose name becomes the file name.
		if ( mState == 9 ) {
			SaveTexture(mBladeConfiguration.ProjectNumItemName);
			mState++;
		}
	}

	/// <summary>
	/// Stacks the parts along Y by their bounds times local Y scale, putting each lower bound where
	/// the previous part ended, then lowers all three by 60 percent of the total height. Bottom
	/// -1..1, middle 0..1 and top 0..2 at scale 1 give 1, 2 and 3, a total of 5 and an adjust of 3,
	/// so they end at -2, -1 and 0.
	/// </summary>
	private void AddWholeBlade() {
		float bottomLowerBound	= mBottom.BottomBound * mBottom.transform.localScale.y;
		float bottomUpperBound	= mBottom.TopBound * mBottom.transform.localScale.y;
		float middleLowerBound	= mMiddle.BottomBound * mMiddle.transform.localScale.y;
		float middleUpperBound	= mMiddle.TopBound * mMiddle.transform.localScale.y;
		float topLowerBound		= mTop.BottomBound * mTop.transform.localScale.y;
		float pos = 0;

		float bottomPos			= pos + (-bottomLowerBound);
		pos += bottomUpperBound-bottomLowerBound;

		float middlePos			= pos + (-middleLowerBound);
		pos += middleUpperBound-middleLowerBound;

		float topPos			= pos + (-topLowerBound);

		float adjust			= (pos + (mTop.TopBound * mTop.transform.localScale.y-topLowerBound))*0.6f;

		mTop.transform.localPosition			= new Vector3(0, topPos-adjust, 0);
		mMiddle.transform.localPosition			= new Vector3(0, middlePos-adjust, 0);
		mBottom.transform.localPosition			= new Vector3(0, bottomPos-adjust, 0);
	}

	private void LoadBladeConfiguration() {
		BladePartId partId;

		partId 			= mBladeConfiguration.Layer.GetBladePartId();
		partId.VariantId = mBladeConfiguration.TopVariant;
		mTop			= BladeManager.Instance.GetBladeTopObj(partId).GetComponent<BladeLayer>();
		mTop.gameObject.layer = mLayerId;
		mTop.transform.parent = mHolder;
		mTop.gameObject.SetActive(mRenderTop);

		partId			= mBladeConfiguration.Disk.GetBladePartId();
		partId.VariantId = mBladeConfiguration.MiddleVariant;
		mMiddle			= BladeManager.Instance.GetBladeMiddleObj(partId).GetComponent<BladeDisk>();
		mMiddle.gameObject.layer = mLayerId;
		mMiddle.transform.parent = mHolder;
		mMiddle.gameObject.SetActive(mRenderMiddle);

		partId 			= mBladeConfiguration.Driver.GetBladePartId();
		partId.VariantId = mBladeConfiguration.BottomVariant;
		mBottom			= BladeManager.Instance.GetBladeBottomObj(partId).GetComponent<BladeDriver>();
		mBottom.gameObject.layer = mLayerId;
		mBottom.transform.parent = mHolder;
		mBottom.gameObject.SetActive(mRenderBottom);

		AddWholeBlade();
		// The labels are cleared again in state 1, so they appear only in the whole-blade view.
		mTextMesh.text = mBladeConfiguration.ProjectNumItemName;
		mTopNameMesh.text = mTop.PartName.ToUpper();
	}

	private void SaveTexture(string name) {
		// ReadPixels copies from the active render texture. The half sheet reads from y 1024, the
		// upper half, and both read sizes assume a 1536 by 2048 target. The file replaces any file
		// with the same name.
		RenderTexture.active = mRenderTexture;
		byte[] bytes = null;
		if ( mRenderMiddle == false && mRenderBottom == false ) {
			mDestHalfTexture.ReadPixels(new Rect(0, 1024, 1536, 1024), 0, 0);
			bytes = mDestHalfTexture.EncodeToPNG();
		}
		else {
			mDestTexture.ReadPixels(new Rect(0, 0, 1536, 2048), 0, 0);
			bytes = mDestTexture.EncodeToPNG();
		}
		StringBuilder sb = new StringBuilder(1024);
		sb.Length = 0;
		sb.Append(Application.persistentDataPath);
		sb.Append("/");
		sb.Append("BladeRenders");
		
		if(!Directory.Exists(sb.ToString())){
			Directory.CreateDirectory(sb.ToString());
		}
		
		sb.Append("/");
		sb.Append(name);
		sb.Append(".png");
		File.WriteAllBytes(sb.ToString(), bytes);
	}
}
