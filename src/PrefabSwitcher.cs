/*
 * At start, enables one of two assigned objects by the battle camera's height: m_CameraZoomOFF
 * above 20, m_CameraZoomON otherwise.
 */
using UnityEngine;

/// <summary>
///   カメラの高さで猛毒タイルのエフェクトを使い分ける
/// </summary>

public class PrefabSwitcher : MonoBehaviour
{
    private Camera m_BattleMainCam;
    public GameObject m_CameraZoomON;
    public GameObject m_CameraZoomOFF;

    private void Start()
    {
        // バトル
        m_BattleMainCam = GameObject.Find("BattleMainCam").GetComponent<Camera>();

        // A height of exactly 20 takes the m_CameraZoomON branch.
        if (m_BattleMainCam.transform.position.y > 20f)
        {
            m_CameraZoomOFF.SetActive(true);
        }
        else
        {
            m_CameraZoomON.SetActive(true);
        }
    }
}
