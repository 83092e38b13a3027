/*
 * Moves this object so that, in viewCamera's space, it sits over the spot where target appears in
 * targetCamera's view. While a target is set, Update recomputes the position each frame from the
 * target's 0..1 viewport coordinates, scaled to a range centered on zero.
 */
using UnityEngine;

namespace Battle
{
/// <summary>
/// 2Dカーソルをあらわす。
/// </summary>
/// <summary>
/// 任意のカメラの視点で2Dの目標物の座標を取得し、任意のカメラの視点の2D座標に表現する
/// </summary>
public class Target2DScreen : MonoBehaviour
{
	[SerializeField] private Camera targetCamera;
	[SerializeField] private Camera viewCamera;
	[SerializeField] private Transform target;

	private Transform myTrans;
	/// <summary>
	/// 座標更新
	/// </summary>
  	private void Update()
	{
		// ターゲットが指定されていない場合 何もしない
		if (target == null)
		{
			return;
		}

		PositionUpdate();
	}

    public void SetTarget(Transform _target, Camera _targetCamera, Camera _viewCamera) {
        target = _target;
        targetCamera = _targetCamera;
        viewCamera = _viewCamera;
    }

    /// <summary>
    /// The position can also be recalculated from the inspector context menu, which needs all three
    /// references assigned.
    /// </summary>
    [ContextMenu("PositionUpdate")]
	private void PositionUpdate()
	{
        float z = -10; // 画面手前の座標

        // Targetがワールド空間内でどこにあるか
        Vector2 canvasPos = targetCamera.WorldToViewportPoint(target.position);

        // z軸が-10の場合Cameraの視錐台の前面上に現れる
        // ワールド空間でのz軸
        Vector3 worldPos = viewCamera.ScreenToWorldPoint(new Vector3(0,0,z));

        // The transform is cached on first use, because this method can run from the context menu
        // as well as from Update.
        if (myTrans == null) myTrans = gameObject.transform;

        // This maps viewport c in 0..1 to (2c-1)·w. For example, c=0.75 and w=5 gives (3.75-2.5)·2
        // = 2.5, and c=0.5 always gives 0.
        myTrans.position = new Vector3(((canvasPos.x * worldPos.x) - (worldPos.x * 0.5f)) * 2,
                                        ((canvasPos.y * worldPos.y) - (worldPos.y * 0.5f)) * 2,
                                        0);
	}
}
}
