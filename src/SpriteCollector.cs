using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frames of the sprite monsters. Each state of the clawmob ("Move", "Attack", "Die") has two
/// frame sets of one length: 0 for its base quad and 1 for its glow.
/// </summary>
public class SpriteCollector : MonoBehaviour
{
    [System.Serializable]
    public class StateFrames
    {
        public string State;
        public Texture[] BaseFrames;
        public Texture[] GlowFrames;
    }

    public static SpriteCollector Instance;
    public List<StateFrames> ClawmobStates = new List<StateFrames>();
    public Dictionary<string, Texture[][]> ClawmobSprites = new Dictionary<string, Texture[][]>();

    void Awake()
    {
        Instance = this;
        foreach (StateFrames state in ClawmobStates)
        {
            ClawmobSprites[state.State] = new[] { state.BaseFrames, state.GlowFrames };
        }
    }
}
