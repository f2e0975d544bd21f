// Stand-in for AlgoLib.Trie<T>: a trie from string keys to values, one node per char.
using System;
using System.Collections.Generic;
using System.Text;

namespace AlgoLib
{
    public class Trie<T>
    {
        class Node
        {
            public readonly SortedDictionary<char, Node> Children = new SortedDictionary<char, Node>();
            public bool HasValue;
            public T Value;
        }

        readonly Node root = new Node();

        public void Add(string key, T value)
        {
            if (key == null) throw new ArgumentNullException("key");
            Node node = root;
            foreach (char c in key)
            {
                Node child;
                if (!node.Children.TryGetValue(c, out child)) node.Children[c] = child = new Node();
                node = child;
            }
            if (node.HasValue) throw new ArgumentException("An element with the same key already exists: " + key);
            node.HasValue = true;
            node.Value = value;
        }

        public bool ContainsKey(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            Node node = root;
            foreach (char c in key)
                if (!node.Children.TryGetValue(c, out node)) return false;
            return node.HasValue;
        }

        /// <summary>Every non-empty prefix of the keys, the keys themselves included, each once, in key order.</summary>
        public List<string> ComputePrefixesForTrie()
        {
            List<string> prefixes = new List<string>();
            Collect(root, new StringBuilder(), prefixes);
            return prefixes;
        }

        static void Collect(Node node, StringBuilder path, List<string> prefixes)
        {
            foreach (KeyValuePair<char, Node> child in node.Children)
            {
                path.Append(child.Key);
                prefixes.Add(path.ToString());
                Collect(child.Value, path, prefixes);
                path.Length--;
            }
        }
    }
}
