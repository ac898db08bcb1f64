// Stand-in for Unity's engine (UnityEngine): what a coroutine may wait for.
// Written from the game's calls; not Unity's code.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal bool done;
        internal int lastFrame;

        internal bool Ready
        {
            get
            {
                Coroutine inner = waitFor as Coroutine;
                if (inner != null) return inner.done;
                AsyncOperation load = waitFor as AsyncOperation;
                return load == null || load.isDone;
            }
        }
    }

    // A scene load that finishes over a few frames.
    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        internal int framesLeft = 4;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
