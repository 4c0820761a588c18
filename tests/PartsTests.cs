/*
 * Tests check the behaviour of shared game parts: a Money value that carries amounts across
 * letter-named units, a tag-keyed object pool, level tables for cards, an ellipse drawn with a
 * LineRenderer, and a switch that turns UI input off and on. Scene tests register a setup callback
 * with Engine.AddScene and assert only after Engine.Step, which is when the pool has been filled
 * and the line drawn. The pool and click tests drive one object through a sequence of calls, so
 * each assertion depends on the state the previous call left.
 */
using System.Collections.Generic;
using Lanvabex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The parts every job rests on: Money, ObjectPooler, CardInfoManager,
/// DrawCircleLine and EventManagerController.
/// </summary>
public class PartsTests
{
    // ---- Money ----

    [Fact]
    public void MoneyArithmeticCarriesAcrossUnits()
    {
        // Adding 1.5 B and 200 A gives 1.7 B, so one B is 1000 A and the sum is carried up into
        // the larger unit.
        Assert.Equal("1.7 B", (new Money(1.5, "B") + new Money(200, "A")).ToString());
        // 999 A plus 1 A reaches 1000 A and must normalise to exactly 1 B for equality to hold.
        Assert.Equal(new Money(1, "B"), new Money(999, "A") + new Money(1, "A"));
        // Subtracting across units borrows down: 1 B minus 1 A is 1000 minus 1, which is 999 A.
        Assert.Equal("999.0 A", (new Money(1, "B") - new Money(1, "A")).ToString());
        Assert.Equal("-1.0 A", (new Money(1, "A") - new Money(2, "A")).ToString());
        // Multiplication works on full amounts: 2 A is 2000 and 600 A is 600000, so the product is
        // 1.2e9, shown as 1.2 C.
        Assert.Equal("1.2 C", (new Money(2, "A") * new Money(600, "A")).ToString());
        // 6 B divided by 2 A is 6,000,000 divided by 2000, which is 3000, shown as 3.0 A.
        Assert.Equal("3.0 A", (new Money(6, "B") / new Money(2, "A")).ToString());
        // A divisor with the larger unit scales the quotient down to unit 0.
        Assert.Equal(0.001, (double)(new Money(1, "A") / new Money(1, "B")), 6);
        Assert.Equal(new Money(0), new Money(5, "C") - new Money(5, "C"));
        // A zero divisor gives an infinite amount, and does not hang.
        var quotient = System.Threading.Tasks.Task.Run(() => (double)(new Money(5) / new Money(0)));
        // Running the division on a task with a two-second wait turns a hang into a failed
        // assertion instead of a stalled test run.
        Assert.True(quotient.Wait(2000) && double.IsPositiveInfinity(quotient.Result));
        // Conversion to double keeps the whole range.
        Assert.Equal(2e39, (double)new Money(2, 13), 1e25);
    }

    [Fact]
    public void MoneyComparesByUnitFirst()
    {
        // The unit is compared before the amount, so 999 A is below 1 B even though 999 is greater
        // than 1.
        Assert.True(new Money(999, "A") < new Money(1, "B"));
        Assert.True(new Money(1, "B") > new Money(999, "A"));
        Assert.False(new Money(1, "B") < new Money(999, "A"));
        // For negatives, the larger unit makes the value more negative: -1 B is -1000 A, which is
        // below -999 A.
        Assert.True(new Money(-1, "B") < new Money(-999, "A"));
        Assert.True(new Money(-999, "A") > new Money(-1, "B"));
        Assert.True(new Money(0.5) < new Money(1, "A"));
        // 1500 at unit 0 and 1.5 A are the same amount, so both >= and <= hold and != is false.
        Assert.True(new Money(1500) >= new Money(1.5, "A"));
        Assert.True(new Money(1500) <= new Money(1.5, "A"));
        Assert.False(new Money(1500) != new Money(1.5, "A"));
        Assert.False(new Money(1499) >= new Money(1.5, "A"));
    }

    [Fact]
    public void MoneyTextBothWays()
    {
        // A bare number string is scaled into units: 1,500,000 becomes 1.5 B.
        Assert.Equal("1.5 B", ((Money)"1500000").ToString());
        Assert.Equal("1.5 B", ((Money)"1.5 B").ToString());
        Assert.Equal("2.5 Z", ((Money)"2.5 Z").ToString());
        // After Z, unit names continue with two letters.
        Assert.Equal("2.5 AA", ((Money)"2.5 AA").ToString());
        // The numeric constructor takes a unit index, and index 53 must match the text BA in both
        // directions.
        Assert.Equal(new Money(1, 53), (Money)"1 BA");
        Assert.Equal("1.0 BA", new Money(1, 53).ToString());
        // The format string sets the decimals, and passing false drops the unit letter.
        Assert.Equal("1.50 A", new Money(1500).ToString("0.00"));
        Assert.Equal("1.5", new Money(1500).ToString("0.0", false));
        // Unit 0 prints a whole number, an unparsable number gives zero.
        Assert.Equal("13", new Money(12.7).ToString());
        // Text that does not parse as a number gives zero, with or without a unit letter.
        Assert.Equal("0", ((Money)"abc").ToString());
        Assert.Equal("0", ((Money)"x B").ToString());
    }

    [Fact]
    public void MoneyToInt32OutOfRangeIsInvalid()
    {
        Money.MoneyToInt32 ok = new Money(1.5, "B").ToInt32();
        Assert.True(ok.valid);
        Assert.Equal(1500000, ok.value);
        // 3 C is 3,000,000,000, which is above int.MaxValue, so valid is false. The negative case
        // fails the lower bound in the same way.
        Assert.False(new Money(3, "C").ToInt32().valid);
        Assert.False(new Money(-3, "C").ToInt32().valid);
        Assert.True(new Money(3, "C").ToInt64().valid);
        // 1.5 F is 1.5 times 1000 to the sixth power, which is 1.5e18 and fits in a long.
        Assert.Equal(1500000000000000000L, new Money(1.5, "F").ToInt64().value);
    }

    // ---- ObjectPooler ----

    class Spawned : MonoBehaviour, IPooledObject
    {
        /// <summary>
        /// The spawns field counts OnObjectSpawn calls, so the test can tell a reused object from a
        /// new one.
        /// </summary>
        public int spawns;
        public void OnObjectSpawn() { spawns++; }
    }

    [Fact]
    public void PoolerReusesFreeObjectAndGrowsWhenFull()
    {
        Engine.Reset();
        ObjectPooler pooler = null;
        Engine.AddScene("parts", () =>
        {
            GameObject a = Engine.Prefab("a");
            GameObject b = Engine.Prefab("b");
            b.AddComponent<Spawned>();
            pooler = new GameObject("pooler").AddComponent<ObjectPooler>();
            pooler.pools = new[]
            {
                new ObjectPooler.Pool { tag = "a", prefab = a, size = 2 },
                new ObjectPooler.Pool { tag = "b", prefab = b, size = 1 },
            };
        });
        Engine.Step();
        // Pool index 1 is the b pool. Its list is read once, and later growth still shows in
        // pooled.
        List<GameObject> pooled = pooler.pools[1].PooledObjects;
        Assert.Single(pooled);
        // Pooled objects start inactive, waiting to be handed out.
        Assert.False(pooled[0].activeSelf);

        GameObject first = pooler.GetPooledObject("b", new Vector3(1, 2, 0), Quaternion.identity);
        Assert.Same(pooled[0], first);
        Assert.True(first.activeInHierarchy);
        Assert.Equal(new Vector3(1, 2, 0), first.transform.position);
        Assert.Equal(1, first.GetComponent<Spawned>().spawns);

        // Deactivating the object frees it again, so the next request returns the same object and
        // spawns rises to 2.
        first.SetActive(false);
        Assert.Same(first, pooler.GetPooledObject("b", Vector3.zero, Quaternion.identity));
        Assert.Equal(2, first.GetComponent<Spawned>().spawns);

        // The only object is in use: a new one is made, kept and returned active.
        GameObject grown = pooler.GetPooledObject("b", new Vector3(3, 4, 0), Quaternion.identity);
        Assert.NotSame(first, grown);
        Assert.Equal(2, pooled.Count);
        Assert.Same(grown, pooled[1]);
        Assert.True(grown.activeInHierarchy);
        Assert.Equal(new Vector3(3, 4, 0), grown.transform.position);
        Assert.Equal(1, grown.GetComponent<Spawned>().spawns);
        // Growing pool b leaves pool a at its configured size of 2.
        Assert.Equal(2, pooler.pools[0].PooledObjects.Count);

        pooler.willGrow = false;
        // With growth off and both b objects active, the request returns null and nothing is
        // added.
        Assert.Null(pooler.GetPooledObject("b", Vector3.zero, Quaternion.identity));
        Assert.Equal(2, pooled.Count);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- CardInfoManager ----

    [Fact]
    public void CardTablesByLevel()
    {
        Engine.Reset();
        CardInfoManager cards = new GameObject("cards").AddComponent<CardInfoManager>();
        // Adding the component sets the static Instance.
        Assert.Same(cards, CardInfoManager.Instance);
        Assert.Equal(cards.maxLevel, cards.needCardNumber.Length);
        Assert.Equal(new[] { 2, 4, 6, 9, 13 }, cards.needCardNumber[0..5]);
        Assert.Equal(new[] { 1, 2, 3, 4, 6 }, cards.needCardNumberForTower[0..5]);
        // The int literals become Money through an implicit conversion.
        Assert.Equal(new Money[] { 300, 800, 2300, 4800 }, cards.needGoldAmount[0..4]);
        Assert.Equal(new Money[] { 150, 400, 1150, 2400 }, cards.needGoldAmountForTower[0..4]);
        float[] gain = { 0f, 0.10f, 0.17f, 0.24f };
        // Each total is the running sum of the gains: 0.10 plus 0.17 is 0.27, then plus 0.24 is
        // 0.51.
        float[] total = { 0f, 0.10f, 0.27f, 0.51f };
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(gain[i], cards.abilityIncreaseAmount[i], 4);
            Assert.Equal(total[i], cards.currentAbilityIncreaseAmount[i], 4);
        }
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- DrawCircleLine ----

    [Fact]
    public void CircleLinePointsOfEllipse()
    {
        Engine.Reset();
        LineRenderer line = null;
        Engine.AddScene("parts", () =>
        {
            GameObject go = new GameObject("orbit");
            line = go.AddComponent<LineRenderer>();
            DrawCircleLine circle = go.AddComponent<DrawCircleLine>();
            circle.segments = 4;
            circle.xradius = 2f;
            circle.yradius = 1f;
            circle.center = new Vector3(1, 2, 0);
        });
        Engine.Step();
        // The center goes to the transform, and with useWorldSpace off the points are local to it.
        Assert.Equal(new Vector3(1, 2, 0), line.transform.position);
        Assert.False(line.useWorldSpace);
        // Four segments give five points, because the last point repeats the first.
        Assert.Equal(5, line.positionCount);
        // Starts 20° clockwise from the top, x = sin * xradius, y = cos * yradius; the last point closes the loop.
        float[,] points = { { 0.684f, 0.940f }, { 1.879f, -0.342f }, { -0.684f, -0.940f }, { -1.879f, 0.342f }, { 0.684f, 0.940f } };
        for (int i = 0; i < 5; i++)
        {
            // The first point is at 20°: sin 20° × 2 = 0.684 and cos 20° × 1 = 0.940. Each step
            // adds 90°, so 110° gives 1.879 and -0.342.
            Assert.Equal(points[i, 0], line.GetPosition(i).x, 3);
            Assert.Equal(points[i, 1], line.GetPosition(i).y, 3);
            Assert.Equal(0f, line.GetPosition(i).z);
        }
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- EventManagerController ----

    [Fact]
    public void ClicksIgnoredWhileEventSystemOff()
    {
        Engine.Reset();
        EventManagerController events = null;
        int clicks = 0;
        Engine.AddScene("parts", () =>
        {
            GameObject system = new GameObject("EventSystem");
            system.AddComponent<EventSystem>();
            events = new GameObject("events").AddComponent<EventManagerController>();
            events.eventSystem = system;
            new GameObject("button").AddComponent<Button>().onClick.AddListener(() => clicks++);
        });
        Engine.Step();
        // The click lands while the event system is active.
        Engine.Click("button");
        Assert.Equal(1, clicks);

        events.DeactivateEventSystem();
        // With the event system deactivated the click is dropped and the count stays at 1.
        Engine.Click("button");
        Assert.Equal(1, clicks);

        events.ActivateEventSystem();
        // Reactivating the system restores input, so the count reaches 2.
        Engine.Click("button");
        Assert.Equal(2, clicks);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
