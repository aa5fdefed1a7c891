/*
 * Parses delimiter-separated strings into Unity vectors, throwing with the offending text when
 * there are too few parts or a part cannot be parsed.
 */
using System;
using UnityEngine;

/// <summary>
/// 常用配置加载函数.
/// </summary>
public class LFConfigTools
{
    public static Vector2 GetVector2(string vec2Str, char splitChar = '|')
    {
        // Only the first two parts are read: "1,2,3" with ',' yields (1, 2), while "1" throws
        // because it has a single part.
        string[] SplitStr = vec2Str.Split(splitChar);
        if (SplitStr.Length < 2)
            throw new Exception("vec2Str\"" + vec2Str + "\"无法切割为数组，SplitStr.Length =" + SplitStr.Length);

        float[] vv2 = new float[2];
        for (int i = 0; i < vv2.Length; i++)
        {
            if (!float.TryParse(SplitStr[i], out vv2[i]))
            {
                throw new Exception("无法转换vec2Str\"" + vec2Str + "\"的参数" + i + " \"" + SplitStr[i] + "\" 到float类型,");
            }
        }

        return new Vector2(vv2[0], vv2[1]);
    }

    public static Vector3 GetVector3(string vec3Str, char splitChar = '|')
    {

        // Same scheme with three parts, using '|' unless another separator is passed; a missing
        // third part throws before any parsing.
        string[] SplitStr = vec3Str.Split(splitChar);
        if (SplitStr.Length < 3)
            throw new Exception("vec3Str\"" + vec3Str + "\"无法切割为数组，SplitStr.Length =" + SplitStr.Length);

        float[] vv3 = new float[3];
        for (int i = 0; i < vv3.Length; i++)
        {
            if (!float.TryParse(SplitStr[i], out vv3[i]))
            {
                throw new Exception("无法转换vec3Str\"" + vec3Str + "\"的参数" + i + " \"" + SplitStr[i] + "\" 到float类型,");
            }
        }

        return new Vector3(vv3[0], vv3[1], vv3[2]);
    }
}
