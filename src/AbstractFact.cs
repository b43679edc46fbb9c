/*
 * Defines the fact, rule and phase contracts the engine registers, plus a base fact that holds the
 * engine, the view manager and a priority. None of these three fields is XML-serialized, so after
 * loading they must be set again before use.
 */
using System;
using System.Xml.Serialization;

public interface Fact {
	void IsInitialized();
	void Remove();
	int GetPriority();
}

public interface Rule : Fact {
	bool Test_UI(string actor);
}

public interface Phase : Fact {
	void StartPhase();
	void Refresh();
	void Test_UI(string actor);
	void AddRule(Rule rule);
	void RemoveRule(Rule rule);
}

public abstract class AbstractFact : Fact {

	[XmlIgnore]
	public WW2T ww2t;
	[XmlIgnore]
	public ViewManager vM;
	[XmlIgnore]
	public int priority;

	public AbstractFact() {
	}

	public AbstractFact(WW2T ww2t_) {
		ww2t = ww2t_;
	}

	public virtual void IsInitialized() {
	}

	public virtual void Remove() {
	}

	public int GetPriority() {
		return priority;
	}

	/// <summary>
	/// True when this object is an instance of the given type or of any subclass, so callers can
	/// branch on class before casting.
	/// </summary>
	public bool Is(Type type) {
		return type.IsInstanceOfType(this);
	}
}
