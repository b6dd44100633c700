/*
 * Empty ScriptableObject type that can be created from the Unity Assets menu and declares no data.
 */
using UnityEngine;

[CreateAssetMenu]
public class SceneBgData : ScriptableObject {

}
