/*
 * Tracks which touch ids are down as bits of one integer. A trick touch counts only while ids 0
 * through 3 are all down and no other id is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = System.Diagnostics.Debug;
using EvdeMex.App.ReversiD.Common;
using TouchScript.Layers;
/// <summary>
/// トリック操作を判定する。画面移動の同時タップを判定したいため
/// </summary>
public class TrickTouchDetector : MonoBehaviour
{
    int downIdBits = 0;
    public bool IsTrickTouched => downIdBits == (1 | 2 | 4 | 8);//同時タップで立つフラグ

    public void Down(int id = 0)
    {
        downIdBits |= 1 << id;
    }
    public void Up(int id = 0)
    {
        downIdBits &= ~(1 << id);
    }
}
