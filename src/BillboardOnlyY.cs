/*
 * Keeps the object turned toward the battle camera about the vertical axis only, aiming at the
 * camera's X and Z at the object's own height, once in Awake and again every frame.
 */
using UnityEngine;

/// <summary>
/// カメラの方向に向く  // Y方向には向かない
/// </summary>

public class BillboardOnlyY : MonoBehaviour
{
    public GameObject MainCam;  // カメラ

    private void Awake()
    {
        // If no object has this name when Awake runs, the next line throws.
        MainCam = GameObject.Find("BattleMainCam");

        var camPos = new Vector3(MainCam.transform.position.x, this.transform.position.y, MainCam.transform.position.z);
        this.transform.LookAt(camPos);
    }

    private void Update () {
        var camPos = new Vector3(MainCam.transform.position.x, this.transform.position.y, MainCam.transform.position.z);
        this.transform.LookAt(camPos);
    }
}
