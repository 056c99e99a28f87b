/*
 * Declares the signature control's presenter and view contracts. The view starts with a prompt and
 * an optional asynchronous stream source. Update later replaces that value.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;

public interface ISignaturePresenter : IControlPresenter, IViewPresenter<ISignatureView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnOpen { get; }
    PresenterAction OnClear { get; }
}

public interface ISignatureView
{
    void Initialize(string prompt, IMaybe<Func<Task<Stream>>> value);
    Task Update(IMaybe<Func<Task<Stream>>> value);
}
