using Telvano.RTween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TweenTests : EngineTest
    {
        // A tween added as the sequence loader adds it starts on SequenceLoaded, moves From -> To over Duration and fires its end.
        [Fact]
        public void PositionTweenStartsOnSequenceLoadedAndReachesTo()
        {
            var target = new GameObject("Diana");
            RTweenPosition tween = target.AddComponent<RTweenPosition>();
            tween.From = new Vector3(0f, 1f, 0f);
            tween.To = new Vector3(4f, 1f, 0f);
            tween.Duration = 1f;
            int ends = 0;
            tween.OnEndReached.AddListener(() => ends++);

            SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            EngineLoop.Run(0.5f);

            Assert.True(tween.isPlaying);
            Assert.InRange(target.transform.position.x, 1f, 3f);
            Assert.Equal(0, ends);

            EngineLoop.Run(0.6f);

            Assert.False(tween.isPlaying);
            Assert.Equal(4f, target.transform.position.x, 3);
            Assert.Equal(1f, target.transform.position.y, 3);
            Assert.Equal(1, ends);
        }

        // A UI tween whose object is enabled with StartIsInit plays at once; UnscaledTime keeps it going with the game paused.
        [Fact]
        public void UiImageTweenOnEnableRunsOnUnscaledTimeWhilePaused()
        {
            var glow = new GameObject("Glow");
            glow.SetActive(false);
            Image image = glow.AddComponent<Image>();
            RTweenUIImageColor tween = glow.AddComponent<RTweenUIImageColor>();
            tween.From = new Color(1f, 1f, 1f, 0f);
            tween.To = Color.white;
            tween.Duration = 0.5f;
            tween.StartIsInit = true;
            tween.timeMode = TimeMode.UnscaledTime;
            Time.timeScale = 0f;
            try
            {
                glow.SetActive(true);
                EngineLoop.Run(0.25f);
                Assert.InRange(image.color.a, 0.2f, 0.8f);

                EngineLoop.Run(0.35f);
                Assert.Equal(1f, image.color.a, 3);
            }
            finally
            {
                Time.timeScale = 1f;
            }
        }

        // Yoyo: after reaching To the tween goes back, fires OnBegin at From, and keeps looping.
        [Fact]
        public void YoyoLoopGoesBackAndFiresBegin()
        {
            var label = new GameObject("Label", typeof(RectTransform));
            Text text = label.AddComponent<Text>();
            RTweenUITextColor tween = label.AddComponent<RTweenUITextColor>();
            tween.From = Color.white;
            tween.To = Color.red;
            tween.Duration = 0.5f;
            tween.loop = true;
            tween.loopMode = LoopMode.Yoyo;
            int begins = 0, ends = 0;
            tween.OnBegin.AddListener(() => begins++);
            tween.OnEndReached.AddListener(() => ends++);

            tween.Init();
            Assert.True(EngineLoop.RunUntil(() => ends == 1, 1f));
            Assert.Equal(0f, text.color.g, 3);

            Assert.True(EngineLoop.RunUntil(() => begins == 1, 1f));
            Assert.Equal(1f, text.color.g, 3);
            Assert.True(tween.isPlaying);
        }

        // Delay holds the tween at its start; Stop freezes it where it is.
        [Fact]
        public void DelayHoldsThenStopFreezes()
        {
            var star = new GameObject("Star");
            RTweenScale tween = star.AddComponent<RTweenScale>();
            tween.From = Vector3.one;
            tween.To = new Vector3(3f, 3f, 3f);
            tween.Duration = 1f;
            tween.Delay = 0.5f;
            star.transform.localScale = Vector3.one;

            tween.Play();
            EngineLoop.Run(0.4f);
            Assert.Equal(1f, star.transform.localScale.x, 3);

            EngineLoop.Run(0.6f);
            tween.Stop();
            float frozen = star.transform.localScale.x;
            Assert.InRange(frozen, 1.1f, 2.9f);

            EngineLoop.Run(1f);
            Assert.Equal(frozen, star.transform.localScale.x, 4);
            Assert.False(tween.isPlaying);
        }

        // SSHPlayTween: a tap on its object plays the tweens it is set to play on click.
        [Fact]
        public void TapPlaysTheTargetTweens()
        {
            var icon = new GameObject("Icon");
            SSHTween grow = icon.AddComponent<SSHTween>();
            grow.PropertyToTween = SSHTween.Property.Scale;
            grow.m_vectorFrom = Vector3.one;
            grow.m_vectorTo = new Vector3(2f, 2f, 2f);
            grow.Duration = 0.25f;
            var button = new GameObject("Button", typeof(RectTransform));
            SSHPlayTween player = button.AddComponent<SSHPlayTween>();
            player.Click = true;
            player.TargetTweens = new[] { grow };
            EngineLoop.Frame();

            Assert.Equal(1f, icon.transform.localScale.x, 3);
            ExecuteEvents.Tap(button, Vector2.zero);
            EngineLoop.Run(0.3f);

            Assert.Equal(2f, icon.transform.localScale.x, 3);
        }
    }
}
