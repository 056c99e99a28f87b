/*
 * Static generic helpers that open a generic component inside a render tree, so the C# compiler
 * infers T from the typed arguments. Each takes the builder and the component's sequence number,
 * then pairs of sequence number and value, and writes every pair between OpenComponent and
 * CloseComponent. The three namespaces keep the helpers apart, so the same class and method names
 * can appear in each.
 */
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

// The type-inference helpers that the Razor generator writes beside a component's render code: the
// committed render code of UserStepControls, ListSelectionControl and BinaryControl opens its
// generic components (InfiniteScroll<T>, MudRadio<T>) through them, so that T is inferred from the
// arguments. Each opens the component and gives it the arguments in the order the call passes
// them: parameters by name, the id and focus handler as attributes, the reference by capture.

namespace __Blazor.Client.Web.Component.Shared.Pages.Execution.UserStepControls
{
    internal static class TypeInference
    {
        /// <summary>
        /// T is inferred from the items delegate, the key function, the item template and the
        /// reference callback together; TotalItems is a plain int and plays no part in the
        /// inference.
        /// </summary>
        public static void CreateInfiniteScroll_0<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, ItemsProviderRequestDelegate<T> __arg0, int __seq1, Func<T, object> __arg1,
            int __seq2, int __arg2, int __seq3, RenderFragment<T> __arg3, int __seq4, RenderFragment __arg4,
            int __seq5, Action<InfiniteScroll<T>> __arg5)
        {
            __builder.OpenComponent<InfiniteScroll<T>>(seq);
            __builder.AddComponentParameter(__seq0, "ItemsProvider", __arg0);
            __builder.AddComponentParameter(__seq1, "ItemKey", __arg1);
            __builder.AddComponentParameter(__seq2, "TotalItems", __arg2);
            __builder.AddComponentParameter(__seq3, "ItemTemplate", __arg3);
            __builder.AddComponentParameter(__seq4, "LoadingTemplate", __arg4);
            // The reference capture comes after every parameter, because Blazor accepts attributes
            // only directly after the component frame. The captured object is cast back to
            // InfiniteScroll<T>, so the caller's callback receives it typed.
            __builder.AddComponentReferenceCapture(__seq5, __value => __arg5((InfiniteScroll<T>)__value));
            __builder.CloseComponent();
        }
    }
}

namespace __Blazor.Client.Web.Component.Shared.Pages.Execution.Controls.ListSelectionControl
{
    internal static class TypeInference
    {
        /// <summary>
        /// Same shape as the helper above, but with no ItemKey, TotalItems second and an
        /// EmptyTemplate added, so each call site keeps a helper of its own.
        /// </summary>
        public static void CreateInfiniteScroll_0<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, ItemsProviderRequestDelegate<T> __arg0, int __seq1, int __arg1,
            int __seq2, RenderFragment<T> __arg2, int __seq3, RenderFragment __arg3, int __seq4, RenderFragment __arg4,
            int __seq5, Action<InfiniteScroll<T>> __arg5)
        {
            __builder.OpenComponent<InfiniteScroll<T>>(seq);
            __builder.AddComponentParameter(__seq0, "ItemsProvider", __arg0);
            __builder.AddComponentParameter(__seq1, "TotalItems", __arg1);
            __builder.AddComponentParameter(__seq2, "ItemTemplate", __arg2);
            __builder.AddComponentParameter(__seq3, "LoadingTemplate", __arg3);
            __builder.AddComponentParameter(__seq4, "EmptyTemplate", __arg4);
            __builder.AddComponentReferenceCapture(__seq5, __value => __arg5((InfiniteScroll<T>)__value));
            __builder.CloseComponent();
        }
    }
}

namespace __Blazor.Client.Web.Component.Shared.Pages.Execution.Controls.BinaryControl
{
    internal static class TypeInference
    {
        /// <summary>
        /// Here T comes from the Value argument alone; the colours, class, focus handler and
        /// content are not generic.
        /// </summary>
        public static void CreateMudRadio_0<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, string __arg0, int __seq1, Color __arg1, int __seq2, Color __arg2, int __seq3, T __arg3,
            int __seq4, string __arg4, int __seq5, EventCallback<FocusEventArgs> __arg5, int __seq6, RenderFragment __arg6)
        {
            __builder.OpenComponent<MudRadio<T>>(seq);
            // The id is written first, straight after the opening frame and ahead of the shared
            // arguments.
            __builder.AddAttribute(__seq0, "id", __arg0);
            AddRadioArguments(__builder, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5, __seq6, __arg6);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Same radio without an id: every sequence and value pair moves up one slot, but the pairs
        /// reach AddRadioArguments in the same order.
        /// </summary>
        public static void CreateMudRadio_1<T>(RenderTreeBuilder __builder, int seq,
            int __seq0, Color __arg0, int __seq1, Color __arg1, int __seq2, T __arg2,
            int __seq3, string __arg3, int __seq4, EventCallback<FocusEventArgs> __arg4, int __seq5, RenderFragment __arg5)
        {
            __builder.OpenComponent<MudRadio<T>>(seq);
            AddRadioArguments(__builder, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Writes only attributes, so it must be called after OpenComponent and before any
        /// reference capture or the CloseComponent of the radio.
        /// </summary>
        private static void AddRadioArguments<T>(RenderTreeBuilder __builder,
            int __seq0, Color __arg0, int __seq1, Color __arg1, int __seq2, T __arg2,
            int __seq3, string __arg3, int __seq4, EventCallback<FocusEventArgs> __arg4, int __seq5, RenderFragment __arg5)
        {
            __builder.AddComponentParameter(__seq0, "Color", __arg0);
            __builder.AddComponentParameter(__seq1, "UncheckedColor", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "Class", __arg3);
            __builder.AddAttribute(__seq4, "onfocus", __arg4);
            __builder.AddComponentParameter(__seq5, "ChildContent", __arg5);
        }
    }
}
