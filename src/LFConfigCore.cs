/*
 * Parses CSV text into string dictionaries, one list entry each, and offers typed readers that
 * fetch a key from such a dictionary. A reader throws an exception naming the key when the key is
 * absent or its value cannot be converted. A static registry ties cached dictionaries to a numeric
 * layer, and clearing a layer empties every dictionary registered under it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LFConfigCore
{
    /// <summary>
    /// Static and shared by all callers; each dictionary appears once, paired with the latest layer
    /// registered for it.
    /// </summary>
    private static Dictionary<IDictionary, int> ConfigClearLayers = new Dictionary<IDictionary, int>();

    public static List<Dictionary<string, string>> LoadCSV(string csvtext)
    {
        CSVReader csvr = new CSVReader();
        var lines = csvr.readcsvEasy(csvtext);
        return CSVReader.getStandard(lines);
    }

    /// <summary>
    /// 注册指定IDictionary类型的缓存配置在某个层级清除时，自动清除。
    /// </summary>
    public static void RegConfigClearLayer(IDictionary idic, int clear_layer)
    {
        // Registering the same dictionary again replaces its layer, so from then on it is cleared
        // only with the most recent layer.
        if (!ConfigClearLayers.ContainsKey(idic))
        {
            ConfigClearLayers.Add(idic, clear_layer);
        }
        else
        {
            ConfigClearLayers[idic] = clear_layer;
        }
    }

    /// <summary>
    /// 针对该层清除缓存结构配置.
    /// </summary>
    public static void ClearLayerConfigs(int clear_layer)
    {
        // Entries stay registered after clearing, so the same dictionaries are emptied again each
        // time this layer is cleared; a layer with no entries does nothing.
        foreach (var kv in ConfigClearLayers)
        {
            if (kv.Value == clear_layer)
            {
                kv.Key.Clear();
            }
        }
    }

    public static int GetInt(Dictionary<string, string> ln, string key)
    {
        int iret = 0;
        // A missing key throws inside GetString before any parsing happens; a failed parse reports
        // the type name Int32.
        if (!int.TryParse(GetString(ln, key), out iret))
        {
            throw new Exception("无法转换KEY\"" + key + "\"到类型" + iret.GetType().Name);
        }
        return iret;
    }

    public static bool GetBool(Dictionary<string, string> ln, string key)
    {
        string s = GetString(ln, key);
        s = s.ToLower();
        // Case is ignored: "TRUE", "Yes" and "1" give true, "no" and "0" give false, and any
        // nonzero integer such as "2" is true; any other text throws.
        switch (s)
        {
            case "true":
            case "yes":
                return true;
            case "false":
            case "no":
                return false;
            default:
                int iret = 0;
                if (!int.TryParse(s, out iret))
                {
                    throw new Exception("无法转换KEY\"" + key + "\"到类型" + typeof(bool).Name);
                }
                return iret != 0;
        }
    }

    public static string GetString(Dictionary<string, string> ln, string key)
    {
        string sret = null;
        if (!ln.TryGetValue(key, out sret))
        {
            throw new Exception("无法找到KEY\"" + key + "\"");
        }

        return sret;
    }

    public static float GetFloat(Dictionary<string, string> ln, string key)
    {
        string s;
        // Looks the key up directly instead of through GetString, but throws the same missing-key
        // message.
        if (!ln.TryGetValue(key, out s))
        {
            throw new Exception("无法找到KEY\"" + key + "\"");
        }
        float fret;
        if (!float.TryParse(s, out fret))
        {
            throw new Exception("无法转换KEY\"" + key + "\"到类型" + fret.GetType().Name);
        }
        return fret;
    }

    public static double GetDouble(Dictionary<string, string> ln, string key)
    {
        string s;
        if (!ln.TryGetValue(key, out s))
        {
            throw new Exception("无法找到KEY\"" + key + "\"");
        }
        double dret;
        if (!double.TryParse(s, out dret))
        {
            throw new Exception("无法转换KEY\"" + key + "\"到类型" + dret.GetType().Name);
        }
        return dret;
    }

    public static long GetLong(Dictionary<string, string> ln, string key)
    {
        long lret;
        if (!long.TryParse(GetString(ln, key), out lret))
        {
            throw new Exception("无法转换KEY\"" + key + "\"到类型" + lret.GetType().Name);
        }
        return lret;
    }

    /// <summary>
    /// Split keeps empty pieces, so "1,,2" with ',' calls act three times with "1", "" and "2". Any
    /// exception from act is rethrown with the key and only the original message.
    /// </summary>
    public static void GetList(Dictionary<string, string> ln, string key, Action<string> act, char dlm)
    {
        string s = GetString(ln, key);

        string[] sarr = s.Split(dlm);
        try
        {
            foreach (var si in sarr)
            {
                act(si);
            }
        }
        catch (Exception e)
        {
            throw new Exception("无法转换KEY\"" + key + "\"。错误信息：" + e.Message);
        }
    }

    public static Vector3 GetVector3(Dictionary<string, string> ln, string key)
    {
        string s;
        if (!ln.TryGetValue(key, out s))
        {
            throw new Exception("无法找到KEY\"" + key + "\"");
        }

        // Needs at least three '|'-separated parts and ignores any extras, so "1|2|3|4" gives (1,
        // 2, 3); a part that fails float parsing throws an exception naming its index.
        string[] SplitStr = s.Split('|');
        if (SplitStr.Length < 3)
            throw new Exception("KEY\"" + key + "\"无法切割为数组，SplitStr.Length =" + SplitStr.Length);

        float[] v3 = new float[3];
        for (int i = 0; i < v3.Length; i++)
        {
            if (!float.TryParse(SplitStr[i], out v3[i]))
            {
                throw new Exception("无法转换KEY\"" + key + "\"的参数" + i + " \"" + SplitStr[i] + "\" 到float类型,");
            }
        }

        return new Vector3(v3[0], v3[1], v3[2]);
    }
}
