// Stand-in for the A* Pathfinding Project: its internals (Path.next) are read by src/Pathfinding/Util/LockFreeStack.cs,
// which in the real package sits in the same assembly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Assembly-CSharp")]
