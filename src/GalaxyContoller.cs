/*
 * Loads game data tables from XML text assets under Unity's Resources folders: one table of sphere
 * stats and one of PVE level settings. Each container's static Load reads the asset's text and
 * deserializes it into the container. Each item element in the XML becomes one entry in the
 * container's list. The row classes only map XML attributes and elements to public fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using UnityEngine;

[XmlRoot("CyberSpheresCollection")]
public class CybersphereStatsContainer
{
	
	/// <summary>
	/// The CyberSpheres element wraps the list, and each CyberSphere child becomes one
	/// CyberSphereStats.
	/// </summary>
	[XmlArray("CyberSpheres"),XmlArrayItem("CyberSphere")]
	public List<CyberSphereStats> CyberSphereStatsList = new List<CyberSphereStats>();
	public static CybersphereStatsContainer Load(string path)
	{
		// The path is relative to a Resources folder and has no file extension.
		var _xml = UnityEngine.Resources.Load<TextAsset>(path);
		XmlSerializer serializer = new XmlSerializer(typeof(CybersphereStatsContainer));
		StringReader reader = new StringReader(_xml.text);
		
		// Malformed XML makes Deserialize throw InvalidOperationException.
		var items = serializer.Deserialize(reader) as CybersphereStatsContainer;
		
		reader.Close();
		
		return items;
	}
}

public class CyberSphereStats
{
	/// <summary>
	/// This value comes from an attribute on each CyberSphere element, not from a child element.
	/// </summary>
	[XmlAttribute("CSIndex")]
	public string CSIndex;
	
	[XmlElement("ItemIndex")]
	public int ItemIndex;
	
	[XmlElement("Name")]
	public string Name;
	
	[XmlElement("Description")]
	public string Description;
	
	[XmlElement("Health")]
	public float Health;
	
	[XmlElement("Speed")]
	public float Speed;
	
	[XmlElement("Damage")]
	public float Damage;
	
	[XmlElement("Accuracy")]
	public string Accuracy;
	
	[XmlElement("Heat")]
	public float Heat;
	
	[XmlElement("Product")]
	public string Product;

	[XmlElement("Price")]
	public int Price;
}

[XmlRoot("LevelsPVEStatsCollection")]
public class LevelsPVEStatsContainer
{
	
	[XmlArray("LevelsPVE"),XmlArrayItem("LevelPVE")]
	public List<SceneStats> LevelsPVEStatsList = new List<SceneStats>();
	/// <summary>
	/// Works like the sphere loader, but expects the LevelsPVEStatsCollection root element.
	/// </summary>
	public static LevelsPVEStatsContainer Load(string path)
	{
		var _xml = UnityEngine.Resources.Load<TextAsset>(path);
		XmlSerializer serializer = new XmlSerializer(typeof(LevelsPVEStatsContainer));
		StringReader reader = new StringReader(_xml.text);
		
		var items = serializer.Deserialize(reader) as LevelsPVEStatsContainer;
		
		reader.Close();
		
		return items;
	}
}

public class SceneStats
{
	[XmlAttribute("Lindex")]
	public int Lindex;
	
	[XmlElement("ItemIndex")]
	public int ItemIndex;
	
	[XmlElement("MaxGameTime")]
	public int MaxGameTime;
	
	[XmlElement("StartEnemyCount")]
	public int StartEnemyCount;
	
	[XmlElement("StartEnemyPower")]
	public int StartEnemyPower;
	
	[XmlElement("StartWaveScore")]
	public int StartWaveScore;	
	
	[XmlElement("StartEnemyTier")]
	public int StartEnemyTier;

	[XmlElement("MaxWaveNum")]
	public int MaxWaveNum;

	[XmlElement("BossWaveEvery")]
	public int BossWaveEvery;
}
