/*
 * Root of rules: holds tooltip and canDo for Test overrides; refuses everything by default.
 */
using System;
using UnityEngine;

//- Parents classes of all rules
public abstract class AbstractRule: AbstractFact, Rule {

	protected String tooltip;
	protected Boolean canDo;

	public AbstractRule() {
	}

	public virtual Boolean Test_UI(String actor) {
		return false;
	}

	public virtual Boolean Test(String actor) {
		return false;
	}
}
