// Stand-in for the A* Pathfinding Project: GraphNode, PointNode and the Int3 node position.
using System;
using UnityEngine;

namespace Pathfinding {
    public abstract class GraphNode {
        /// <summary>Node position in millimetres (see Int3).</summary>
        public Int3 position;

        public bool Walkable { get; set; }

        /// <summary>Connected component of the node; nodes in different areas cannot reach each other.</summary>
        public uint Area { get; set; }

        public abstract void GetConnections (Action<GraphNode> action);

        public virtual bool ContainsConnection (GraphNode node) {
            bool contains = false;
            GetConnections(other => contains |= other == node);
            return contains;
        }
    }

    public class PointNode : GraphNode {
        public GraphNode[] connections = new GraphNode[0];

        public override void GetConnections (Action<GraphNode> action) {
            for (int i = 0; i < connections.Length; i++) action(connections[i]);
        }
    }

    /// <summary>Integer position with millimetre precision.</summary>
    public struct Int3 {
        public const int Precision = 1000;
        public const float FloatPrecision = 1000F;
        public const float PrecisionFactor = 0.001F;

        public int x, y, z;

        public Int3 (int x, int y, int z) {
            this.x = x; this.y = y; this.z = z;
        }

        public static explicit operator Int3 (Vector3 ob) {
            return new Int3((int)Math.Round(ob.x * FloatPrecision), (int)Math.Round(ob.y * FloatPrecision), (int)Math.Round(ob.z * FloatPrecision));
        }

        public static explicit operator Vector3 (Int3 ob) {
            return new Vector3(ob.x * PrecisionFactor, ob.y * PrecisionFactor, ob.z * PrecisionFactor);
        }
    }
}
