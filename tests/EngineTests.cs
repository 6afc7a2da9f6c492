/*
 * The engine stand-in: a game component in a GameObject tree driven by frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine is one global state: the test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
    public EngineTests()
    {
        Host.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gunpuzzle-engine-tests"));
    }

    [Fact]
    public void FtueHandHidesAtWakeShowsOnEventAndHidesOnTouch()
    {
        GameObject hand = null;
        Host.Build(() =>
        {
            GameObject canvas = new GameObject("Canvas");
            new GameObject("TouchArea").AddComponent<TouchArea>().transform.SetParent(canvas.transform);
            hand = new GameObject("Hand");
            hand.transform.SetParent(canvas.transform);
            hand.AddComponent<FTUEHand>();
        });
        Assert.True(hand.activeSelf);

        Host.Frame();
        Assert.False(hand.activeSelf);

        GameplayEvents.SendShowFTUEHand(true);
        Assert.True(hand.activeSelf);

        Host.Pointer(new Vector3(500f, 900f, 0f), true);
        Host.Frame();
        Assert.False(hand.activeSelf);
    }
}
