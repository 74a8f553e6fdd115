/*
 * Holds configuration tables built from text. TemplateData is an untyped base whose members all do
 * nothing or return empty defaults. TemplateArray<T> fills a T[] from XML, from ID=Content lines,
 * or from INI-style lines. TemplateDict<K,T> adds a lookup by key. A loader calls one Build method
 * first and then Init, which indexes the rows, calls OnRowFinished for each accepted row and calls
 * OnFinished. Lookups only give results after Init. TemplateArray finds an int key by offset
 * arithmetic over consecutive keys. TemplateDict uses a dictionary and keeps the first row for
 * each key.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;

[Serializable]
public class TemplateData : ScriptableObject
{
    public virtual void Build(TextAsset text) { }

    public virtual void BuildString(string text) { }

    public virtual void BuildIni(string text) { }
    public virtual void BuildDict(string text) { }

    public virtual void Init() { }

    public virtual void InitTemplates() { }

    public virtual IEnumerable<object> GetData() { yield break; }

    public virtual object[] GetAll() { return null; }

    /// <summary>
    /// Defaults to true, so a subclass that does not override it reports no data.
    /// </summary>
    public virtual bool isEmpty() { return true; } //是否为空

    public virtual bool BuildStrPool(Func<string, int> str2Id) { return false; } 

    public virtual void RestoreStrPool(Func<int, string> Id2Str) { }

}

public class TemplateArray<T> : TemplateData
{
    public T[] data;
    /// <summary>
    /// Holds the key of data[0] once Init has run, and -1 before that. A key maps to an array index
    /// as key minus offset.
    /// </summary>
    int offset = -1;

    public override void Build(TextAsset text)
    {
        // The XML must have an Object root element containing T elements, as MyList declares.
        MyList<T> ml = PluginXmlUtil.Deserialize(typeof(MyList<T>), text.text) as MyList<T>;
        
        data = ml.ToArray();
    }

    public override void BuildString(string text)
    {
        MyList<T> ml = PluginXmlUtil.Deserialize(typeof(MyList<T>), text) as MyList<T>;

        data = ml.ToArray();
    }
    public override void BuildDict(string text)
    {
        List<T> list = new List<T>();
        string[] _data = text.Split(new string[] {"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
        System.Type temprec = typeof(T);
        var id = temprec.GetProperty("ID");
        var contentp = temprec.GetProperty("Content");
        for (int i = 0; i < _data.Length; i++)
        {
            T tmp = Activator.CreateInstance<T>();
            var content = _data[i];
            int index = content.IndexOf('=', 0);
            // Lines without '=' and lines whose key part is empty are skipped. Only the first '='
            // splits a line, so the content may contain more '=' signs.
            if (index > 0)
            {
                // A key that is not an integer makes int.Parse throw, and the build stops.
                var k = int.Parse(content.Substring(0, index).Trim());
                var v = content.Substring(index + 1);
                id.SetValue(tmp, k, null);
                contentp.SetValue(tmp, v.Replace("\\n", "\n"), null);
                list.Add(tmp);
            }
        }

        data = list.ToArray();
    }

    public override void BuildIni(string text)
    {
        List<T> list = new List<T>();

        Type type = typeof(T);
        var keyP = type.GetProperty("Key");
        var valueP = type.GetProperty("Value");
        // If any '=' appears anywhere in the text, every line is treated as key=value. Otherwise
        // each whole line becomes both the Key and the Value.
        if (text.Contains("="))
        {
            string[] entries = text.Split(new string[] {"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                T tmp = Activator.CreateInstance<T>();
                // Splits into at most two parts, so "a=b=c" gives key "a" and value "b=c". A line
                // whose key or value is empty yields fewer than two parts and is dropped.
                var content = entries[i].Split(new string[] {"="}, 2, System.StringSplitOptions.RemoveEmptyEntries);
                if (content.Length == 2)
                {
                    keyP.SetValue(tmp, content[0], null);
                    valueP.SetValue(tmp, content[1].Replace("[n]","\n"), null);
                    list.Add(tmp);
                }
            }
        }
        else
        {
            string[] entries = text.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                T tmp = Activator.CreateInstance<T>();
                keyP.SetValue(tmp, entries[i], null);
                valueP.SetValue(tmp, entries[i], null);
                list.Add(tmp);
            }
        }

        data = list.ToArray();

    }

    public override void Init()
    {
        // Keys must run consecutively from the first one. With keys 5, 6, 7 the offset is 5, and
        // GetTemplate(7) reads index 2.
        if(data.Length > 0)
        {
            offset = ((ITemplate<int>)(object)data[0]).GetKey();
            for (int i = 0; i < data.Length; i++)
            {
                T item = data[i];
                int key = ((ITemplate<int>)(object)item).GetKey();
                if (key != (offset + i))
                {
                    Debug.LogWarning(string.Format(" Discontinued ID(key) {0} at {1} template, row {2}", key, typeof(T).Name, i));
                    // After the first gap, the remaining rows get no OnRowFinished call. They can
                    // still be reached by offset arithmetic, which then ignores their real keys.
                    break;
                }
                OnRowFinished(item);
            }
        }

        // Runs even when data is empty or a gap stopped the loop.
        OnFinished();
    }

    protected virtual void OnRowFinished(T template) { }

    protected virtual void OnFinished() { }

    public virtual bool HasTemplate(int entry)
    {
        return (entry - offset) < data.Length && (entry - offset) >= 0;
    }
    public virtual T GetTemplate(int entry, bool allowNull = false)
    {
        T res = default(T);

        // With offset 5 and 3 rows, entries 5 to 7 map to indexes 0 to 2. Entry 8 or entry 4 falls
        // outside and returns default.
        int index = entry - offset;
        if (index < data.Length && index >= 0)
        {
            return data[index];
        }

        if (!allowNull)
            Debug.LogWarning(string.Format("Can't find data with {0} at {1} template", entry, typeof(T)));
        return res;
    }
}

public class TemplateDict<K, T> : TemplateArray<T>
{

    /// <summary>
    /// Maps each key to the first row that carries it. It is rebuilt on every Init.
    /// </summary>
    private Dictionary<K, T> dataMap = new Dictionary<K, T>();

    /// <summary>
    /// Does not call the base Init, so keys need not be consecutive. When no Build has run, nothing
    /// is indexed and OnFinished is not called.
    /// </summary>
    public override void Init()
    {
        if (data != null)
        {
            InitInternal();
        }
    }


    public override IEnumerable<object> GetData()
    {
        if (data == null)
        {
            yield break;
        }

        for (int i = 0; i < data.Length; i++)
        {
            yield return data[i];
        }

        yield break;
    }

    public override bool isEmpty()
    {
        return data == null || data.Length == 0;
    }

    protected bool InitInternal()
    {
        dataMap.Clear();
        // This counts 1-based row numbers for the duplicate warning. It is separate from the
        // offset field.
        int offset = 0;
        foreach (T item in data)
        {
            offset++;
            K key = ((ITemplate<K>)(object)item).GetKey();

            // A later row with a key already in the map is reported. It is then left out of
            // dataMap and gets no OnRowFinished call.
            if (dataMap.ContainsKey(key))
            {
                Debug.LogWarning(string.Format("Dumplicated key {0} at {1} template, row {2}", key, typeof(T).Name, offset));
            }
            else
            {
                dataMap.Add(key, item);
                
                OnRowFinished(item);
            }
        }

        OnFinished();
        return true;
    }

  

    public override void InitTemplates()
    {
        // Iterates data rather than dataMap, so rows left out as duplicates also have Init called.
        foreach (var last_item in data)
        {
            ((ITemplate<K>)(object)last_item).Init();

        }
    }


    public T GetTemplate(K entry, bool allowNull = false)
    {
        T res = default(T);
        bool isSucces = dataMap.TryGetValue(entry, out res);

        // No warning is logged when allowNull is set or when the key's text is empty. A missing
        // key returns default(T) either way.
        if (isSucces == false && !string.IsNullOrEmpty(entry.ToString()) && !allowNull)
        {
            Debug.LogWarning(string.Format("Can't find data with {0} at {1} template", entry, typeof(T)));
        }

        return res;
    }

    public T[] GetAll()
    {
        return data;
    }

    public bool HasTemplate(K entry)
    {
        return dataMap.ContainsKey(entry);
    }

    public void Visit(Action<T> func)
    {
        if (dataMap == null || func == null)
        {
            return;
        }
        // Visits only the rows kept in dataMap, in the dictionary's enumeration order.
        foreach (T item in dataMap.Values)
        {
            func(item);
        }
    }

    public T[] QueryAll(Func<T, bool> func)
    {
        List<T> res = new List<T>();
        if (dataMap == null || func == null)
        {
            return res.ToArray();
        }
        foreach (T item in dataMap.Values)
        {
            if (func(item))
            {
                res.Add(item);
            }
        }

        return res.ToArray();
    }

    /// <summary>
    /// Returns the first row in dictionary order that matches the predicate. If none matches, it
    /// returns default(T).
    /// </summary>
    public T Query(Func<T, bool> func)
    {
        if (dataMap == null || func == null)
        {
            return default(T);
        }
        foreach (T item in dataMap.Values)
        {
            if (func(item))
            {
                return item;
            }
        }

        return default(T);
    }
}
