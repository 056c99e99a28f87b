/*
 * Loads a JavaScript module for text-area resizing and asks it to set up a resizer for a given
 * element id. The resulting JS object reference is returned wrapped in IMaybe. Setup must be
 * called and awaited first: until it has stored the module, Init returns No without calling into
 * JavaScript.
 */
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Misc;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace Client.Web.Component.Shared.Services
{
    public class TextAreaResizerService
    {
        private readonly IJSRuntime _js;

        /// <summary>
        /// Starts as No, so calling Init before Setup safely yields No.
        /// </summary>
        private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

        public TextAreaResizerService(IJSRuntime js)
        {
            _js = js;
        }

        public async Task Setup()
        {
            _module = await _js.ImportModule("./_content/Client.Web.Component.Shared/TextAreaResizer.js");
        }

        public async Task<IMaybe<IJSObjectReference>> Init(string elementId)
        {
            if (_module.IsNone()) return Actually.No<IJSObjectReference>();

            if (_module.TryGetValue(out IJSObjectReference? module))
            {
                // The element id is passed to the module's initialize function, and a null
                // reference returned from JavaScript becomes No.
                IJSObjectReference? js = await module.InvokeAsync<IJSObjectReference>("initialize", elementId);

                return js is null ? Actually.No<IJSObjectReference>() : Actually.Yes(js);
            }
            else { }
            
            return Actually.No<IJSObjectReference>();
        }
    }
}
