/*
 * Saves one camera frame as a PNG when the R key is pressed. Update creates a screen-sized render
 * target and a readback texture, points the camera at the target and sets mState to 1. The next
 * OnPostRender sees that state and saves the frame. It then writes UtilRender/ScreenGrabber.png
 * under the persistent data path, replacing any earlier capture. Finally it detaches the target
 * and sets mState back to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;

public class ScreenGrabber : MonoBehaviour 
{
    /// <summary>
    /// 0 waits for the key and 1 means a capture is armed. While a capture is armed, further
    /// presses are ignored.
    /// </summary>
    int mState;

    RenderTexture mRenderTexture;
    Texture2D mDestTexture;
    Camera mCamera;

    // Use this for initialization
    void Start()
    {
        mState = 0;
        mCamera = gameObject.GetComponent<Camera>();
        mCamera.clearFlags = CameraClearFlags.SolidColor;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("r") && mState == 0)
        {
            mRenderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
            mRenderTexture.Create();
            mCamera.targetTexture = mRenderTexture;
            mDestTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            mCamera.rect = new Rect(0f, 0f, 1.0f, 1.0f);
            mCamera.clearFlags = CameraClearFlags.SolidColor;

            mState = 1;
        }
    }

    void OnPostRender()
    {
        if (mState == 1)
        {
            SaveTexture("ScreenGrabber");
        }
    }

    void SaveTexture(string name)
    {
        RenderTexture.active = mRenderTexture;

        byte[] bytes = null;

        // ReadPixels copies from RenderTexture.active, which was set just above, so it reads the
        // camera's render target.
        mDestTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        bytes = mDestTexture.EncodeToPNG();

        StringBuilder strBuilder = new StringBuilder(1024);

        strBuilder.Length = 0;
        strBuilder.Append(Application.persistentDataPath);
        strBuilder.Append("/");
        strBuilder.Append("UtilRender");
        if (!Directory.Exists(strBuilder.ToString()))
        {
            Directory.CreateDirectory(strBuilder.ToString());
        }
        strBuilder.Append("/");
        strBuilder.Append(name);
        strBuilder.Append(".png");

        File.WriteAllBytes(strBuilder.ToString(), bytes);

        mDestTexture = null;
        mRenderTexture = null;
        mCamera.targetTexture = null;

        mState = 0;
    }
}
