/*
 * UGUIView is a base for views that fetch named children through a ChildContainer on the same
 * object. When the requested component is missing, it adds one. CreateViewOperation loads a UI
 * prefab asset; once the request stops waiting, it instantiates the prefab under the given parent
 * and copies the parent's layer to every descendant. GetView then hands out a component from that
 * instance. Create is the entry point that starts such an operation.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
    public class UGUIView : MonoBehaviour
    {
        protected ChildContainer m_Container;

        public static CreateViewOperation Create(string directory, string assetName, Transform parent)
        {
            return new CreateViewOperation(directory, assetName, parent);
        }

        /// <summary>
        /// Setup must run before GetChildByName, which uses m_Container with no null check.
        /// </summary>
        protected void Setup()
        {
            m_Container = GetComponent<ChildContainer>();
        }

        /// <summary>
        /// Returns null only when the container has no child with that name. Otherwise it returns
        /// the existing T or a newly added one.
        /// </summary>
        protected T GetChildByName<T>(string name) where T : Component
        {
            var child = m_Container.GetChildByName(name);
            if (child == null)
            {
                return null;
            }

            var b = child.GetComponent<T>();
            if (b == null)
            {
                b = child.AddComponent<T>();
            }

            return b;
        }
    }

    public class CreateViewOperation : AssetAsyncOperation
    {
        private AssetBundleLoadAssetOperation m_AssetRequest;
        private Transform m_Parent;
        private GameObject m_GameObject;

        public CreateViewOperation(string directory, string assetName, Transform parent)
        {
            m_Parent = parent;
            m_AssetRequest = AssetBundleUtils.LoadUGUIAsset(directory, assetName);
        }

        protected override bool IsDone()
        {
            // The operation is done as soon as the load request stops waiting, whether it
            // succeeded or failed.
            return !m_AssetRequest.keepWaiting;
        }

        protected override void OnUpdateEnd()
        {
            // On error only m_Error is set and nothing is instantiated, so GetView returns null.
            if (m_AssetRequest.error != null)
            {
                m_Error = "UGUIAssetRequest Error: " + m_AssetRequest.error;
                return;
            }

            // With no parent, the loaded prefab is never instantiated, so GetView returns null.
            if (m_Parent == null)
            {
                return;
            }

            var prefab = m_AssetRequest.GetAsset<GameObject>();
            AssetBundleUtils.ResetShaderInEditor(prefab, true);

            m_GameObject = UnityEngine.Object.Instantiate(prefab);
            m_GameObject.transform.SetParent(m_Parent, false);

            var childlen = m_GameObject.GetComponentsInChildren<Transform>(true);
            var layer = m_Parent.gameObject.layer;
            for (int i = 0, imax = childlen.Length; i < imax; i++)
            {
                if (childlen[i] != null)
                {
                    childlen[i].gameObject.layer = layer;
                }
            }
        }

        /// <summary>
        /// Returns null until the instance exists. After that, it adds T to the root object if T is
        /// missing.
        /// </summary>
        public T GetView<T>() where T : UnityEngine.Component
        {
            if (m_GameObject == null)
            {
                return null;
            }

            T component = m_GameObject.GetComponent<T>();
            if (component == null)
            {
                component = m_GameObject.AddComponent<T>();
            }

            return component;
        }
    }
}
