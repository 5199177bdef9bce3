/*
 * Plain serializable data classes. A pattern has a Size that defaults to 30 and two lists of named
 * entries: one placed by integer Row and Col, the other by float position, scale, flips and
 * rotation. A level holds only the second kind.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable()]
public class PatternDataInfo
{
    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, and this supplies it.
    /// </summary>
    public PatternDataInfo()
    {
    }


    public int Size = 30;
    /// <summary>
    /// Both lists start empty rather than null, so a new pattern can be filled right away.
    /// </summary>
    public List<LDDataInfo> LDPatternInfo = new List<LDDataInfo>();
    public List<DecoDataInfo> DecoPatternInfo = new List<DecoDataInfo>();
}

[Serializable()]
public class LevelDataInfo
{
    public LevelDataInfo()
    {
    }


    public List<DecoDataInfo> DecoPatternInfo = new List<DecoDataInfo>();
}


[Serializable()]
public class LDDataInfo
{
    public LDDataInfo()
    {
    }

    public string Name
    {
        get;
        set;
    }

    public int Row
    {
        get;
        set;
    }

    public int Col
    {
        get;
        set;
    }
}

[System.Serializable]
public class DecoDataInfo
{
    public DecoDataInfo()
    {
    }

    public string Name
    {
        get;
        set;
    }

    public float X
    {
        get;
        set;
    }
    public float Y
    {
        get;
        set;
    }
    public float ScaleX
    {
        get;
        set;
    }
    public float ScaleY
    {
        get;
        set;
    }

    public bool HorizontalFlip
    {
        get;
        set;
    }

    public bool VerticalFlip
    {
        get;
        set;
    }

    public float Rotation
    {
        get;
        set;
    }

}
