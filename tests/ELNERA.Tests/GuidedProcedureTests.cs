/*
 * Tests the ProcedureManager on a two-task ProcedureGraph. The first task's only transition
 * condition is an AngleChecker between a handle and a target turned 90° about Y. Private fields of
 * the checkers and the manager are set by name with SetField, and frames are advanced with
 * StandInEngine. The tests cover moving forward once the condition holds and going back, which
 * resets the first task until its condition fails again. A separate test covers how
 * GroupConditionChecker combines its items in All and Any modes and how it negates an item.
 */
using System.Collections.Generic;
using ELNERA.BaseVR;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>Guided procedures, VR side (BaseVR): the procedure manager walks a task graph as its conditions hold.</summary>
    public class GuidedProcedureTests : StandInTest
    {
        /// <summary>
        /// CreateProcedure assigns these fields again on every call, and the tests then move the
        /// handle and compare tasks through them.
        /// </summary>
        private Transform _from;
        private ProcedureTask _first, _second;

        /// <summary>Two tasks; the first is done once the handle faces the way the target does.</summary>
        private ProcedureManager CreateProcedure()
        {
            // The offline room is entered before the manager exists.
            NetworkingTests.EnterOfflineRoom();
            var graph = new GameObject("Graph").AddComponent<ProcedureGraph>();
            _first = graph.AddNode();
            _second = graph.AddNode();
            _from = new GameObject("Handle").transform;
            var to = new GameObject("Target").transform;
            // The handle starts at identity, 90° away from the target, so the first task's
            // condition fails at the start.
            to.rotation = Quaternion.Euler(0, 90, 0);
            var checker = ConditionChecker.Create<AngleChecker>();
            SetField(checker, "_from", _from);
            SetField(checker, "_to", to);
            _first.DefaultTransitionConditions = new List<ConditionChecker> { checker };
            graph.CreateConnection(_first, _second);
            // The graph is set on the manager through the configure callback passed to Create.
            var manager = Create<ProcedureManager>("Procedure", m => SetField(m, "_graph", graph));
            // Three frames let the manager start and select the first task.
            StandInEngine.Run(3);
            return manager;
        }

        [Fact]
        public void TheProcedureMovesOnOnceTheTasksConditionHoldsAndReportsIt()
        {
            var manager = CreateProcedure();
            Assert.Same(_first, manager.GetCurrentTask());
            // Five more frames without moving the handle leave the first task current, because the
            // 90° difference does not satisfy the checker.
            StandInEngine.Run(5);
            Assert.Same(_first, manager.GetCurrentTask());

            // At 80° the handle is 10° from the target, and the test expects this to satisfy the
            // checker's default tolerance.
            _from.rotation = Quaternion.Euler(0, 80, 0);

            Assert.True(StandInEngine.RunUntil(() => manager.GetCurrentTask() == _second, 10));
            // Transition index 0 refers to the single connection made by CreateConnection.
            Assert.True(_first.IsComplete(out var transition) && transition == 0);
            Assert.True(manager.Reports.ContainsKey(_first.Id));
            // The second task has no outgoing connection, so nothing remains ahead.
            Assert.False(manager.ThereAreMoreTasksForward);
        }

        [Fact]
        public void GoingBackResetsThePreviousTaskAndWaitsUntilItsConditionNoLongerHolds()
        {
            var manager = CreateProcedure();
            // The handle faces exactly the same way as the target, so the first task completes.
            _from.rotation = Quaternion.Euler(0, 90, 0);
            StandInEngine.RunUntil(() => manager.GetCurrentTask() == _second, 10);

            manager.GoToPreviousTask();
            StandInEngine.Run(5);

            Assert.Same(_first, manager.GetCurrentTask());
            // Going back clears the completion of the first task.
            Assert.False(_first.IsComplete(out _));
            // While the handle still faces the target, the reset is pending and the task is not completed again.
            StandInEngine.Run(5);
            // The handle still faces the target, yet the task is not completed again. The reset
            // waits until the condition has failed once.
            Assert.Same(_first, manager.GetCurrentTask());

            // Turning away to identity (90° off) lets the pending reset clear. Facing the target
            // again at 148 then moves the procedure forward as before.
            _from.rotation = Quaternion.identity;
            StandInEngine.Run(5);
            Assert.Same(_first, manager.GetCurrentTask());
            _from.rotation = Quaternion.Euler(0, 90, 0);
            Assert.True(StandInEngine.RunUntil(() => manager.GetCurrentTask() == _second, 10));
        }
    

        [Fact]
        public void AGroupConditionNeedsAllOrAnyOfItsItemsAndCanNegateOne()
        {
            // Objects A and B both keep the identity rotation, so the facing checker holds.
            var facing = ConditionChecker.Create<AngleChecker>();
            SetField(facing, "_from", new GameObject("A").transform);
            SetField(facing, "_to", new GameObject("B").transform);
            // Object D is at identity and C is at 90°, so the turned checker fails.
            var turned = ConditionChecker.Create<AngleChecker>();
            var target = new GameObject("C").transform;
            target.rotation = Quaternion.Euler(0, 90, 0);
            SetField(turned, "_from", new GameObject("D").transform);
            SetField(turned, "_to", target);
            // Builds one group item around a checker, with its negate flag set through SetField.
            GroupConditionItem Item(ConditionChecker checker, bool negate)
            {
                var item = new GroupConditionItem();
                SetField(item, "_checker", checker);
                SetField(item, "_negate", negate);
                return item;
            }
            var group = ConditionChecker.Create<GroupConditionChecker>();
            SetField(group, "_conditions", new List<GroupConditionItem>());

            // With an empty list, All holds because no item fails, and Any fails because no item
            // holds.
            SetField(group, "_mode", GroupCheckMode.All);
            Assert.True(group.Check());
            SetField(group, "_mode", GroupCheckMode.Any);
            Assert.False(group.Check());

            // One item holds and one fails, so Any is true and All (182) is false.
            SetField(group, "_conditions", new List<GroupConditionItem> { Item(facing, false), Item(turned, false) });
            Assert.True(group.Check());
            SetField(group, "_mode", GroupCheckMode.All);
            Assert.False(group.Check());
            // Negating the failing turned item makes both items hold, so All becomes true.
            SetField(group, "_conditions", new List<GroupConditionItem> { Item(facing, false), Item(turned, true) });
            Assert.True(group.Check());
        }
    }
}
