/*
 * Destroys this component and its GameObject the given number of seconds after Time is assigned.
 */
using UnityEngine;

// パーティクルに寿命を与えるやつ
public class LifeTime : MonoBehaviour
{

	// 寿命を設定する
	public float Time
	{
		set { Invoke("KillMe", value); }
	}

	// 消す
	void KillMe()
	{
		Destroy(this);
		Destroy(gameObject);
	}

}
