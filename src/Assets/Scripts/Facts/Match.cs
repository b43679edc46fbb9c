using System;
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

	[XmlIgnore]
	public string scenarioFileName
	{
		get { return scenarioName; }
		set { scenarioName = value; }
	}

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

	public static Match Load(ViewManager vM, string filename, out string scenarioMD5, bool fromAutosave)
	{
		throw new NotImplementedException("issue 9");
	}

	public static void Save(Match match, ViewManager vM, out string scenarioMD5, bool autosave)
	{
		throw new NotImplementedException("issue 9");
	}

	public static void SaveAs(Match match, string name, ViewManager vM, out string scenarioMD5)
	{
		throw new NotImplementedException("issue 9");
	}
}
