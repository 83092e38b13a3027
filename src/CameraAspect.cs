/*
 * Letterboxes or pillarboxes the attached camera so its viewport keeps the x_aspect:y_aspect ratio
 * on any screen, computing the normalized rect once in Awake.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour {
	/// <summary>
	/// カメラの描画比率（横）
	/// </summary>
	public float x_aspect = 9;
	/// <summary>
	/// カメラの描画比率（縦）
	/// </summary>
	public float y_aspect = 16;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// カメラの描画比率を計算する
		var camera = GetComponent<Camera>();
		var rect = calcAspect(x_aspect, y_aspect);
		camera.rect = rect;
	}

	/// <summary>
	/// カメラの描画比率を計算
	/// </summary>
	/// <param name="width">描画比率（横）</param>
	/// <param name="height">描画比率（縦）</param>
	private Rect calcAspect(float width, float height)
	{
		var targetAspect = width / height;
		var currentAspect = (float) Screen.width / (float) Screen.height;
		var magRate = currentAspect / targetAspect;

		var viewportRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

		// A magRate below 1 means the screen is narrower than the target, so full width is kept
		// and bars go above and below; e.g. a 0.5 screen against 0.5625 gives magRate 0.889,
		// height 0.889 and y 0.056.
		if (1.0f > magRate)
		{
			viewportRect.x = 0f;
			viewportRect.y = (1.0f - magRate) / 2.0f;
			viewportRect.width = 1.0f;
			viewportRect.height = magRate;
		}
		else
		{
			var newWidth = 1.0f / magRate;
			viewportRect.x = (1.0f - newWidth) / 2.0f;
			viewportRect.y = 0;
			viewportRect.width = newWidth;
			viewportRect.height = 1.0f;
		}

		return viewportRect;
	}
}
