using System.Collections.Generic;
using Lantevan.Base;
using UnityEngine;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void L1_PoolReusesFreeElementsAndCreatesWhenEmpty()
    {
        int made = 0;
        List<int> freed = new List<int>(), taken = new List<int>();
        Pool<int> pool = new Pool<int>(() => ++made) { WhenFree = freed.Add, WhenBusy = taken.Add };
        pool.IncreaseFreeElement(2);
        Assert.Equal(new[] { 1, 2 }, pool.FreeList);
        Assert.Equal(1, pool.GetFreeElement());
        Assert.Equal(2, pool.GetFreeElementRandom());
        Assert.Equal(3, pool.GetFreeElement());
        pool.FreeElement(1);
        pool.FreeAll();
        Assert.Empty(pool.BusyList);
        Assert.Equal(new[] { 1, 2, 3 }, pool.FreeList);
        Assert.Equal(new[] { 1, 2, 1, 2, 3 }, freed);
        Assert.Equal(new[] { 1, 2, 3 }, taken);
    }
}
