/*
 * Holds settings for each cube type, serialized to XML. DebugGenerateDefault fills five entries
 * with every flag off, the Mid tile layer, an empty DestroySwap and scores of 60.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

public class CubesConfigData {
    public List<CubeConfig> cubesConfig;
    public void DebugGenerateDefault(){
        cubesConfig = new List<CubeConfig>();
        for (int x = 0; x < 5; x ++){
            CubeConfig c = new CubeConfig();
            // Name is the CubeType member with value x, e.g. x = 0 gives the first member's name;
            // a value with no member gives the number as text.
            c.Name = Enum.ToObject(typeof(CubeType), x).ToString();
            c.IsMovable = false;
            c.IsDesCombine = false;
            c.IsDesCombineRd = false;
            c.IsDesBlast = false;
            c.IsDesBlastRd = false;
            c.IsBlockBlast = false;
            c.IsEmitBlastRd = false;
            c.TileLayer = "Mid";
            c.DestroySwap = string.Empty;
            c.BlastScore = 60;
            c.CombineScore = 60;
            cubesConfig.Add(c);
        }
    }
}
public class CubeConfig{
    /// <summary>
    /// Written as an XML attribute on the CubeConfig element instead of as a child element.
    /// </summary>
    [XmlAttribute]
    public string Name;
    public bool IsMovable;
    public bool IsDesCombine;
    public bool IsDesCombineRd;
    public bool IsDesBlast;
    public bool IsDesBlastRd;
    public bool IsBlockBlast;
    public bool IsEmitBlastRd;
    public int CombineScore;
    public int BlastScore;
    public string TileLayer;
    public string DestroySwap;
}
