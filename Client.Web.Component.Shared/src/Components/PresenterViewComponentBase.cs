using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using ElbeRix.Flow.Client.Presenter;

namespace Client.Web.Component.Shared.Components
{
    /// <summary>
    /// Component base class that implements enrolment to a <see cref="ViewPresenterModel{TView,TPresenter}"/> and scoped dependency injection.
    /// </summary>
    /// <typeparam name="TViewModel">Type of the view model to resolve from <see cref="IServiceProvider"/>.</typeparam>
    /// <typeparam name="TView">Interface type of the view represented by the component.</typeparam>
    /// <typeparam name="TPresenter">Presenter implementation type for <typeparamref name="TView"/></typeparam>
    public class PresenterViewComponentBase<TViewModel, TView, TPresenter> : ComponentBase, IDisposable where TViewModel : ViewPresenterModel<TView, TPresenter>, TView where TPresenter : IViewPresenter<TView>
    {
        [Inject]
        private IServiceProvider ServiceProvider { get; set; } = null!;
        
        private TViewModel _model = null!;

        /// <summary>
        /// View model for the component.
        /// </summary>
        private protected TViewModel ComponentViewModel => _model;

        /// <summary>
        /// Empty on purpose so derived Razor components supply their own markup.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }

        /// <summary>
        /// Order matters. The model is resolved first, then derived classes configure it, and only
        /// then is it enrolled, so the configuration is in place when enrolment happens.
        /// </summary>
        protected override void OnInitialized()
        {
            _model = ResolveViewModel();
            BeforeEnrolConfiguration();
            _model.Enrol(_model);
        }

        /// <summary>
        /// Implement in inheriting classes if configuration is necessary before the view model is enrolled.
        /// </summary>
        protected virtual void BeforeEnrolConfiguration()
        {
        }

        /// <summary>
        /// Override this to supply the model another way. The default throws if TViewModel is not
        /// registered.
        /// </summary>
        protected virtual TViewModel ResolveViewModel()
        {
            return ServiceProvider.GetRequiredService<TViewModel>();
        }

        /// <summary>
        /// Unenrols the model. Assumes OnInitialized ran. If it did not, _model is null and this
        /// throws.
        /// </summary>
        public virtual void Dispose()
        {
            _model.Unenrol();
        }
    }
}
