// Stand-in for the A* Pathfinding Project: AstarPath (the scene's path core), GraphUpdateObject and
// PathUtilities, as far as src/Pathfinding calls them. The stand-in scans no graphs, so a graph update
// changes no node; safe updates and graph updates are queued and run when flushed or on the next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public class AstarPath : MonoBehaviour {
        public static AstarPath active;

        static readonly Queue<Action> safeUpdates = new Queue<Action>();
        readonly Queue<GraphUpdateObject> graphUpdates = new Queue<GraphUpdateObject>();

        void Awake () {
            active = this;
        }

        void OnDestroy () {
            if (active == this) active = null;
        }

        void Update () {
            FlushThreadSafeCallbacks();
            FlushGraphUpdates();
        }

        public static void RegisterSafeUpdate (Action callback) {
            safeUpdates.Enqueue(callback);
        }

        public void FlushThreadSafeCallbacks () {
            while (safeUpdates.Count > 0) safeUpdates.Dequeue()();
        }

        public void UpdateGraphs (GraphUpdateObject ob) {
            graphUpdates.Enqueue(ob);
        }

        /// <summary>Applies queued graph updates; with no scanned graph there are no nodes to change.</summary>
        public void FlushGraphUpdates () {
            graphUpdates.Clear();
        }

        /// <summary>Recomputes the connected areas of the scanned graphs (none in the stand-in).</summary>
        public void FloodFill () {
        }
    }

    public class GraphUpdateObject {
        public bool trackChangedNodes;

        /// <summary>Restores the nodes this update changed; the stand-in's updates change none.</summary>
        public virtual void RevertFromBackup () {
        }
    }

    public static class PathUtilities {
        /// <summary>True when every node is walkable and all lie in one connected area.</summary>
        public static bool IsPathPossible (List<GraphNode> nodes) {
            if (nodes.Count == 0) return true;
            uint area = nodes[0].Area;
            foreach (var node in nodes) if (!node.Walkable || node.Area != area) return false;
            return true;
        }
    }
}
