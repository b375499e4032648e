/*
 * Pushes paths one at a time with a compare-and-swap retry loop and removes them all at once by
 * swapping the head for null. This hands back the whole chain linked through each path's next
 * field.
 */
using System.Threading;

namespace Pathfinding.Util {
    /// <summary>
    /// Stack (first-in-last-out structure) which is safe to use from multiple threads without using locks.
    ///
    /// Note that the Push and PopAll functions are lock-free, but they are not wait-free.
    /// That means that they will not block, but when called from multiple threads simultaneously
    /// one of the calls will have to retry.
    /// </summary>
    public class LockFreeStack {
        public Path head;

        /// <summary>Push an item onto the stack</summary>
        public void Push (Path p) {
            while (true) {
                p.next = head;
                // If another thread moved head after it was read, the returned value differs from
                // p.next, so the loop relinks and tries again.
                var result = Interlocked.CompareExchange<Path>(ref head, p, p.next);
                if (result == p.next) break;
            }
        }

        /// <summary>Pop all items from the stack and return them as a linked list</summary>
        public Path PopAll () {
            // The chain comes back newest first.
            return Interlocked.Exchange<Path>(ref head, null);
        }
    }
}
