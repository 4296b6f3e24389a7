using UnityEngine;

/// <summary>
/// Steps a sprite monster through its frames at a fixed rate on its two renderers, the base and
/// the glow, looping or stopping on the last frame.
/// </summary>
public class SpriteScroller : MonoBehaviour
{
    public Renderer BaseRenderer;
    public Renderer GlowRenderer;
    public float FramesPerSecond;
    public int CurrentFrame;
    private Texture[] baseFrames;
    private Texture[] glowFrames;
    private bool loop;
    private bool cycling;
    private float nextFrameTime;

    public void SetSpriteSets(Texture[] baseSet, Texture[] glowSet)
    {
        baseFrames = baseSet;
        glowFrames = glowSet;
    }

    public void BeginCycleSprites(bool loop)
    {
        this.loop = loop;
        cycling = true;
        CurrentFrame = 0;
        ShowFrame();
    }

    void Update()
    {
        if (!cycling || Time.time < nextFrameTime)
        {
            return;
        }
        if (CurrentFrame + 1 < baseFrames.Length)
        {
            CurrentFrame++;
        }
        else if (loop)
        {
            CurrentFrame = 0;
        }
        else
        {
            cycling = false;
            return;
        }
        ShowFrame();
    }

    void ShowFrame()
    {
        nextFrameTime = Time.time + 1f / FramesPerSecond;
        BaseRenderer.material.mainTexture = baseFrames[CurrentFrame];
        GlowRenderer.material.mainTexture = glowFrames[CurrentFrame];
    }
}
