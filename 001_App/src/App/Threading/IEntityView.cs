/*
 * Declares a view exposing model, URI and response; Render hands its RenderResult to a callback.
 */
using Logging;
using App.Threading;
using System;
namespace App.Threading
{
    public interface IEntityView : IViewBase
    {
        ViewModel GetModel();
        Uri GetUri();
        IHttpResponse GetController();
        void Render(object context, Action<RenderResult> callback);
        void Refresh();
    }
}
