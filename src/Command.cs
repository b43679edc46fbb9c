/*
 * Parses one command from an array of already-split string fields. Field 0 is an integer index,
 * field 1 the actor and field 2 the action. Fields 3 to 5 are optional flags, and every field from
 * 6 onward is a method parameter. Any exception during parsing is caught and logged rather than
 * thrown, and hasParsingError is set.
 */
using UnityEngine;
using System;

public class Command : AbstractFact {

    public int index;
    public string actor;
    public string action;
    public string methodParameters = string.Empty;
    public bool isLogged;
    public bool doSendOverNetwork;
    public bool isShownInLog;
    public bool hasParsingError;
    private string[] parameters;
    public string[] methodParametersOnly;

    public Command (string[] parameters_) {
        try {
            hasParsingError = false;
            parameters = parameters_;
            // This throws if the array has fewer than three entries or field 0 isn't an integer;
            // the catch below handles both, and fields assigned before the failure keep their
            // values.
            index = int.Parse (parameters[0].Trim ());
            actor = parameters[1].Trim ();
            action = parameters[2].Trim ();
            if (parameters.Length > 3) {
                // Only the exact text "True" after trimming sets a flag; "true" or "1" yields
                // false.
                isLogged = parameters[3].Trim () == "True";
                if (parameters.Length > 4) {
                    doSendOverNetwork = parameters[4].Trim () == "True";
                    if (parameters.Length > 5) {
                        isShownInLog = parameters[5].Trim () == "True";
                        if (parameters.Length > 6) {
                            // For example, 8 fields give a two-element array holding fields 6 and
                            // 7.
                            methodParametersOnly = new string[parameters.Length - 6];
                            for (int i = 6; i < parameters.Length; i++) {
                                methodParametersOnly[i - 6] = parameters[i];
                                // Each parameter is appended untrimmed and followed by a space, so
                                // "a" and "b" become "a b " with a trailing space.
                                methodParameters = methodParameters + parameters[i] + " ";
                            }
                        }
                    }
                }
            }
        } catch (Exception e) {
            hasParsingError = true;
            Game.DefNull (e);
            Debug.Log ("Could not parse command");
        }
    }

    public void AddSendMessageString (string message) {
    }
}
