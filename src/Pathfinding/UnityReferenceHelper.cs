/*
 * Keeps a serialized string identifier on a component, creating one when it is empty and replacing
 * it when another instance in the scene holds the same value. Awake and Reset run the same check,
 * so it happens both on load and when the component is added or reset in the editor.
 */
using Pathfinding.Util;
using UnityEngine;

namespace Pathfinding {
    /// <summary>
    /// Holds a GUID which is unique among all UnityReferenceHelper components in the scene.
    /// </summary>
    [HelpURL("http://arongranberg.com/astar/docs/class_pathfinding_1_1_unity_reference_helper.php")]
    [ExecuteInEditMode]
    public class UnityReferenceHelper : MonoBehaviour {
        /// <summary>
        /// Unique identifier of this component.
        /// Created when missing or when another component uses the same value.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        string guid;

        /// <summary>Returns the GUID of this component</summary>
        public string GetGUID () {
            return guid;
        }

        /// <summary>
        /// Makes sure the GUID exists and is unique.
        /// </summary>
        public void Awake () {
            Reset();
        }

        public void Reset () {
            if (string.IsNullOrEmpty(guid)) {
                guid = Pathfinding.Util.Guid.NewGuid().ToString();
                Debug.Log("Created new GUID - " + guid);
            } else {
                // Only this instance gets a new value, and the scan stops at the first match; the
                // new value is not itself checked against the others.
                var helpers = FindObjectsOfType(typeof(UnityReferenceHelper)) as UnityReferenceHelper[];
                for (int i = 0; i < helpers.Length; i++) {
                    if (helpers[i] != this && guid == helpers[i].guid) {
                        guid = Pathfinding.Util.Guid.NewGuid().ToString();
                        Debug.Log("Created new GUID - " + guid);
                        break;
                    }
                }
            }
        }
    }
}
