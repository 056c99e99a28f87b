/*
 * Adapts a transition presenter to a load mask and a property-change callback. It enrols itself
 * with the presenter and starts OnInitialize from the constructor. It then shows or hides the mask
 * as the presenter reports visibility, and stores the current progress message for binding.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class TransitionViewModel : ITransitionView
{
    private readonly ILoadMask _temp;
    private readonly Action<string> _raisePropertyChanged;

    public IMaybe<string> ProgressMessage { get; set; } = Actually.No<string>();

    public TransitionViewModel(ITransitionPresenter presenter, ILoadMask temp, Action<string> raisePropertyChanged)
    {
        _temp = temp;
        _raisePropertyChanged = raisePropertyChanged;
        // Enrolment comes first so this view is registered before the presenter starts
        // initializing.
        presenter.Enrol(this);
        presenter.OnInitialize.Start();
    }

    void ITransitionView.Initialize(bool visible, IMaybe<string> currentProgressMessage, IReadOnlyList<string> previousProgressMessages)
    {
        // Initialize only shows the mask; a hidden initial state leaves the mask as it is.
        if (visible)
        {
            _temp.Show();
        }
    }

    void ITransitionView.SetVisible(bool visible)
    {
        if (visible)
        {
            _temp.Show();
        }
        else
        {
            _temp.Hide();
        }
    }

    void ITransitionView.Update(IMaybe<string> currentProgressMessage, IReadOnlyList<string> previousProgressMessages)
    {
        ProgressMessage = currentProgressMessage;
        _raisePropertyChanged(nameof(ProgressMessage));
    }
}
