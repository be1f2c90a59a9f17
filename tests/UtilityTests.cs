using System.Collections;
using System.Collections.Generic;
using IxroTec.Core.Utility;
using UnityEngine;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void WrapCarriesAValuePastOneEndOverToTheOther()
    {
        Assert.Equal(9f, MathsUtils.Wrap(-1f, 0f, 10f));
        Assert.Equal(2f, MathsUtils.Wrap(12f, 0f, 10f));
        Assert.Equal(5f, MathsUtils.Wrap(5f, 0f, 10f));
    }

    [Fact]
    public void NewAssetNameCountsUpUntilTheNameIsFree()
    {
        var taken = new HashSet<string> { "Node", "Node_1" };

        Assert.Equal("Node_2", Utils.GetNewAssetName("Node", name => !taken.Contains(name)));
    }

    [Fact]
    public void ComponentInParentSearchesTheParentsOnly()
    {
        var root = Play.Spawn<SingleNotificationUI>("root");
        var child = Play.Spawn<SingleNotificationUI>("child");
        child.transform.SetParent(root.transform);
        var leaf = new GameObject("leaf").transform;
        leaf.SetParent(child.transform);

        Assert.Same(child, Utils.GetComponentInParent<SingleNotificationUI>(leaf));
        Assert.Null(Utils.GetComponentInParent<SingleNotificationUI>(root.transform));
    }

    [Fact]
    public void CoroutineRunsSynchronouslyThroughNestedRoutines()
    {
        var steps = new List<string>();

        CoroutineUtility.RunCoroutineSynchronously(Outer(steps));

        Assert.Equal(new[] { "outer", "inner", "after" }, steps);
    }

    static IEnumerator Outer(List<string> steps)
    {
        steps.Add("outer");
        yield return Inner(steps);
        steps.Add("after");
    }

    static IEnumerator Inner(List<string> steps)
    {
        steps.Add("inner");
        yield return null;
    }

    [Fact]
    public void CoroutineRunsSynchronouslyPastAYieldedWaitToItsEnd()
    {
        var steps = new List<string>();

        CoroutineUtility.RunCoroutineSynchronously(Waiting(steps));

        Assert.Equal(new[] { "before", "after" }, steps);
    }

    static IEnumerator Waiting(List<string> steps)
    {
        steps.Add("before");
        yield return new WaitForSeconds(1f);
        steps.Add("after");
    }

    [Fact]
    public void AFileNameWithSeveralDotsKeepsTheLastAsItsExtension()
    {
        IxroTec.Core.FileSystem.File file = IxroTec.Core.FileSystem.File.CreateFromSystemPath("/game/Assets/Car.prefab.meta");

        Assert.Equal("Car.prefab", file.FileName);
        Assert.Equal("meta", file.Extension);
    }
}
