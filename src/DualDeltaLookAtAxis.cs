/*
 * Drives eye-direction blend shapes from two eye locator objects. Start records the averaged local
 * forward axis of both locators as the rest pose. Each frame, Update takes the change from that
 * rest axis and scales it by 1000. The sign of each scaled component picks one of two opposing
 * blend shapes, and the magnitude becomes that shape's weight; the opposing shape goes back to 0.
 */
using UnityEngine;

public class DualDeltaLookAtAxis : MonoBehaviour {

	[SerializeField]
	[Header("瞳のロケータ")]
	public GameObject LeftLocator;
	public GameObject RightLocator;

	[Header("顔周辺のブレンドシェイプ")]
	[SerializeField]
	public SkinnedMeshRenderer skinnedMeshRenderer;

	[SerializeField]
	[Header("瞳の上下左右のブレンドシェイプの Index")]
	public int UpEyeIndex = 16;
	public int DownEyeIndex = 17;
	public int LeftEyeIndex = 18;
	public int RightEyeIndex = 19;


	/// <summary>
	/// Example: a change of -0.02 on z gives positions.x = 20, which sets the RightEyeIndex shape
	/// to weight 20.
	/// </summary>
	static float multiplierX = 1000f;
	static float multiplierY = 1000f;

	Vector3 orgAxis;
	Quaternion lookAtRotation;


	// Use this for initialization
	void Start () {
		orgAxis = DualEyeAverageAxis();
	}
	
	void Update () {
		if (skinnedMeshRenderer == null) {
			return;
		}
		
		Vector3 averageAxis = DualEyeAverageAxis();
		Vector3 deltaOrg = averageAxis - orgAxis;

		Vector2 positions = new Vector2(-deltaOrg.z * multiplierX, deltaOrg.x * multiplierY);
		int x = positions.x >= 0 ? this.RightEyeIndex : this.LeftEyeIndex;
		int y = positions.y >= 0 ? this.DownEyeIndex : this.UpEyeIndex;
		skinnedMeshRenderer.SetBlendShapeWeight(positions.x >= 0 ? this.LeftEyeIndex : this.RightEyeIndex, 0);
		skinnedMeshRenderer.SetBlendShapeWeight(positions.y >= 0 ? this.UpEyeIndex : this.DownEyeIndex, 0);
		skinnedMeshRenderer.SetBlendShapeWeight(x, Mathf.Abs(positions.x));
		skinnedMeshRenderer.SetBlendShapeWeight(y, Mathf.Abs(positions.y));
	}

	/// <summary>
	/// Returns Vector3.zero when either locator is unassigned, so a missing locator at Start leaves
	/// the rest axis at zero.
	/// </summary>
	Vector3 DualEyeAverageAxis() {
		if (LeftLocator == null || RightLocator == null) {
			return Vector3.zero;
		}
		
		return (LeftLocator.transform.localRotation * Vector3.forward + RightLocator.transform.localRotation * Vector3.forward) / 2;
	}
}
