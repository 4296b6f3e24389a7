/*
 * Tests single components on their own: the Clawmob Enemy's frame animation, damage, dodging and
 * death, the alphaPulse fade, and the KeyChainCrypto encrypt and decrypt pair. The Clawmob is
 * already in the scene after Launch. The crypto test needs no scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PartsTests : Play
{
    [Fact]
    public void TheClawmobCyclesItsFramesDodgesAndBurnsToDeath()
    {
        Launch();
        var claw = Object.FindObjectOfType<Enemy>();
        var frame = claw.Scroller.BaseRenderer.material;
        Assert.StartsWith("ClawmobMove", frame.mainTexture.name);
        var seen = frame.mainTexture.name;
        // A tenth of a second is enough for the move animation to change frame.
        Engine.Run(0.1f);
        Assert.NotEqual(seen, frame.mainTexture.name);
        StartGame();
        Burn(claw, () => claw.CEnemyState == Enemy.EnemyState.Die);
        Engine.Run(0.5f);
        // The debug text reads current/max hit points, here 0 of 5.
        Assert.Equal("0/5", claw.HPDebug.text);
        Assert.Equal("ClawmobDie4", frame.mainTexture.name);
        Assert.Equal("ClawmobGlowDie4", claw.Scroller.GlowRenderer.material.mainTexture.name);
        Engine.Run(0.6f);
        // The enemy is destroyed about 1.1 seconds after it dies.
        Assert.True(claw == null);
    }

    [Fact]
    public void TheClawmobDiesOnItsLastHitPointAndDodgesTheOthers()
    {
        Launch();
        var claw = Object.FindObjectOfType<Enemy>();
        // Four hits taken off-centre, along transform.right, leave the enemy dodging with 1 of 5
        // hit points. The fifth hit, at its centre, kills it and disables its collider.
        for (int i = 0; i < 4; i++)
            claw.TakeDamage(claw.transform.position + claw.transform.right);
        Assert.Equal(Enemy.EnemyState.Dodge, claw.CEnemyState);
        Engine.Step();
        Assert.Equal("1/5", claw.HPDebug.text);
        claw.TakeDamage(claw.transform.position);
        Assert.Equal(Enemy.EnemyState.Die, claw.CEnemyState);
        Assert.False(claw.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void AlphaPulseFadesTheImageOutAndBackIn()
    {
        Launch();
        var pulse = Object.FindObjectOfType<alphaPulse>();
        // Checked at half-second steps with a tolerance of 0.1, the alpha goes 0, 0.5, 1, 0.5. The
        // first midpoint reads the Renderer's material, and the other points read the Image.
        Assert.Equal(0, pulse.GetComponent<Image>().color.a, 0.1);
        Engine.Run(0.5f);
        Assert.Equal(0.5, pulse.GetComponent<Renderer>().material.color.a, 0.1);
        Engine.Run(0.5f);
        Assert.Equal(1, pulse.GetComponent<Image>().color.a, 0.1);
        Engine.Run(0.5f);
        Assert.Equal(0.5, pulse.GetComponent<Image>().color.a, 0.1);
    }

    [Fact]
    public void KeyChainCryptoRoundTripsAndMatchesDesCbc()
    {
        // The test compares against a fixed ciphertext for the key "abc", then round-trips
        // non-ASCII text with a longer key.
        Assert.Equal("vGF2VdjVab0ZTNSx5P/Ujc8qLa3PgIRO0UbG8KMhq4Y=", KeyChainCrypto.Crypt("Hello, world", "abc"));
        Assert.Equal("Hello, world", KeyChainCrypto.Decrypt("vGF2VdjVab0ZTNSx5P/Ujc8qLa3PgIRO0UbG8KMhq4Y=", "abc"));
        Assert.Equal("€ ünïcode", KeyChainCrypto.Decrypt(KeyChainCrypto.Crypt("€ ünïcode", "a longer secret"), "a longer secret"));
    }
}
