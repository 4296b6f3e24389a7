/*
 * Empty ScriptableObject type that adds no fields or behavior of its own.
 */
using UnityEngine;

public class IKeyChainPluginPath : ScriptableObject 
{

}
