/*
 * Drives a Unity battle camera rig: a singleton MonoBehaviour whose child Camera moves between a
 * fixed overview pose and zoomed shots of board cells. Awake must run before Reset, because it
 * finds the child camera, picks the camera's local offset from the screen aspect, and creates the
 * look-at target that Reset and UpdateTo aim at. Zoom and combo shots are built as coroutine
 * sequences from Routine2 helpers: a DollyZoom component is attached to the camera, and UpdateTo
 * then eases position and look-at each frame and notifies registered ICameraMoveListenr objects.
 * Revert chooses its way back from the shot recorded in the current field.
 */
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implemented by objects that need a call on every frame UpdateTo moves the rig, and once more
/// when the move settles.
/// </summary>
public interface ICameraMoveListenr
{
    void OnMoveCamera();
}

public class CameraWork : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the rig wakes and after it is
    /// destroyed.
    /// </summary>
    public static CameraWork Instance { get; private set; }
    /// <summary>
    /// This is the Camera component on the rig's first child. It is static, so OnDestroy destroys
    /// it and sets it to null for every user.
    /// </summary>
    public static Camera Camera { get; set; }

    public const float ZOOM_IN_TIME = 0.7f;
    public const float ZOOM_OUT_TIME = 0.6f;
    public const float COMBO_TIME = 0.6f;

    // カメラ撮影時の座標
    public static readonly float INIT_FOV = 15.6f;
    public static readonly Vector3 INIT_CAMERA_LOC = new Vector3(-48.4f, 123.3f, 48.4f);
    public static readonly Vector3 INIT_LOOKAT = new Vector3(-1.3f, 0, 1.3f);

    /// <summary>
    /// The child camera's local offset inside the rig. Awake sets it from the screen aspect, and
    /// Reset, the bounce return and UpdateTo (when given a fov) move the camera back to it.
    /// </summary>
    public static Vector3 CAMERA_INTER_LOCATION = Vector3.zero;

    public static readonly Vector3 PERSPECTIVE_LOC = new Vector3(-45.7f, 125.3f, 45.7f);

    public static readonly float ZOOM_FOV = 26.2f;
    public static readonly Vector3 ZOOM_CAMERA_LOC = new Vector3(-50f, 1f, 50f);


    private GameObject curLookAtTrg;
    /// <summary>
    /// Holds the last shot started. Revert compares it by exact Vector3 equality with
    /// PERSPECTIVE_LOC and ZOOM_CAMERA_LOC to pick its return path.
    /// </summary>
    private Vector3 current;

    private List<ICameraMoveListenr> _listners = new List<ICameraMoveListenr>();

    public bool IsZoom { get; private set; }

    public CameraLayout Layout { get; private set; }
    /// <summary>
    /// Holds the most recently added DollyZoom so RemoveDollyZoom can destroy it.
    /// </summary>
    private DollyZoom dzoom = null;




    void Awake()
    {
        Instance = this;
        // CAMERA_INTER_LOCATIONを切り替え
        Camera = transform.GetChild(0).GetComponent<Camera>();
        // On a tall screen the camera sits 16 units back along the rig's local z. Otherwise it
        // sits at the rig's origin.
        if (ReversidUtils.IsVerticalLongScreen(Screen.width, Screen.height))
        {
            CAMERA_INTER_LOCATION = new Vector3(0f, 0f, -16f);
        }
        else
        {
            CAMERA_INTER_LOCATION = Vector3.zero;
        }
        
        // カメラの注視点を設定.
        curLookAtTrg = new GameObject("curLookAtTrg");
        // この注視点はシーンの位置になくてはならないので
        // 親をベースゲームオブジェクトに設定する.
        GameObject unityObject = GameObject.Find("Battle");
        // If no "Battle" object exists, the look-at target stays at the scene root.
        if (unityObject != null)
        {
            curLookAtTrg.transform.parent = unityObject.transform;
        }
        curLookAtTrg.transform.position = CameraWork.INIT_LOOKAT;
    }
    
    void OnDestroy()
    {
        Instance = null;
        // This destroys the Camera component, not its GameObject.
        UnityEngine.Object.Destroy(Camera);
        Camera = null;
        UnityEngine.Object.Destroy(Layout);
        Layout = null;
        this._listners = null;
    }
    void Start ()
    {
        // Reset relies on Camera and curLookAtTrg, which are both set in Awake.
        Reset();
        // Layout is only added here, so layout registrations made before Start are dropped by the
        // null checks below.
        this.Layout = this.gameObject.AddComponent<CameraLayout>();
    }
    
    public void Reset()
    {
        Camera.fieldOfView = CameraWork.INIT_FOV;

        Camera.transform.localPosition = CameraWork.CAMERA_INTER_LOCATION;

        Camera.enabled = true;

        transform.position = CameraWork.INIT_CAMERA_LOC;

        // The rig aims at wherever curLookAtTrg currently is, and Reset does not move the target
        // back to INIT_LOOKAT.
        Vector3 forward = curLookAtTrg.transform.position - transform.position;
        transform.localRotation = Quaternion.LookRotation(forward);
    }
    
    public void RegisterLayoutObj(ILayoutElement layoutObj)
    {
        if (Layout == null)
        {
            return;
        }

        Layout.Register(layoutObj);
    }

    public void UnRegisterLayoutObj(ILayoutElement layoutObj)
    {
        if (Layout == null)
        {
            return;
        }

        Layout.UnRegister(layoutObj);
    }
    
    
    
    /// <summary>
    /// スキルを使わない時
    /// </summary>
    /// <returns></returns>
    public IEnumerator Zoom_For_NoSkill()
    {
        // 特にやることはなし
        yield return null;
    }


    /// <summary>
    /// Places the camera 50 units from the cell, turned about the y axis by up to 40°, at a fixed
    /// height of 5.2. For example, with the cell at the origin and an angle of 0, dir is
    /// (-50,1,50). Normalizing and scaling gives about (-35.4,0.7,35.4), so the camera ends at
    /// (-35.4,5.2,35.4).
    /// </summary>
    public IEnumerator ZoomToFigure(Vector3 targetCellLoc)
    {
        // Records the zoom shot so that Revert later takes the ToInitialLocation path.
        current = CameraWork.ZOOM_CAMERA_LOC;

        IsZoom = true;

        Vector3 zoomLookat = targetCellLoc + new Vector3(0, 6.5f, 0);
        float angleVec2 = MathUtils.AngleVec2(targetCellLoc, CameraWork.ZOOM_CAMERA_LOC);
        // The clamp keeps the turn applied below within -40° to 40°.
        angleVec2 = Mathf.Clamp(angleVec2, -1f, 1f);
        // 特定のセルから引数angleの傾き分ずらしてカメラの位置を決定する.
        Vector3 dir = CameraWork.ZOOM_CAMERA_LOC - targetCellLoc;
        dir = Quaternion.Euler(new Vector3(0, angleVec2 * 40f, 0)) * dir;
        dir.Normalize();
        dir *= 50.0f;
        Vector3 zoomCamera = targetCellLoc + dir;
        zoomCamera.y = 5.2f;
        
        // The dolly zoom and the move run side by side. UpdateTo first snaps the rig to
        // ZOOM_CAMERA_LOC, and with a null fov it leaves the field of view to DollyZoom.
        return Routine2.Parallel(
            AddDollyZoom(
                targetCellLoc,
                ZOOM_FOV,
                0.0f,
                0.1f
            ),
            UpdateTo(
                null,
                CameraWork.ZOOM_CAMERA_LOC,
                zoomCamera,
                zoomLookat,
                CameraWork.ZOOM_IN_TIME
            )
        );
    }
    
    /// <summary>
    /// Frames both cells from the side of the one nearer the camera. For example, with primary at
    /// (10,0,0) and secondary at the origin, lookAt is (5,7,0) and dir is (10,0,0). Turning it 30°
    /// about up and scaling to 35 gives (30.3,0,-17.5), so the camera ends at (35.3,10,-17.5).
    /// </summary>
    public IEnumerator Combo(Vector3 primary, Vector3 secondary)
    {
        Vector3 lookAt = Vector3.Lerp(primary, secondary, 0.5f);
        lookAt.y = 7f;

        float len_1 = Vector3.Distance(transform.position, primary);
        float len_2 = Vector3.Distance(transform.position, secondary);

        Vector3 dir;
        // On equal distances the else branch is taken, so the camera goes to the secondary side.
        if (len_1 < len_2)
        {
            // primaryに近いのでprimaryを先に撮影する.
            dir = primary - secondary;
        }
        else
        {
            // secondaryに近いのでsecondaryを先に撮影する.
            dir = secondary - primary;
        }

        Quaternion quaternion = Quaternion.AngleAxis(30.0f, Vector3.up);
        dir = quaternion * dir;
        dir.Normalize ();
        dir *= 35;
        dir = lookAt + dir;
        dir.y = 10f;

        // The old dolly zoom is removed before the new one targets secondary. The move starts from
        // the rig's present position, and current is left unchanged.
        return Routine2.Serial(
            RemoveDollyZoom(),
            AddDollyZoom(
                secondary,
                45.0f,
                0.0f,
                0.05f
            ),
            UpdateTo(null, null, dir, lookAt, CameraWork.COMBO_TIME)
        );
    }

    /// <summary>
    /// 初期位置へ戻す処理.
    /// </summary>
    public IEnumerator Revert()
    {        
        IsZoom = false;
        if (current == CameraWork.PERSPECTIVE_LOC)
        {
            return this.ToInitialLocationWithBounce();
        }
        if (current == CameraWork.ZOOM_CAMERA_LOC)
        {
            return this.ToInitialLocation();
        }
        current = Vector3.zero;
        return Routine2.Empty();
    }
    
    private IEnumerator ToInitialLocationWithBounce()
    {
        // The start poses are captured in OnStart, so the tween begins from where the rig is when
        // it actually starts, not when this routine is built.
        Vector3? from = null; 
        Vector3? from2 = null; 
        return Routine2.Serial(
            Tween.Create(0.0f, 1.0f, 0.5f, 0.0f, Easing.easeInOutBack)
                .OnStart(() => {
                    from = transform.position;
                    from2 = Camera.transform.localPosition;
                })
                .OnUpdate((v) => {
                    transform.position = MathUtils.Vector3Lerp(from.Value, CameraWork.INIT_CAMERA_LOC, v);
                    Camera.transform.localPosition = MathUtils.Vector3Lerp(from2.Value, CameraWork.CAMERA_INTER_LOCATION, v);
                })
                .ToRoutine(),
            Routine2.Func(() => {
                // After the tween, Reset snaps the field of view, local offset and rotation to
                // their initial values.
                Reset();
            })
        );
    }

    private IEnumerator ToInitialLocation(float? time = null)
    {
        float timeValue = time.HasValue ? time.Value : CameraWork.ZOOM_OUT_TIME;

        // Passing INIT_FOV makes UpdateTo also ease the field of view and the camera's local
        // offset back.
        return Routine2.Serial(
            RemoveDollyZoom(),
            UpdateTo(CameraWork.INIT_FOV, null, CameraWork.INIT_CAMERA_LOC, CameraWork.INIT_LOOKAT, timeValue)
        );
    }

    private IEnumerator AddDollyZoom(
        Vector3 targetCellLoc,
        float fov,
        float delay,
        float speed
    )
    {
        return Routine2.Func(() =>
        {
            // Each call attaches a new DollyZoom to the camera's GameObject and keeps it in dzoom.
            dzoom = Camera.gameObject.AddComponent<DollyZoom>();
            dzoom.Target = targetCellLoc;
            dzoom.Exec(
                fov, // 目的のFOV
                delay, // 遅延
                speed // スピード
            );
        });
    }

    private IEnumerator RemoveDollyZoom()
    {
        return Routine2.Func(() =>
        {
            if (dzoom != null)
            {
                GameObject.Destroy(dzoom);
            }
        });
    }

    /// <summary>
    /// Eases the rig toward newPosition over animTime, using easeOutExpo on t/animTime. The look-at
    /// target moves linearly by the eased factor, and the rotation is recomputed each frame to face
    /// it. A fov argument also eases the field of view and the camera's local offset. Final values
    /// are set after the loop because the last frame's t can stop short of animTime.
    /// </summary>
    private IEnumerator UpdateTo(float? fov, Vector3? stPosition, Vector3 newPosition, Vector3 lookAtTarget, float animTime)
    {
        if (stPosition != null)
        {
            transform.position = stPosition.Value;
        }

		// 注視点を取得しておく.
		var curLookAtTrgPos = curLookAtTrg.transform.position;
        var curPos = transform.position;
        var curPos_local = Camera.transform.localPosition;
        var fovBegin = Camera.fieldOfView;

        float t = 0f;
        while (t <= animTime)
        {
            var zeroOne = EaseType.easeOutExpo(0, 1, t / animTime);

            var v3d = Vector3.Lerp(curLookAtTrgPos, lookAtTarget, zeroOne);
            curLookAtTrg.transform.position = v3d;
            // Vector3.Slerp interpolates direction and length about the world origin, so the rig
            // follows an arc rather than a straight line.
            transform.position = Vector3.Slerp(curPos, newPosition, zeroOne);
            transform.rotation = Quaternion.LookRotation(v3d - transform.position);

            if (fov != null)
            {
                Camera.fieldOfView = Mathf.Lerp(fovBegin, fov.Value, zeroOne);
                Camera.transform.localPosition = Vector3.Lerp(curPos_local, CameraWork.CAMERA_INTER_LOCATION, zeroOne);
            }


			// Time advances after the frame is applied, so the first frame renders at t = 0.
			t += Time.deltaTime;

			// カメラの動きをブロードキャストして新たにエフェクトできる.
			this.BroadcastOnMoveCameraEvent();

			yield return null;
        }
        
        transform.position = newPosition;
        transform.rotation = Quaternion.LookRotation(lookAtTarget - newPosition);
        if (fov != null)
        {
            Camera.fieldOfView = fov.Value;
        }
        curLookAtTrg.transform.position = lookAtTarget;

		// カメラの動きをブロードキャストして新たにエフェクトできる.
		this.BroadcastOnMoveCameraEvent();
	}

	public void AddListener(ICameraMoveListenr listener)
	{
		// Duplicate registrations are ignored.
		if (this._listners.Contains(listener) == true)
		{
			return;
		}

		this._listners.Add(listener);
	}

	public void RemoveListener(ICameraMoveListenr listener)
	{
		if (this._listners.Contains(listener) == false)
		{
			return;
		}

		this._listners.Remove(listener);
	}

	internal void BroadcastOnMoveCameraEvent()
	{
		// A listener must not add or remove listeners inside OnMoveCamera, because changing a List
		// during foreach throws.
		foreach(var listener in this._listners)
		{
			listener.OnMoveCamera();
		}
	}
}
