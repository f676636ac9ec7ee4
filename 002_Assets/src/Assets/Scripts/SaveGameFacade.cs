/*
 * Holds a saved game as public fields that XmlSerializer turns into XML and back. NewSave makes an
 * empty save bound to a file path. ReadSave builds one from that file's XML and binds it to the
 * path it came from. Persist writes the whole object back over that path. Reading and writing
 * share one serializer, built on first use.
 */
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/*
	SaveGameFacade
	The contents of a saved game, written to and read from its file as XML.
*/
public class SaveGameFacade
{
	public class Wolf
	{
		public Vector3 location;
		public Quaternion rotation;
		public Sex sex;
		public string name;
		public float health;
		public float energy;
		public Color color;
		public int peltIndex;
		public float speed;
		public float strength;
		public float stamina;
		public float size;
	}

	public class WolfStats
	{
		public int cowElkKilled;
		public int bullElkKilled;
		public int coyotesKilled;
		public int grizzliesKilled;
		public int haresKilled;
		public int carcassesFed;
		public int grizzliesChasedAway;
		public int dispersalMateEncounters;
		public int deaths;
		public int strangerWolfSurvivals;
		public int elkHunts;
		public float timeInGame;
	}

	public class MateData
	{
		public Wolf wolf;
	}

	public class Carcass
	{
		public Vector3 location;
		public float foodValue;
	}

	public class StrangerStatistics
	{
		public string triggerName;
		public int npcsMet;
		public int dispersalThreshold;
	}

	public class StrangerWolf
	{
		public string packName;
		public string name;
		public bool isAlive;
	}

	public class PCData
	{
		public Wolf wolf;
		public int experience;
		public WolfStats stats;
		public MateData mate;		// null: no mate
		[XmlArrayItem(typeof(StrangerStatistics))]
		public ArrayList npcsMetData = new ArrayList();
	}

	public PCData pcData;
	/// <summary>
	/// ArrayList elements are untyped; this attribute names the element type, so entries are
	/// written and read back as Carcass.
	/// </summary>
	[XmlArrayItem(typeof(Carcass))]
	public ArrayList carcasses = new ArrayList();
	[XmlArrayItem(typeof(StrangerWolf))]
	public ArrayList strangerWolves = new ArrayList();

	/// <summary>
	/// Private, so it is never written to the XML; NewSave or ReadSave must set it before Persist
	/// runs.
	/// </summary>
	private string path;

	private static XmlSerializer serializer;

	// Quaternion.eulerAngles is a settable property: only its four fields are stored
	private static XmlSerializer Serializer()
	{
		if (serializer == null)
		{
			XmlAttributeOverrides skip = new XmlAttributeOverrides();
			XmlAttributes ignore = new XmlAttributes();
			ignore.XmlIgnore = true;
			skip.Add(typeof(Quaternion), "eulerAngles", ignore);
			serializer = new XmlSerializer(typeof(SaveGameFacade), skip);
		}
		return serializer;
	}

	public static SaveGameFacade NewSave(string path)
	{
		SaveGameFacade save = new SaveGameFacade();
		save.path = path;
		return save;
	}

	public static SaveGameFacade ReadSave(string path)
	{
		using (StreamReader reader = new StreamReader(path))
		{
			// The file holds no path, so the one it was read from is set again.
			SaveGameFacade save = (SaveGameFacade)Serializer().Deserialize(reader);
			save.path = path;
			return save;
		}
	}

	public void Persist()
	{
		// StreamWriter replaces any file already at path rather than appending to it.
		using (StreamWriter writer = new StreamWriter(path))
			Serializer().Serialize(writer, this);
	}
}
