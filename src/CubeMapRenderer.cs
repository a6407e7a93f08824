/*
 * Renders the attached camera's surroundings into a 128-pixel cubemap once and saves its six faces
 * as PNG files. Update does the render on the first frame that has a camera. OnPostRender of that
 * same frame copies each face through one reused texture into the CubeMaps folder under the
 * persistent data path. Clearing the camera reference afterwards stops Update from rendering
 * again, so later OnPostRender calls do nothing.
 */
using UnityEngine;
using System.IO;

public class CubeMapRenderer : MonoBehaviour {

	private Camera mCamera;
	private Cubemap mCubemap;
	private RenderTexture mRenderTexture;
	private bool mRenderReady;

	void Start() {
		mCamera = GetComponent<Camera>();
	}

	void Update() {
		if (( mCamera != null ) && ( mRenderReady == false )) {
			mCubemap = new Cubemap(128, TextureFormat.RGB24, false);
			mCamera.RenderToCubemap(mCubemap);
			mRenderReady = true;
		}
	}

	void OnPostRender() {
		SaveTexture("DigitalArena");
	}

	private void SaveTexture(string name) {	
		if ( mRenderReady ) {
			// Each face is copied into this one texture and encoded before the next face
			// overwrites it.
			Texture2D tex = new Texture2D(mCubemap.width, mCubemap.height, TextureFormat.RGB24, false);
			tex.SetPixels(mCubemap.GetPixels(CubemapFace.PositiveX));
			byte[] bytes = tex.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_PositiveX.png", bytes);

			tex.SetPixels(mCubemap.GetPixels(CubemapFace.NegativeX));
			bytes = tex.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_NegativeX.png", bytes);

			tex.SetPixels(mCubemap.GetPixels(CubemapFace.PositiveY));
			bytes = tex.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_PositiveY.png", bytes);

			tex.SetPixels(mCubemap.GetPixels(CubemapFace.NegativeY));
			bytes = tex.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_NegativeY.png", bytes);

			tex.SetPixels(mCubemap.GetPixels(CubemapFace.PositiveZ));
			bytes = tex.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_PositiveZ.png", bytes);

			tex.SetPixels(mCubemap.GetPixels(CubemapFace.NegativeZ));
			bytes = tex.EncodeToPNG();
			File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_NegativeZ.png", bytes);

			DestroyImmediate(tex);

			mCamera = null;
			mRenderReady = false;
		}
	}
}
