// Stand-in for Firebase Realtime Database (Firebase.Database): a small working in-memory database.
// Paths, set (values and raw JSON), update, push, remove, value and child listeners and the
// queries the game uses (order by child, start at). Tasks complete at once; listeners are told of a
// change before the write's task is handed back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public static class ServerValue
    {
        /// <summary>Placeholder that the database replaces with the write time in ms.</summary>
        public static object Timestamp => new Dictionary<string, object> { { ".sv", "timestamp" } };
    }

    public class DatabaseError
    {
        /// <summary>
        /// Nothing in this stub ever sets this, so every DatabaseError property reads null. The
        /// Firebase SDK fills it in when a listener is cancelled, for example when the security
        /// rules deny a read.
        /// </summary>
        public string Message { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
        internal ValueChangedEventArgs(DataSnapshot snapshot) { Snapshot = snapshot; }
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; }
        public string PreviousChildName { get; }
        public DatabaseError DatabaseError { get; }
        internal ChildChangedEventArgs(DataSnapshot snapshot, string previousChildName) { Snapshot = snapshot; PreviousChildName = previousChildName; }
    }

    public class FirebaseDatabase
    {
        private static FirebaseDatabase _default;
        public static FirebaseDatabase DefaultInstance => _default ?? (_default = new FirebaseDatabase());

        internal readonly object Gate = new object();
        // Inner nodes are Dictionary<string, object>; leaves are long, double, string or bool.
        internal Dictionary<string, object> Data = new Dictionary<string, object>();
        private readonly List<Listener> _listeners = new List<Listener>();

        public DatabaseReference RootReference => new DatabaseReference(this, "");
        public DatabaseReference GetReference(string path) => new DatabaseReference(this, Path(path));

        internal static string Path(string path) => string.Join("/", (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        internal static string Join(string a, string b) => Path(a + "/" + b);

        internal object Read(string path)
        {
            object node = Data;
            foreach (var part in Path(path).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                node = node is Dictionary<string, object> d && d.TryGetValue(part, out var child) ? child : null;
            return node;
        }

        /// <summary>Writes each (path, value) pair, then tells the listeners once.</summary>
        internal Task Write(IEnumerable<KeyValuePair<string, object>> writes)
        {
            try
            {
                lock (Gate)
                {
                    long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    foreach (var w in writes.ToList()) Put(Path(w.Key), Normalize(w.Value, now));
                    Notify();
                }
                return Task.CompletedTask;
            }
            catch (Exception e) { return Task.FromException(e); }
        }

        private void Put(string path, object value)
        {
            if (path == "") { Data = value as Dictionary<string, object> ?? new Dictionary<string, object>(); return; }
            var parts = path.Split('/');
            var trail = new List<Dictionary<string, object>> { Data };
            var node = Data;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!(node.TryGetValue(parts[i], out var next) && next is Dictionary<string, object> d))
                {
                    if (value == null) return;
                    d = new Dictionary<string, object>();
                    node[parts[i]] = d;
                }
                node = d;
                trail.Add(node);
            }
            if (value == null) node.Remove(parts[parts.Length - 1]);
            else node[parts[parts.Length - 1]] = value;
            // A node left without children no longer exists.
            for (int i = trail.Count - 1; i > 0 && trail[i].Count == 0; i--) trail[i - 1].Remove(parts[i - 1]);
        }

        internal static object Normalize(object value, long now)
        {
            switch (value)
            {
                case null: return null;
                case string _: case bool _: return value;
                case JToken token: return Normalize(token.Type == JTokenType.Null ? null : token is JValue v ? v.Value : token is JArray a ? (object)a.ToList() : ((JObject)token).Properties().ToDictionary(e => e.Name, e => (object)e.Value), now);
                case IDictionary dict:
                    if (dict.Count == 1 && dict.Contains(".sv") && Equals(dict[".sv"] is JValue sv ? sv.Value : dict[".sv"], "timestamp")) return now;
                    var node = new Dictionary<string, object>();
                    foreach (DictionaryEntry e in dict)
                    {
                        var child = Normalize(e.Value, now);
                        if (child != null) node[e.Key.ToString()] = child;
                    }
                    return node.Count == 0 ? null : node;
                case IEnumerable list:
                    var items = new Dictionary<string, object>();
                    int i = 0;
                    foreach (var item in list) { var child = Normalize(item, now); if (child != null) items[i.ToString()] = child; i++; }
                    return items.Count == 0 ? null : items;
                case float _: case double _: case decimal _:
                    double d = Convert.ToDouble(value);
                    return d == Math.Floor(d) && Math.Abs(d) < 9e18 ? (object)(long)d : d;
                case IConvertible _ when value.GetType().IsPrimitive: return Convert.ToInt64(value);
                default: throw new ArgumentException("Unsupported value type " + value.GetType());
            }
        }

        /// <summary>The node as the SDK hands it out: dictionaries, lists for 0..n-1 keys, and leaves.</summary>
        internal static object Export(object node)
        {
            if (!(node is Dictionary<string, object> d)) return node;
            // Here only a dense run of keys 0 to n-1 becomes a list. The SDK also hands out a list
            // when the integer keys are sparse but more than half of the indices up to the largest
            // key are in use, and it fills the gaps with null.
            if (d.Count > 0 && Enumerable.Range(0, d.Count).All(i => d.ContainsKey(i.ToString())))
                return Enumerable.Range(0, d.Count).Select(i => Export(d[i.ToString()])).ToList();
            return d.ToDictionary(e => e.Key, e => Export(e.Value));
        }

        internal static string Json(object node) => node is Dictionary<string, object> d
            ? "{" + string.Join(",", d.OrderBy(e => e.Key, StringComparer.Ordinal).Select(e => JsonConvert.ToString(e.Key) + ":" + Json(e.Value))) + "}"
            : JsonConvert.SerializeObject(node);

        internal void Listen(Query query, int kind, Delegate handler)
        {
            if (handler == null) return;
            Listener l;
            lock (Gate)
            {
                l = new Listener(query, kind, handler);
                _listeners.Add(l);
                l.Check();
            }
        }

        internal void Unlisten(Query query, int kind, Delegate handler)
        {
            lock (Gate)
            {
                int i = _listeners.FindIndex(l => l.Kind == kind && l.Query.Spec == query.Spec && Equals(l.Handler, handler));
                if (i >= 0) _listeners.RemoveAt(i);
            }
        }

        private void Notify()
        {
            foreach (var l in _listeners.ToArray())
                if (_listeners.Contains(l)) l.Check();
        }

        internal class Listener
        {
            internal const int Value = 0, Added = 1, Changed = 2;
            internal readonly Query Query;
            internal readonly int Kind;
            internal readonly Delegate Handler;
            private string _lastValue = "\0";   // not yet told: the first check always fires
            private List<KeyValuePair<string, object>> _last;

            internal Listener(Query query, int kind, Delegate handler) { Query = query; Kind = kind; Handler = handler; }

            internal void Check()
            {
                var children = Query.Select();
                if (Kind == Value)
                {
                    var snapshot = Query.Snapshot(children);
                    string json = snapshot.GetRawJsonValue();
                    if (json == _lastValue) return;
                    _lastValue = json;
                    ((EventHandler<ValueChangedEventArgs>)Handler)(Query, new ValueChangedEventArgs(snapshot));
                    return;
                }
                var last = _last ?? new List<KeyValuePair<string, object>>();
                _last = children;
                var handler = (EventHandler<ChildChangedEventArgs>)Handler;
                for (int i = 0; i < children.Count; i++)
                {
                    var c = children[i];
                    int was = last.FindIndex(o => o.Key == c.Key);
                    bool fire = Kind == Added ? was < 0 : was >= 0 && Json(last[was].Value) != Json(c.Value);
                    if (fire) handler(Query, new ChildChangedEventArgs(new DataSnapshot(Query.Reference.Child(c.Key), c.Value), i > 0 ? children[i - 1].Key : null));
                }
            }
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase Db;
        internal readonly string PathName;
        private string _orderBy;          // null: by key; otherwise a child path
        private object _start;
        private bool _hasStart;

        internal Query(FirebaseDatabase db, string path) { Db = db; PathName = path; }

        public DatabaseReference Reference => new DatabaseReference(Db, PathName);

        internal string Spec => PathName + "|" + _orderBy + "|" + (_hasStart ? Key(_start) : "");
        private static string Key(object v) => v?.GetType().Name + ":" + v;
        private bool IsPlain => _orderBy == null && !_hasStart;

        private Query With(Action<Query> change)
        {
            var q = new Query(Db, PathName) { _orderBy = _orderBy, _start = _start, _hasStart = _hasStart };
            change(q);
            return q;
        }

        public Query OrderByChild(string path) => With(q => q._orderBy = FirebaseDatabase.Path(path));
        public Query StartAt(double value) => With(q => { q._start = value; q._hasStart = true; });

        /// <summary>
        /// This does nothing in the stub. In the SDK it keeps this location's data cached and
        /// synced on the device even when no listener is attached.
        /// </summary>
        public void KeepSynced(bool keepSynced) { }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add => Db.Listen(this, FirebaseDatabase.Listener.Value, value);
            remove => Db.Unlisten(this, FirebaseDatabase.Listener.Value, value);
        }
        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add => Db.Listen(this, FirebaseDatabase.Listener.Added, value);
            remove => Db.Unlisten(this, FirebaseDatabase.Listener.Added, value);
        }
        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add => Db.Listen(this, FirebaseDatabase.Listener.Changed, value);
            remove => Db.Unlisten(this, FirebaseDatabase.Listener.Changed, value);
        }

        internal DataSnapshot Snapshot(List<KeyValuePair<string, object>> children)
        {
            object node = IsPlain ? Db.Read(PathName)
                : children.Count == 0 ? null : children.ToDictionary(c => c.Key, c => c.Value);
            return new DataSnapshot(Reference, node);
        }

        /// <summary>The children at this path that the query selects, in its order.</summary>
        internal List<KeyValuePair<string, object>> Select()
        {
            if (!(Db.Read(PathName) is Dictionary<string, object> node)) return new List<KeyValuePair<string, object>>();
            Func<KeyValuePair<string, object>, object> sortValue = _orderBy == null ? (Func<KeyValuePair<string, object>, object>)(c => c.Key)
                : c => ReadIn(c.Value, _orderBy);
            var list = node.ToList();
            list.Sort((a, b) =>
            {
                int r = _orderBy == null ? CompareKeys(a.Key, b.Key) : CompareValues(sortValue(a), sortValue(b));
                return r != 0 ? r : CompareKeys(a.Key, b.Key);
            });
            if (_hasStart) list = list.Where(c => Compare(sortValue(c), _start) >= 0).ToList();
            return list;
        }

        private static object ReadIn(object node, string path)
        {
            foreach (var part in path.Split('/'))
                node = node is Dictionary<string, object> d && d.TryGetValue(part, out var child) ? child : null;
            return node;
        }

        private int Compare(object value, object bound) => _orderBy == null ? CompareKeys((string)value, bound?.ToString()) : CompareValues(value, bound);

        internal static int CompareKeys(string a, string b)
        {
            bool ia = int.TryParse(a, out int x), ib = int.TryParse(b, out int y);
            if (ia && ib) return x.CompareTo(y);
            if (ia != ib) return ia ? -1 : 1;
            return string.CompareOrdinal(a, b);
        }

        // The SDK's order: null, false, true, numbers, strings, objects.
        private static int Rank(object v) => v == null ? 0 : v is bool b ? (b ? 2 : 1) : v is string ? 4 : v is Dictionary<string, object> ? 5 : 3;

        internal static int CompareValues(object a, object b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            if (ra == 3) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            if (ra == 4) return string.CompareOrdinal((string)a, (string)b);
            return 0;
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string path) : base(db, path) { }

        public DatabaseReference Child(string pathString) => new DatabaseReference(Db, FirebaseDatabase.Join(PathName, pathString));

        /// <summary>A new child with a unique key that sorts after the earlier ones; nothing is written.</summary>
        public DatabaseReference Push() => Child(PushId.Next());

        public Task SetValueAsync(object value) => Db.Write(new[] { new KeyValuePair<string, object>(PathName, value) });

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            object value;
            try
            {
                // Strings stay strings: no date parsing.
                using (var reader = new JsonTextReader(new System.IO.StringReader(jsonValue ?? "null")) { DateParseHandling = DateParseHandling.None })
                    value = JToken.ReadFrom(reader);
            }
            catch (Exception e) { return Task.FromException(e); }
            return SetValueAsync(value);
        }

        public Task UpdateChildrenAsync(IDictionary<string, object> update) =>
            Db.Write(update.Select(e => new KeyValuePair<string, object>(FirebaseDatabase.Join(PathName, e.Key), e.Value)));

        public Task RemoveValueAsync() => SetValueAsync(null);

        public override string ToString() => "db://" + PathName;
    }

    public class DataSnapshot
    {
        private readonly object _node;

        internal DataSnapshot(DatabaseReference reference, object node)
        {
            Reference = reference;
            _node = node;
        }

        public DatabaseReference Reference { get; }
        public object Value => FirebaseDatabase.Export(_node);

        public string GetRawJsonValue() => _node == null ? null : FirebaseDatabase.Json(_node);
    }

    /// <summary>Push keys: 8 characters of time then 12 random ones, so later keys sort after earlier ones.</summary>
    internal static class PushId
    {
        private const string Chars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        private static readonly Random Rng = new Random();
        private static readonly int[] LastRandom = new int[12];
        private static long _lastTime;

        internal static string Next()
        {
            lock (LastRandom)
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                bool same = now == _lastTime;
                _lastTime = now;
                var sb = new StringBuilder();
                for (int i = 0; i < 8; i++) { sb.Insert(0, Chars[(int)(now % 64)]); now /= 64; }
                if (!same) for (int i = 0; i < 12; i++) LastRandom[i] = Rng.Next(64);
                else
                {
                    int i = 11;
                    for (; i >= 0 && LastRandom[i] == 63; i--) LastRandom[i] = 0;
                    if (i >= 0) LastRandom[i]++;
                }
                foreach (int r in LastRandom) sb.Append(Chars[r]);
                return sb.ToString();
            }
        }
    }
}
