/*
 * Creates one instance of a serialized prefab as a child of this object, placed at the local
 * origin. It then copies this object's layer onto the instance and every descendant, inactive ones
 * included. Start triggers this, and other code may call InstantiateIfRequired earlier; the guard
 * makes repeat calls do nothing.
 */
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
    public class PrefabContainer : MonoBehaviour
    {
        [SerializeField] private GameObject m_Prefab;

        private GameObject m_Instance;

        private void Start()
        {
            InstantiateIfRequired();
        }

        public void InstantiateIfRequired()
        {
            // Unity's == treats a destroyed instance as null, so a later call builds a new one.
            if (m_Instance != null)
            {
                return;
            }

            AssetBundleUtils.ResetShaderInEditor(m_Prefab, true);
            var parent = transform;
            m_Instance = Instantiate(m_Prefab);
            var thisTransform = m_Instance.transform;
            // Passing false keeps the prefab's local values instead of its world placement.
            thisTransform.SetParent(parent, false);
            thisTransform.localPosition = Vector3.zero;
            var childlen = thisTransform.GetComponentsInChildren<Transform>(true);
            foreach (var child in childlen)
            {
                child.gameObject.layer = gameObject.layer;
            }
        }
    }
}
