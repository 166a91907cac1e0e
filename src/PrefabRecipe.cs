/*
 * A ScriptableObject asset holding two GameObject references and no logic of its own.
 */
using UnityEngine;

public class PrefabRecipe : ScriptableObject {
    public GameObject source;
    public GameObject template;
}
