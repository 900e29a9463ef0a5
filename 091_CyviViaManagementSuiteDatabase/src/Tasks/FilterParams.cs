/*
 * Gathers a filter query's SQL text and its parameter values in the order they are added; Reset
 * clears both for reuse.
 */
using System.Collections;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.Database.Tasks
{
public class FilterParams {
    public string SQL { get; set; }

    public FilterParams() {
    }

    public void Reset() {
        // SQL is null until Reset sets it empty.
        SQL = string.Empty;
        _params = new ArrayList();
    }

    public void AddParam(object o) {
        if (_params != null)
            _params.Add(o);
    }

    public void AddParams(params object[] p) {
        if (p != null) {
            foreach (object o in p)
                AddParam(o);
        }
    }

    public void AddParams(ArrayList p) {
        if (p != null)
            AddParams((object[])p.ToArray(typeof(object)));
    }

    public object[] Params {
        get {
            // Builds a fresh array on each call, and returns null rather than an empty array when
            // nothing was added.
            return (_params.Count > 0) ? (object[])_params.ToArray(typeof(object)) : null;
        }
    }

    private ArrayList _params = new ArrayList();
}
}
