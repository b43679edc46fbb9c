/*
 * Component holding a counter id on a Unity game object.
 */
using UnityEngine;

public class CounterRaycastIdentifier : MonoBehaviour {

    public int counterID;
}
