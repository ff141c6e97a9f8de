/*
 * Tears down the PvP and deck registry singletons, forces a garbage collection and waits on an
 * asset unload when the scene starts, then shows a button that loads the Main scene
 * asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.PvPs;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EmptyMain : MonoBehaviour {

    private bool selected = false;

    IEnumerator Start()
    {
        PvP.Instance.Destroy();
        DeckRegistry.Instance.Destroy();
        System.GC.Collect();
        yield return STResources.UnloadUnusedAssets();
        UnityUtils.StopCoroutineAll();
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(10f, 250f, 200f, 100f), "Back main"))
        {
            // Each click starts its own load coroutine.
            StartCoroutine(JustBack());
        }
    }

    IEnumerator JustBack()
    {
        AsyncOperation loadAsync = SceneManager.LoadSceneAsync("Main");
        yield return loadAsync;
    }

}
