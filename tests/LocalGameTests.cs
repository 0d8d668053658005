using System.Linq;
using UnityEngine;
using Xunit;

public class LocalGameTests
{
    [Fact]
    public void StartShowsTheMenuWithMusicAndBannerAndAsksTheNameOnFirstLaunchOnly()
    {
        using (Play play = new Play())
        {
            Assert.Contains("name window:  [NameClose]", play.Show());
            AudioSource music = GameObject.Find("Main").GetComponent<AudioSource>();
            Assert.True(music.isPlaying && music.loop);
            Assert.Contains("Banner YOUR_AD_UNIT_ID loaded", play.Output);
            play.host.Tap("NameClose");
            play.host.Wait(3);
            Assert.Contains("menu: [Logo] [PlayLocal] [PlayOnline]", play.Show());
            using (Play again = play.Again())
            {
                Assert.DoesNotContain("name window", again.Show());
                Assert.Contains("menu: [Logo] [PlayLocal] [PlayOnline]", again.Show());
            }
        }
    }
}
