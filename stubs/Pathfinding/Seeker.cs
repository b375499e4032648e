// Stand-in for the A* Pathfinding Project: Seeker, the component that asks for paths and hands them back.
// With no obstacle graph a path leads straight from start to end across the open terrain, through nodes
// at most Seeker.NodeSpacing apart (at terrain height when there is an active terrain), and is returned
// through the callback on the Seeker's next Update, as the real path queue does.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public class Seeker : MonoBehaviour {
        /// <summary>Stand-in only: distance between the nodes of a straight path (a grid graph's node size).</summary>
        public const float NodeSpacing = 4f;

        Path pendingPath;
        OnPathDelegate pendingCallback;
        Path lastCompletedPath;

        public Path GetNewPath (Vector3 start, Vector3 end) {
            return ABPath.Construct(start, end, null);
        }

        /// <summary>Queues the path; a request still pending is replaced (its callback is not called).</summary>
        public Path StartPath (Path p, OnPathDelegate callback = null) {
            pendingPath = p;
            pendingCallback = callback;
            return p;
        }

        public void ReleaseClaimedPath () {
            lastCompletedPath = null;
        }

        void Update () {
            if (pendingPath == null) return;
            Path p = pendingPath;
            OnPathDelegate callback = pendingCallback;
            pendingPath = null;
            pendingCallback = null;
            p.CalculateStraight(NodeSpacing);
            lastCompletedPath = p;
            if (callback != null) callback(p);
        }
    }
}
