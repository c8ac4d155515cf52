/*
 * Makes the attached camera produce depth, rendering into a quarter-resolution depth render
 * texture; because of ExecuteInEditMode this also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraDepth : MonoBehaviour {

	private Camera curCam;
	public Renderer m_WaterRenderer;

	void Start () {
		curCam = this.GetComponent<Camera>();
		InitCam();
	}

	private void InitCam()
	{
		if (curCam.depthTextureMode == DepthTextureMode.None) 
		{
			curCam.depthTextureMode = DepthTextureMode.Depth;
			curCam.targetTexture = new RenderTexture(Screen.width / 4, Screen.height / 4, 0, RenderTextureFormat.Depth);
		}
	}
}
