/*
 * Stores a match's name, scenario name, host role, client flag, save names and optionally the full
 * scenario, saved to and loaded from XML files. Load and Save pick the autosave or the matches
 * directory, and both report an MD5 of the scenario's bytes through an out parameter.
 * IsInitialized attaches the scenario to ww2t and Remove detaches it.
 */
using System;
using System.IO;
using System.Xml.Serialization;

public class Match : AbstractFact
{
	public string name;
	public string scenarioName;
	public string hostRole;
	public bool isClient;
	public string lastSave;
	public string lastAutosave;
	public Scenario scenario;

	/// <summary>
	/// Alias for scenarioName, kept out of the XML so the value is not written twice.
	/// </summary>
	[XmlIgnore]
	public string scenarioFileName
	{
		get { return scenarioName; }
		set { scenarioName = value; }
	}

	/// <summary>
	/// XmlSerializer needs this parameterless constructor.
	/// </summary>
	public Match()
	{
	}

	public Match(string name_, string scenarioName_, string hostRole_) : this(name_, scenarioName_, hostRole_, false)
	{
	}

	public Match(string name_, string scenarioName_, string hostRole_, bool isClient_)
	{
		name = name_;
		scenarioName = scenarioName_;
		hostRole = hostRole_;
		isClient = isClient_;
	}

	public override void IsInitialized()
	{
		base.IsInitialized();
		ww2t.scenario = scenario;
		ww2t.Add(scenario);
	}

	public override void Remove()
	{
		ww2t.Remove(scenario);
		ww2t.scenario = null;
	}

	/// <summary>
	/// Any read or parse failure is logged rather than thrown. The caller then gets the empty Match
	/// created here, or the deserialized one if the failure came later, and scenarioMD5 stays empty
	/// if it was not yet computed. A match saved without a scenario loads it by name from the
	/// scenarios directory.
	/// </summary>
	public static Match Load(ViewManager vM, string filename, out string scenarioMD5, bool fromAutosave)
	{
		Match match = new Match();
		scenarioMD5 = string.Empty;
		string path = Game.CONFIG[fromAutosave ? Game.CONFIG_DIR_AUTOSAVE : Game.CONFIG_DIR_MATCHES];
		try
		{
			vM.Log("Loading match...");
			string xml;
			using (StreamReader sr = new StreamReader(Path.Combine(path, filename)))
			{
				xml = sr.ReadToEnd();
			}
			match = (Match)Game.DeserializeObject(xml, new XmlSerializer(typeof(Match)));
			if (match.scenario == null)
			{
				match.scenario = Scenario.LoadScenario(match.scenarioName, vM, ref scenarioMD5, Game.CONFIG[Game.CONFIG_DIR_SCENARIOS]);
			}
			else
			{
				scenarioMD5 = Game.GetMD5(Scenario.GetByteArray(match.scenario));
			}
			vM.Log("Match " + match.name + " loaded");
		}
		catch (Exception e)
		{
			Game.DefNull(e);
			vM.Log("Could not find/load match " + filename + " " + path, Game.LOG_TYPE_ERROR);
		}
		return match;
	}

	/// <summary>
	/// The file is named after match.name and overwritten. IO errors are not caught here; SaveAs
	/// catches them.
	/// </summary>
	public static void Save(Match match, ViewManager vM, out string scenarioMD5, bool autosave)
	{
		scenarioMD5 = match.scenario == null ? string.Empty : Game.GetMD5(Scenario.GetByteArray(match.scenario));
		string path = Game.CONFIG[autosave ? Game.CONFIG_DIR_AUTOSAVE : Game.CONFIG_DIR_MATCHES];
		using (StreamWriter sw = new StreamWriter(Path.Combine(path, match.name), false))
		{
			sw.Write(Game.SerializeObject(match, new XmlSerializer(typeof(Match))));
		}
		vM.Log("Match " + match.name + " saved");
	}

	public static void SaveAs(Match match, string name, ViewManager vM, out string scenarioMD5)
	{
		// If saving fails, the old name is restored so the match keeps pointing at its existing
		// file.
		string oldName = match.name;
		match.name = name;
		scenarioMD5 = string.Empty;
		try
		{
			Save(match, vM, out scenarioMD5, false);
		}
		catch (Exception e)
		{
			Game.DefNull(e);
			match.name = oldName;
			vM.Log("Could not save match " + name, Game.LOG_TYPE_ERROR);
		}
	}
}
