/*
 * Runs workflows read from JSON through UserWorkflowExecution and MachineWorkflowExecution inside
 * a Fixture. The tests move them forward and back, save and read them, and cover breakpoints,
 * pins, connector calls and faulty steps. Order is a five-step user workflow: a start that takes
 * customer and count, a user step with a header and a count input, a decision on count above two,
 * an irreversible assignment of total, and an end. OneStep is a template whose STEP placeholder is
 * replaced by one step between the start and an end that returns count and price.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.State.Extensions;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Tests;

public sealed class ExecutionTests
{
    private static readonly ValueFactory F = ValueFactory.Instance;

    /// <summary>
    /// With count 3 and unit 2.5 the decision takes the Total branch and total becomes 7.5; with
    /// count 1 or 2 it goes straight to Done.
    /// </summary>
    private const string Order = """
        {
          "appId": "5f0e4c1a-0000-0000-0000-000000000001",
          "appVersion": "5f0e4c1a-0000-0000-0000-000000000002",
          "name": "Order",
          "steps": [
            { "kind": "userStart", "id": "00000000-0000-0000-0000-00000000000a", "name": "Start", "parameters": "{customer: text, count: number = 1}",
              "next": "00000000-0000-0000-0000-00000000000b" },
            { "kind": "user", "id": "00000000-0000-0000-0000-00000000000b", "name": "Amount", "dataSources": [{ "variable": "unit", "expression": "2.5" }],
              "controls": [{ "kind": "Header", "label": "Order for {customer}" }, { "kind": "NumericInput", "label": "Count", "variable": "count" }],
              "next": "00000000-0000-0000-0000-00000000000c" },
            { "kind": "decision", "id": "00000000-0000-0000-0000-00000000000c", "name": "Large?", "condition": "count > 2",
              "next": "00000000-0000-0000-0000-00000000000d", "otherwise": "00000000-0000-0000-0000-00000000000e" },
            { "kind": "assignment", "id": "00000000-0000-0000-0000-00000000000d", "name": "Total", "irreversible": true, "variable": "total", "expression": "count * unit",
              "next": "00000000-0000-0000-0000-00000000000e" },
            { "kind": "end", "id": "00000000-0000-0000-0000-00000000000e", "name": "Done" }
          ]
        }
        """;

    /// <summary>
    /// STEP is not valid JSON until it is replaced, so each use here goes through Replace first.
    /// </summary>
    private const string OneStep = """
        {
          "name": "Check",
          "steps": [
            { "kind": "userStart", "id": "00000000-0000-0000-0000-000000000001", "next": "00000000-0000-0000-0000-000000000002" },
            STEP,
            { "kind": "end", "id": "00000000-0000-0000-0000-000000000003", "result": "{count: count, price: price}" }
          ]
        }
        """;

    [Fact]
    public async Task RunsAStoredWorkflowThroughAUserStepADecisionAndAnAssignmentToItsEnd()
    {
        using var fixture = new Fixture(await Fixture.Read(Order));
        // The start step's parameters give count a default of 1, which the count input shows once
        // the user step is reached.
        var execution = await fixture.Start(Variables(("customer", F.Text("Ann"))));
        Assert.True(execution.State.IsInitial());

        // Forward returns whether the end was reached; this first move rests at the user step
        // Amount.
        Assert.False(await Forward(execution));
        Assert.True(execution.State.AsUser(out var user));
        var items = user.UserStepInstance.InteractionItems;
        Assert.Equal("Order for Ann", Assert.IsType<DisplayItem>(items[0]).Label);
        var count = Assert.IsType<NumericInputItem>(items[1]);
        Assert.Equal(1m, Number(count.Value));
        // Setting 3 makes the decision take the Total branch: 3 × 2.5 = 7.5.
        count.Value = F.Number(3);

        Assert.True(await Forward(execution));
        Assert.True(execution.State.IsEnd());
        Assert.Equal(7.5m, Number(execution.State, "total"));
        // The trail lists each step instance passed, in order, including the start and the end.
        Assert.Equal(["Start", "Amount", "Large?", "Total", "Done"], execution.Trail.Select(instance => instance.Step.Name));
        Assert.Equal("5f0e4c1a-0000-0000-0000-000000000002", execution.AppVersion.ToString());
    }

    [Fact]
    public async Task MovesBackToAUserStepOverIrreversibleStepsOnlyWhenAllowed()
    {
        using var fixture = new Fixture(await Fixture.Read(Order));
        var execution = await AtAmount(fixture, 3);
        Assert.True(await Forward(execution));
        var amount = (UserStepInstance)execution.Trail[1];

        // Going back to Amount would undo Total, which is marked irreversible, so the plain check
        // refuses while the check that accepts the consequence allows it.
        Assert.False(execution.CanMoveBackTo(amount));
        Assert.True(execution.CanMoveBackToWithConsequence(amount));
        Assert.Equal("Total", Assert.Single(execution.GetIrreversibleStepsOnMoveBackTo(amount)).Step.Name);
        // Without accepting the consequence, MoveBack throws rather than undoing an irreversible
        // step.
        Assert.Throws<InvalidOperationException>(() => execution.MoveBack(amount));

        // The count of three matches the steps after Amount on the trail (Large?, Total, Done);
        // total is gone afterwards while the count input keeps its 3.
        Assert.Equal(3, execution.MoveBack(amount, true).Count);
        Assert.Same(amount, execution.State.GetLastStepInstanceFromFullTrail());
        Assert.False(execution.State.TryRead("total", out _));
        Assert.Equal(3m, Number(amount.InteractionItems[1].Value));
    }

    [Fact]
    public async Task ReadsASavedExecutionBackWithItsInputsAndKeepsItsTreasures()
    {
        using var fixture = new Fixture(await Fixture.Read(Order));
        // The bytes are put in the fixture's store first, so that a binary value referring to this
        // treasure can be opened after the read.
        var treasure = new TreasureId(Guid.NewGuid());
        fixture.Treasures[treasure] = [1, 2, 3];
        // A fixed date with an offset lets the read-back value be compared with ==, which for
        // DateTimeOffset compares the instant.
        var when = new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.FromHours(1));
        var execution = await fixture.Start(Variables(("customer", F.Text("Ann")), ("when", F.DateTime(when)),
            ("photo", F.Binary(new StorageToTreasureAdapter(fixture), StorageToTreasureAdapter.ToStorageEntryId(treasure), 3))));
        await Forward(execution);
        ((InputInteractionItem)((UserStepRestingState)execution.State).UserStepInstance.InteractionItems[1]).Value = F.Number(4);

        // Save writes the state through the fixture's temporary folder; Read rebuilds a separate
        // execution from the same context.
        await execution.Save();
        var read = await UserWorkflowExecution.Read(execution.ExecutionContext);

        Assert.True(read.State.AsUser(out var user));
        Assert.Equal(execution.Trail[1].Id, user.UserStepInstance.Id);
        Assert.Equal(4m, Number(user.UserStepInstance.InteractionItems[1].Value));
        Assert.True(read.State.TryRead("when", out var readWhen) && readWhen.IsDateTime(out var date) && date == when);
        Assert.True(read.State.TryRead("photo", out var photo) && photo.IsBinary(out var binary) && binary.Id.Value == treasure.ToString());
        // The photo's treasure ends up in Kept, the list that Comb fills, so the execution
        // reported it as still in use.
        Assert.Contains(treasure, fixture.Kept);
        Assert.True(await Forward(read));
        // The input read back is 4, so total is 4 × 2.5 = 10.
        Assert.Equal(10m, Number(read.State, "total"));
    }

    [Fact]
    public async Task StopsAtBreakpointsAndAfterTheNextStepWhenAsked()
    {
        using var fixture = new Fixture(await Fixture.Read(Order));
        var execution = await AtAmount(fixture, 3);
        // The breakpoint is the decision Large?, so the next move rests in a diagnostic state at
        // it instead of running on.
        execution.SetBreakpoints([Guid.Parse("00000000-0000-0000-0000-00000000000c")]);

        Assert.False(await Forward(execution));
        Assert.True(execution.State.AsDiagnostic(out var atDecision));
        Assert.Equal("Large?", atDecision.Step.Name);

        // breakOnNext stops again right after the following step, here Total; the last move then
        // runs to the end.
        Assert.False(await Forward(execution, breakOnNext: true));
        Assert.True(execution.State.AsDiagnostic(out var atTotal));
        Assert.Equal("Total", atTotal.Step.Name);

        Assert.True(await Forward(execution));
        Assert.Equal(7.5m, Number(execution.State, "total"));
    }

    [Fact]
    public async Task APinnedUserStepIsKeptAtHandOncePassedUntilTheExecutionMovesBackToIt()
    {
        // Checklist carries a pin, so once the execution has moved past it, it stays listed as
        // pinned until a move back returns to it.
        using var fixture = new Fixture(await Fixture.Read("""
            {
              "name": "Pinned",
              "steps": [
                { "kind": "userStart", "id": "00000000-0000-0000-0000-000000000001", "next": "00000000-0000-0000-0000-000000000002" },
                { "kind": "user", "id": "00000000-0000-0000-0000-000000000002", "name": "Checklist", "pin": { "icon": "checklist", "color": "#F9A825" },
                  "next": "00000000-0000-0000-0000-000000000003" },
                { "kind": "user", "id": "00000000-0000-0000-0000-000000000003", "name": "Work", "next": "00000000-0000-0000-0000-000000000004" },
                { "kind": "end", "id": "00000000-0000-0000-0000-000000000004" }
              ]
            }
            """));
        var execution = await fixture.Start(Variables());
        await Forward(execution);
        var checklist = (UserStepInstance)execution.State.GetLastStepInstanceFromFullTrail();
        // While the execution rests on Checklist itself, Checklist is not yet listed as pinned.
        Assert.Empty(execution.State.GetPinnedStepInstances());

        await Forward(execution);
        Assert.Same(checklist, Assert.Single(execution.State.GetPinnedStepInstances()));
        Assert.Equal(new StepPin("checklist", "#F9A825"), checklist.Step.Pin);
        Assert.True(await Forward(execution));
        // The pin is still listed after the end is reached.
        Assert.Same(checklist, Assert.Single(execution.State.GetPinnedStepInstances()));

        execution.MoveBack(checklist);
        Assert.Empty(execution.State.GetPinnedStepInstances());
    }

    [Fact]
    public async Task RunsAMachineWorkflowThroughAConnectorTask()
    {
        using var fixture = new Fixture(await Fixture.Read(OneStep.Replace("STEP", """
            { "kind": "machine", "id": "00000000-0000-0000-0000-000000000002", "name": "Price", "taskId": "00000000-0000-0000-0000-0000000000ff",
              "arguments": { "quantity": "count * 2" }, "next": "00000000-0000-0000-0000-000000000003" }
            """)))
        {
            // The connector answers price 9 whatever the arguments, and the fixture records each
            // call's arguments.
            Connector = _ => new Dictionary<string, Value> { ["price"] = F.Number(9) },
        };

        var run = await MachineWorkflowExecution.Create(fixture.Workflow, await fixture.Context(), Variables(("count", F.Number(2))));
        var result = await run.RunAsync(CancellationToken.None);

        // The argument expression count * 2 is evaluated before the call, giving 4 for count 2.
        Assert.Equal(4m, Number(Assert.Single(fixture.Calls)["quantity"]));
        // The end step's result expression prints back with count from the input and the price
        // from the connector.
        Assert.Equal("{count: 2, price: 9}", (await result!.Value.Value.ToPrintedExpression()).Otherwise(""));
    }

    /// <summary>
    /// Each case breaks the middle step in its own way. An incomplete condition and an assignment
    /// with no next step are design failures. An assertion whose condition is false for count 2 is
    /// an assertion failure. A machine step whose connector throws is a connector failure.
    /// </summary>
    [Theory]
    [InlineData("""{ "kind": "decision", "id": "00000000-0000-0000-0000-000000000002", "name": "Broken", "condition": "count >" }""", typeof(WorkflowDesignFailure))]
    [InlineData("""{ "kind": "assignment", "id": "00000000-0000-0000-0000-000000000002", "name": "Dangling", "variable": "price", "expression": "1" }""", typeof(WorkflowDesignFailure))]
    [InlineData("""{ "kind": "assertion", "id": "00000000-0000-0000-0000-000000000002", "name": "Enough", "condition": "count > 5", "message": "Only {count}" }""",
        typeof(WorkflowAssertionFailure))]
    [InlineData("""{ "kind": "machine", "id": "00000000-0000-0000-0000-000000000002", "name": "Price" }""", typeof(WorkflowConnectorFailure))]
    public async Task FailsAtTheFaultyStepAndStaysWhereItRested(string step, Type failure)
    {
        using var fixture = new Fixture(await Fixture.Read(OneStep.Replace("STEP", step)))
        {
            Connector = _ => throw new HttpRequestException("The connector is down"),
        };
        var execution = await fixture.Start(Variables(("count", F.Number(2))));

        // A failed move gives false from TryGetSuccessOrFailure and leaves the execution in its
        // initial state.
        Assert.False((await execution.MoveForward(Nothing.Of<IUserWorkflowExecutionListener>())).TryGetSuccessOrFailure(out _, out var userFailure));
        Assert.IsType(failure, userFailure);
        Assert.Equal(fixture.Workflow.AllSteps[1].Name, userFailure.StepName);
        Assert.True(execution.State.IsInitial());

        var run = await MachineWorkflowExecution.Create(fixture.Workflow, await fixture.Context(), Variables(("count", F.Number(2))));
        // A machine run reports the same failure type by throwing MachineWorkflowFailureException,
        // which carries it.
        Assert.IsType(failure, (await Assert.ThrowsAsync<MachineWorkflowFailureException>(() => run.RunAsync(CancellationToken.None))).Failure);
    }

    /// <summary>
    /// Starts Order for Ann, moves to Amount and sets its count input to the given value; callers
    /// move forward from there.
    /// </summary>
    private static async Task<UserWorkflowExecution> AtAmount(Fixture fixture, decimal count)
    {
        var execution = await fixture.Start(Variables(("customer", F.Text("Ann"))));
        await Forward(execution);
        ((InputInteractionItem)((UserStepRestingState)execution.State).UserStepInstance.InteractionItems[1]).Value = F.Number(count);
        return execution;
    }

    /// <summary>
    /// Moves forward with a listener that does nothing, asserts that the move succeeded (showing
    /// the failure text otherwise) and returns whether the end was reached.
    /// </summary>
    private static async Task<bool> Forward(UserWorkflowExecution execution, bool breakOnNext = false)
    {
        var moved = await execution.MoveForward(Nothing.Of<IUserWorkflowExecutionListener>(), breakOnNext: breakOnNext);
        Assert.True(moved.TryGetSuccessOrFailure(out var reachedEnd, out var failure), failure?.DisplayText);
        return reachedEnd;
    }

    /// <summary>
    /// A repeated name makes ToDictionary throw.
    /// </summary>
    private static IEnvironment<Value> Variables(params (string Name, Value Value)[] variables) =>
        new DictionaryEnvironment<Value>(variables.ToDictionary(v => v.Name, v => v.Value));

    /// <summary>
    /// Throws when the value is not a number, so a wrong type fails the test at once.
    /// </summary>
    private static decimal Number(Value value) => value.IsNumber(out var number) ? number : throw new InvalidOperationException("No number");

    private static decimal Number(IEnvironment<Value> environment, string name) => environment.TryRead(name, out var value) ? Number(value) : throw new KeyNotFoundException(name);
}
