// Stand-in for the A* Pathfinding Project: Path, ABPath and OnPathDelegate.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
    public delegate void OnPathDelegate (Path p);

    public abstract class Path {
        /// <summary>The nodes of the path, one per point of vectorPath.</summary>
        public List<GraphNode> path = new List<GraphNode>();
        /// <summary>The points of the path, from start to end.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();
        internal Path next;

        public float GetTotalLength () {
            float total = 0;
            for (int i = 1; i < vectorPath.Count; i++) total += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            return total;
        }

        internal abstract void CalculateStraight (float spacing);
    }

    public class ABPath : Path {
        public Vector3 startPoint;
        public Vector3 endPoint;

        /// <summary>
        /// The callback argument is ignored in this stub; in the A* Pathfinding Project the path
        /// stores it and calls it when the path completes, while here only the callback passed to
        /// Seeker.StartPath is ever called.
        /// </summary>
        public static ABPath Construct (Vector3 start, Vector3 end, OnPathDelegate callback = null) {
            return new ABPath { startPoint = start, endPoint = end };
        }

        internal override void CalculateStraight (float spacing) {
            path.Clear();
            vectorPath.Clear();
            Vector3 flat = endPoint - startPoint;
            flat.y = 0;
            int segments = Mathf.Max(1, Mathf.CeilToInt(flat.magnitude / spacing));
            Terrain terrain = Terrain.activeTerrain;
            PointNode previous = null;
            for (int i = 0; i <= segments; i++) {
                Vector3 point = Vector3.Lerp(startPoint, endPoint, (float)i / segments);
                if (terrain != null) point.y = terrain.SampleHeight(point) + terrain.transform.position.y;
                var node = new PointNode { position = (Int3)point, Walkable = true };
                if (previous != null) {
                    node.connections = new GraphNode[] { previous };
                    previous.connections = previous.connections.Length == 0 ? new GraphNode[] { node } : new GraphNode[] { previous.connections[0], node };
                }
                path.Add(node);
                vectorPath.Add(point);
                previous = node;
            }
        }
    }
}
