// Stand-in for the scroll-view adapter's (frame8) Transform extensions: a component by child path,
// and the direct children.
using UnityEngine;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class UnityExtensions
    {
        // Looks up the child at the '/'-separated path and takes its component of type T (default if
        // either is missing).
        public static T GetComponentAtPath<T>(this Transform transform, string path, out T component)
        {
            var child = transform.Find(path);
            component = child == null ? default : child.GetComponent<T>();
            return component;
        }

        public static Transform[] GetChildren(this Transform transform)
        {
            var children = new Transform[transform.childCount];
            for (int i = 0; i < children.Length; i++) children[i] = transform.GetChild(i);
            return children;
        }
    }
}
