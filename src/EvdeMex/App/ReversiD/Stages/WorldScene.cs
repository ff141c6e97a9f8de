/*
 * Keeps one shared battle world: Initialize creates an empty World root and an instance of the
 * embedded world scene, parents both under a "Battle" object when one exists, and leaves both
 * inactive. It also caches the scene's area blocks, lights and wall children by name. Show turns
 * the world and every direct child of the scene on and enables area block renderers. Hide turns
 * them off, and DestroyWorld destroys both and clears all state so Initialize can build them
 * again.
 */
using UnityEngine;
using System;
using EvdeMex.App.ReversiD.Battles.Views;

namespace EvdeMex.App.ReversiD.Stages
{
    public static class WorldScene
    {
        public static bool IsInitialized { get; set; }
        public static GameObject World { get; private set; }
        public static GameObject Scene { get; private set; }
        public static GameObject Wall { get; private set; }
        public static GameObject AreaBlocks { get; private set; }
        public static GameObject Lights { get; private set; }

        public static void Initialize()
        {
            // Repeated calls do nothing until DestroyWorld resets the flag.
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;
            World = new GameObject("World");
            GameObject battleObj = GameObject.Find("Battle");
            if (battleObj != null)
            {
                World.transform.parent = battleObj.transform;
            }
            World.transform.rotation = Quaternion.Euler(new Vector3(270, 180, 0));
            // Both roots stay inactive until Show.
            World.SetActive(false);
            Scene = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.WorldScene);
            Scene.name = "WorldScene";
            // The world scene's own parts, looked up by name in the instance just made.
            AreaBlocks = Scene.transform.Find("AreaBlocks").gameObject;
            Lights = Scene.transform.Find("Lights").gameObject;
            Wall = Scene.transform.Find("WorldWall").gameObject;
            Scene.SetActive(false);
            if (battleObj != null)
            {
                Scene.transform.parent = battleObj.transform;
            }
        }

        public static void DestroyWorld()
        {
            // Destroying a null reference here does nothing, so calling this before Initialize
            // only resets the state.
            UnityEngine.Object.Destroy(World);
            UnityEngine.Object.Destroy(Scene);
            World = null;
            Scene = null;
            Wall = null;
            AreaBlocks = null;
            Lights = null;
            IsInitialized = false;
        }

        public static void Hide()
        {
            // Hide checks for null, so it is safe before Initialize or after DestroyWorld; Show
            // has no such checks.
            if (World != null)
            {
                World.SetActive(false);
            }
            if (Scene != null)
            {
                Scene.SetActive(false);
            }
        }

        public static void Show()
        {
            World.SetActive(true);
            Scene.SetActive(true);

            // In order to work Battle/WorldScene setting properly.
            Transform battleSceneTransform = Scene.transform;
            for (var i = 0; i < battleSceneTransform.childCount; i++)
            {
                GameObject child = battleSceneTransform.GetChild(i).gameObject;
                child.SetActive(true);
            }

            // Looked up by global name rather than through the cached AreaBlocks, and only
            // renderers on its direct children are enabled.
            Transform children = GameObject.Find("AreaBlocks").transform;
            for (var i = 0; i < children.childCount; i++)
            {
                GameObject child = children.GetChild(i).gameObject;
                Renderer renderer = child.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.enabled = true;
                }
            }
        }
    }
}
