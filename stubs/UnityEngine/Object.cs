// Stand-in for Unity's engine (UnityEngine): object lifetime and Unity's null for destroyed objects.
// Written from the game's calls; not Unity's code.
namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal virtual bool IsAlive { get { return !destroyed; } }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (Alive(obj)) Engine.QueueDestroy(obj);
        }

        // Keeps the object's root through a scene load.
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject;
            if (ReferenceEquals(go, null)) go = ((Component)obj).gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && o.IsAlive; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return this == (other as Object); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name; }
    }
}
