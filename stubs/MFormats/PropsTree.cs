// Stand-in for the MFormats SDK's property store (IMFProps): a tree of named string values, with
// "::" between a node and its child, walked by count and index.
using System;
using System.Collections.Generic;

namespace MFORMATSLib
{
    internal sealed class PropsTree
    {
        private sealed class Node
        {
            public readonly List<string> Order = new List<string>();
            public readonly Dictionary<string, Node> Children = new Dictionary<string, Node>();
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        }

        private const string Separator = "::";
        private readonly Node _root = new Node();
        private readonly object _lock = new object();

        private static string[] Split(string path) =>
            string.IsNullOrEmpty(path) ? new string[0] : path.Split(new[] { Separator }, StringSplitOptions.None);

        private Node Find(string[] parts, int count, bool create)
        {
            var node = _root;
            for (var i = 0; i < count; i++)
            {
                if (!node.Children.TryGetValue(parts[i], out var child))
                {
                    if (!create) return null;
                    child = new Node();
                    node.Children[parts[i]] = child;
                    if (!node.Order.Contains(parts[i])) node.Order.Add(parts[i]);
                }
                node = child;
            }
            return node;
        }

        public void Set(string path, string value)
        {
            var parts = Split(path);
            if (parts.Length == 0) throw new ArgumentException("Empty property name");
            lock (_lock)
            {
                var node = Find(parts, parts.Length - 1, true);
                var name = parts[parts.Length - 1];
                node.Values[name] = value;
                if (!node.Order.Contains(name)) node.Order.Add(name);
            }
        }

        /// <summary>Null when the value is absent or names a node.</summary>
        public string Get(string path)
        {
            var parts = Split(path);
            if (parts.Length == 0) return null;
            lock (_lock)
            {
                var node = Find(parts, parts.Length - 1, false);
                if (node == null) return null;
                return node.Values.TryGetValue(parts[parts.Length - 1], out var value) ? value : null;
            }
        }

        public void Remove(string path)
        {
            var parts = Split(path);
            if (parts.Length == 0) return;
            lock (_lock)
            {
                var node = Find(parts, parts.Length - 1, false);
                if (node == null) return;
                var name = parts[parts.Length - 1];
                node.Children.Remove(name);
                node.Values.Remove(name);
                node.Order.Remove(name);
            }
        }

        public int Count(string nodePath)
        {
            lock (_lock)
            {
                var parts = Split(nodePath);
                return Find(parts, parts.Length, false)?.Order.Count ?? 0;
            }
        }

        public void GetByIndex(string nodePath, int index, out string name, out string value, out int isNode)
        {
            lock (_lock)
            {
                var parts = Split(nodePath);
                var node = Find(parts, parts.Length, false);
                if (node == null || index < 0 || index >= node.Order.Count)
                    throw new ArgumentOutOfRangeException(nameof(index), $"No property {index} under '{nodePath}'");
                name = node.Order[index];
                var isChild = node.Children.ContainsKey(name);
                isNode = isChild ? 1 : 0;
                value = node.Values.TryGetValue(name, out var v) ? v : (isChild ? "" : null);
            }
        }
    }

    /// <summary>Base of the stand-in objects that carry properties.</summary>
    public abstract class MFPropsBase : IMFProps
    {
        internal readonly PropsTree Props = new PropsTree();

        public virtual void PropsSet(string bsPropName, string bsPropValue) => Props.Set(bsPropName, bsPropValue);

        public void PropsGet(string bsPropName, out string pbsPropValue) => pbsPropValue = Props.Get(bsPropName);

        public void PropsGetCount(string bsNodeName, out int pnCount) => pnCount = Props.Count(bsNodeName);

        public void PropsGetByIndex(string bsNodeName, int nIndex, out string pbsName, out string pbsValue, out int pbNode)
            => Props.GetByIndex(bsNodeName, nIndex, out pbsName, out pbsValue, out pbNode);
    }
}
