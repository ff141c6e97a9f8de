using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Models;
using UnityEngine;

/// <summary>
/// Root of the gacha machine scene: its camera, light and the black and white masks the cuts
/// fade with, and the three cuts of the machine's animation played one after another. Setup
/// makes the cuts for a result (cut 3 sends one piece down the belt for each card drawn), Appear
/// starts the first, each cut's end starts the next, and the last one's end calls the complete
/// callback.
/// </summary>
public class GachaMachineMain : MonoBehaviour
{
	private const string CUT_NAME = "GameObject_CC_Cut";
	private const string OTHELLO_NAME = "Othello";
	private const int CUT_COUNT = 3;

	public Light Light;
	public Transform MainCameraTf;
	public Renderer BlackMask;
	public Renderer WhiteMask;

	private List<IGachaMachineCut> mCuts = new List<IGachaMachineCut>();
	private int mCurrentCut = -1;
	private Action mCompleteCallback;

	private void Awake()
	{
		// Parts the scene does not provide are made here, so the cuts always find them.
		if (Light == null)
		{
			Light = CreateChild("Light").AddComponent<Light>();
		}
		if (MainCameraTf == null)
		{
			MainCameraTf = CreateChild("Main Camera").transform;
		}
		if (BlackMask == null)
		{
			BlackMask = CreateChild("BlackMask").AddComponent<MeshRenderer>();
			BlackMask.sharedMaterial = new Material((Shader)null) { color = Color.black };
		}
		if (WhiteMask == null)
		{
			WhiteMask = CreateChild("WhiteMask").AddComponent<MeshRenderer>();
			WhiteMask.sharedMaterial = new Material((Shader)null) { color = Color.white };
		}
		SetBlackMask(false);
		SetWhiteMask(false);
	}

	private void Update()
	{
		if (mCurrentCut >= 0 && mCurrentCut < mCuts.Count)
		{
			mCuts[mCurrentCut].Update(Time.deltaTime);
		}
	}

	/// <summary>
	/// Makes the cuts for the result and gets each ready; completeCallback runs when the last
	/// cut ends.
	/// </summary>
	public IEnumerator Setup(ImmutableGachaResultModel result, Action completeCallback)
	{
		mCompleteCallback = completeCallback;
		string bestRarity = result.BestRartiyType.ToString();

		var cuts = new IGachaMachineCut[] { new GachaMachineCut1(), new GachaMachineCut2(), new GachaMachineCut3() };
		for (int i = 0; i < CUT_COUNT; i++)
		{
			var cutGo = FindOrCreateCut(i + 1, bestRarity);
			var cut = cuts[i];
			var cut3 = cut as GachaMachineCut3;
			if (cut3 != null)
			{
				for (int n = 0; n < result.Cards.Count; n++)
				{
					var othello = CreateChild(OTHELLO_NAME + n, cutGo.transform);
					othello.SetActive(false);
					cut3.Othellos.Add(othello);
				}
			}
			cut.Setup(result, bestRarity, this, cutGo, NextCut);
			cut.Ready();
			mCuts.Add(cut);
			yield return null;
		}
	}

	/// <summary>
	/// Starts the first cut.
	/// </summary>
	public IEnumerator Appear()
	{
		mCurrentCut = -1;
		NextCut();
		yield break;
	}

	public void SetBlackMask(bool active)
	{
		BlackMask.gameObject.SetActive(active);
	}

	public void SetWhiteMask(bool active)
	{
		WhiteMask.gameObject.SetActive(active);
	}

	public void Destroy()
	{
		foreach (var cut in mCuts)
		{
			cut.Destroy();
		}
		mCuts.Clear();
		mCurrentCut = -1;
		mCompleteCallback = null;
	}

	private void NextCut()
	{
		mCurrentCut++;
		if (mCurrentCut < mCuts.Count)
		{
			mCuts[mCurrentCut].Appear();
			return;
		}
		if (mCompleteCallback != null)
		{
			var callback = mCompleteCallback;
			mCompleteCallback = null;
			callback();
		}
	}

	/// <summary>
	/// The cut's object of the scene (GameObject_CC_CutN), or a new one laid out as the cut
	/// looks for it (GameObject_CC_CutN/GameObject_CC_CutN_RARITY/beltconver_anm_RARITY).
	/// </summary>
	private GameObject FindOrCreateCut(int number, string rarity)
	{
		var holder = CreateChild(CUT_NAME + number + "_Root");
		var existing = transform.Find(CUT_NAME + number);
		if (existing != null)
		{
			existing.SetParent(holder.transform, false);
			return holder;
		}
		var cut = CreateChild(CUT_NAME + number, holder.transform);
		var byRarity = CreateChild(CUT_NAME + number + "_" + rarity, cut.transform);
		CreateChild("beltconver_anm_" + rarity, byRarity.transform);
		return holder;
	}

	private GameObject CreateChild(string childName)
	{
		return CreateChild(childName, transform);
	}

	private static GameObject CreateChild(string childName, Transform parent)
	{
		var go = new GameObject(childName);
		go.transform.SetParent(parent, false);
		return go;
	}
}
