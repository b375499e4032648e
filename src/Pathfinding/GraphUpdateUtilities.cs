/*
 * Applies a graph update and then checks whether a set of nodes can still reach one another,
 * undoing the update when they cannot. The two-node overload puts its nodes into a pooled list and
 * hands it to the list overload. The list overload rejects unwalkable nodes and turns on change
 * tracking. It then queues the apply, check and revert steps as one safe update and flushes it, so
 * the queued work has finished before the result is read and returned.
 */
using System.Collections.Generic;
using Pathfinding.Util;

namespace Pathfinding {
    /// <summary>Various utilities for working with the graphs.</summary>
    public static class GraphUpdateUtilities {
        /// <summary>
        /// Update graphs using the specified GUO. The GUO is assumed not to change any walkability information.
        /// The GUO is applied and afterwards it is checked whether a path between the two nodes is still possible.
        /// If it is not, or if alwaysRevert is true, all nodes are reverted to their previous state and the connected components are recalculated.
        /// This method will block the calling thread until it is complete.
        /// </summary>
        /// <param name="guo">The GUO to apply. This method is assumed not to update any node walkabilities.</param>
        /// <param name="node1">The first node in the link.</param>
        /// <param name="node2">The second node in the link.</param>
        /// <param name="alwaysRevert">Should the nodes always be reverted after the GUO has been applied.</param>
        /// <returns>True if the two nodes are still connected after the update. False otherwise.</returns>
        public static bool UpdateGraphsNoBlock (GraphUpdateObject guo, GraphNode node1, GraphNode node2, bool alwaysRevert = false) {
            // The pooled list is released right after the call; by then the queued work that reads
            // it has already run, because the list overload flushes callbacks before returning.
            List<GraphNode> tmp = ListPool<GraphNode>.Claim();

            tmp.Add(node1);
            tmp.Add(node2);
            bool worked = UpdateGraphsNoBlock(guo, tmp, alwaysRevert);

            ListPool<GraphNode>.Release(tmp);
            return worked;
        }

        /// <summary>
        /// Update graphs using a specified GUO. The GUO is assumed not to change any walkability information.
        /// The GUO is applied and afterwards it is checked whether paths between all the given nodes are still possible.
        /// If they are not, or if alwaysRevert is true, all nodes are reverted to the state they had before this function was called
        /// and the connected components are recalculated.
        /// This method will block the calling thread until it is complete.
        /// </summary>
        /// <param name="guo">The GUO to apply. This method is assumed not to update any node walkabilities.</param>
        /// <param name="nodes">Nodes to check. If any of them is unwalkable nothing is updated.</param>
        /// <param name="alwaysRevert">Should the nodes always be reverted after the GUO has been applied.</param>
        /// <returns>
        /// True if the nodes are still connected afterwards.
        /// False if any node was unwalkable or the nodes were disconnected by the update.
        /// </returns>
        public static bool UpdateGraphsNoBlock (GraphUpdateObject guo, List<GraphNode> nodes, bool alwaysRevert = false) {
            // Any unwalkable node fails at once, before the update object is changed or any work
            // is queued.
            for (int i = 0; i < nodes.Count; i++) {
                if (!nodes[i].Walkable) return false;
            }

            // Tracking must be on before the update is applied so that RevertFromBackup has a
            // prior node state to restore.
            guo.trackChangedNodes = true;
            bool worked = true;

            // The lambda captures worked by reference; its assignment inside is visible to the
            // return below only because FlushThreadSafeCallbacks runs the lambda first.
            AstarPath.RegisterSafeUpdate(() => {
                AstarPath.active.UpdateGraphs(guo);
                // Flushing applies the update now, so the reachability check below sees the
                // changed graph rather than the old one.
                AstarPath.active.FlushGraphUpdates();
                worked = worked && PathUtilities.IsPathPossible(nodes);
                // With alwaysRevert a caller can test whether an update would disconnect the nodes
                // without keeping it.
                if (!worked || alwaysRevert) {
                    guo.RevertFromBackup();
                    // Recalculate connected components
                    AstarPath.active.FloodFill();
                }
            });

            // Call to ensure that the updates are applied
            AstarPath.active.FlushThreadSafeCallbacks();

            guo.trackChangedNodes = false;
            return worked;
        }
    }
}
