using System.Collections.Generic;
using Telvano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SharedTests : EngineTest
    {
        [Fact]
        public void RemapMapsLinearlyAndClampsOnlyWhenAsked()
        {
            Assert.Equal(0.5f, RMath.Remap(0f, -1f, 1f, 0f, 1f), 4);
            Assert.Equal(3f, RMath.Remap(3f, 0f, 1f, 0f, 1f), 4);
            Assert.Equal(1f, RMath.RemapClamped(3f, 0f, 1f, 0f, 1f), 4);
        }

        [Fact]
        public void EasedLerpKeepsEndsAndBendsTheMiddle()
        {
            Assert.Equal(10f, RMath.EasedLerp(10f, 20f, 0f, EasingType.SinInOut), 4);
            Assert.Equal(20f, RMath.EasedLerp(10f, 20f, 1.5f, EasingType.SinIn), 4);
            Assert.True(RMath.EasedLerp(0f, 1f, 0.25f, EasingType.SinOut) > 0.25f);
            Assert.True(RMath.EasedLerp(0f, 1f, 0.25f, EasingType.SinIn) < 0.25f);
        }

        [Fact]
        public void AngleSignedTellsLeftFromRight()
        {
            Assert.Equal(90f, RMath.AngleSigned(Vector3.forward, Vector3.right, Vector3.up), 2);
            Assert.Equal(-90f, RMath.AngleSigned(Vector3.forward, new Vector3(-1, 0, 0), Vector3.up), 2);
        }

        [Fact]
        public void ChaikinSubdivisionKeepsEndsAndAddsCorners()
        {
            var points = new List<Vector3> { Vector3.zero, new Vector3(1, 0, 0), new Vector3(1, 0, 1) };
            List<Vector3> smooth = RMath.SubdivideChaikin(points, 1);
            Assert.Equal(Vector3.zero, smooth[0]);
            Assert.Equal(new Vector3(1, 0, 1), smooth[smooth.Count - 1]);
            Assert.True(smooth.Count > points.Count);
            Assert.DoesNotContain(new Vector3(1, 0, 0), smooth);
        }

        [Fact]
        public void CsvLinesKeepQuotedCommasAndQuotes()
        {
            Assert.Equal(new[] { "K_A", "Hello, world", "say \"hi\"", "" }, CSVReader.SplitCsvLine("K_A,\"Hello, world\",\"say \"\"hi\"\"\","));
        }

        [Fact]
        public void LocalizedLabelShowsTheTableTextAndUnknownKeysShowThemselves()
        {
            var label = new GameObject("Label", typeof(Text)).AddComponent<UILocalize>();
            label.Key = "K_Ok";
            EngineLoop.Frame();
            Assert.Equal("OK", label.GetComponent<Text>().text);
            Assert.Equal("K_NoSuchKey", Localization.Get("K_NoSuchKey"));
        }
    }
}
