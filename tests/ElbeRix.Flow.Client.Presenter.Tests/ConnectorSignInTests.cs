/*
 * Checks that an order app whose connector uses basic sign-in asks for credentials once and
 * submits as the user they name. Answers to the sign-in dialogs are registered up front. The
 * product is set directly on the engine's list item, then the test steps forward twice and checks
 * the texts, the single sign-in prompt and the single success toast.
 */
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ConnectorSignInTests
{
    /// <summary>
    /// Fixed id of the order app this test opens.
    /// </summary>
    private static readonly AppId Order = new(Guid.Parse("50000000-0000-4000-8000-000000000002"));

    /// <summary>
    /// xUnit builds a new instance for each test, so the client is pointed at the shared server
    /// before every test runs.
    /// </summary>
    public ConnectorSignInTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task AConnectorWithBasicSignInAsksForTheCredentialsOnceAndRunsAsTheUserTheyName()
    {
        var (composition, screen) = await ExecutionTests.Open(Order);
        composition.Dialogs.AnswerSignIns(LocalServer.Ann, "flow");
        // The product is chosen on the engine's item, as the list selection's presenter (still to come) does.
        var job = composition.ApplicationState.GetJobContainer().Otherwise(() => throw new InvalidOperationException()).GetMemoryState().Jobs.Values.Single();
        var product = job.CurrentUserStepInstance!.InteractionItems.OfType<ListSelectionItem>().Single();
        product.Value = product.Options[0];
        await screen.Next();
        Assert.Equal("Total 18.5", screen.Texts[0]);

        await screen.Next();
        Assert.Null(screen.Event);
        Assert.StartsWith("Order O-1001-", screen.Texts[0]);
        Assert.Equal("Submitted by Ann Example.", screen.Texts[1]);
        Assert.Equal(["Sign in to Orders"], composition.Dialogs.Messages);
        Assert.Equal(["Signed in to Orders."], composition.Toasts);
    }
}
