// Stand-in for the Unity engine: Coroutine, WaitForSeconds and WWW (file:// and http(s):// fetches).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal int _frame;
        internal double _time;
        internal WWW _www;
        internal Coroutine _inner;

        internal Coroutine() { }

        internal bool Ready
        {
            get { return Engine.Frame >= _frame && Time._time >= _time && (_www == null || _www.isDone) && (_inner == null || _inner._done); }
        }

        // Runs until the next yield: a nested IEnumerator runs at once to its end first.
        internal void Advance()
        {
            while (!_done)
            {
                if (_stack.Count == 0)
                {
                    _done = true;
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _done = true;
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                _frame = Engine.Frame + 1;
                _time = 0;
                _www = null;
                _inner = null;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    _stack.Push(nested);
                    continue;
                }
                WaitForSeconds w = yielded as WaitForSeconds;
                WWW www = yielded as WWW;
                Coroutine c = yielded as Coroutine;
                if (w != null)
                {
                    _time = Time._time + w._seconds;
                }
                else if (www != null)
                {
                    _www = www;
                }
                else if (c != null)
                {
                    _inner = c;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    // Local files are read at once; http(s) from a loopback server runs in the background. Addresses go through Engine.FilesUrl.
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient _http = new HttpClient();
        private volatile bool _done;
        private byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            string mapped = Engine.FilesUrl(url);
            try
            {
                // A remote address only gets an error here, while Unity's WWW downloads it.
                if (mapped.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mapped.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    // Runs never leave this machine: only loopback servers are asked.
                    if (new Uri(mapped).IsLoopback)
                    {
                        Task.Run(() => Fetch(mapped));
                        return;
                    }
                    error = "Cannot connect to " + new Uri(mapped).Host + " (only this machine is reachable)";
                }
                else
                {
                    string path = mapped.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(mapped).LocalPath : mapped;
                    if (!Path.IsPathRooted(path))
                    {
                        error = "Unsupported URL " + url;
                    }
                    else if (!File.Exists(path))
                    {
                        error = "Couldn't open file " + path;
                    }
                    else
                    {
                        _bytes = File.ReadAllBytes(path);
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _done = true;
        }

        private async Task Fetch(string address)
        {
            try
            {
                using (HttpResponseMessage r = await _http.GetAsync(address))
                {
                    _bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode)
                    {
                        error = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _done = true;
        }

        internal bool isDone
        {
            get { return _done; }
        }

        public string error { get; private set; }

        public string text
        {
            get
            {
                if (!_done)
                {
                    return "";
                }
                string s = Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public Texture2D texture
        {
            get { return new Texture2D(0, 0); }
        }

        /// <summary>
        /// Does nothing here, while in Unity it ends a running request and frees its data.
        /// </summary>
        public void Dispose() { }
    }
}
