/*
 * Plain data models, each deriving from App.Actions.DataModel with its own type as the type
 * argument. They hold public fields and no logic.
 */
namespace Hud
{
    public sealed class RequestData : App.Actions.DataModel<RequestData>
    {
        public string Id;
        public string Title;
        public Handlers.QuantifiedNode Mode;
        public Core.PropertyBag Content;
    }

    public class ResponseData : App.Actions.DataModel<ResponseData>
    {
        public Nodes.TimedRecord Origin;
        public string Tag;
    }

    /// <summary>
    /// Abstract and generic, so each concrete command passes its own type through to DataModel
    /// while sharing the kind, key, arguments, result and data set fields.
    /// </summary>
    public abstract class CommandBase<TModel> : App.Actions.DataModel<TModel>
    {
        public Game2.ButtonAction Kind;
        public string Key;
        public object[] Arguments;
        public object Result;

        public Life.Unity.Model.ViewCustomDataSet DataSet;
    };

    public sealed class EventPayload : App.Actions.DataModel<EventPayload>
    {
        public Game2.ButtonAction Category;
        public string Name;
        public object[] Parameters;
        public object Value;
    }

    public sealed class ScreenRequest : App.Actions.DataModel<ScreenRequest>
    {
        public Handlers.QuantifiedNode Level;
        public Game2.ButterflyBody Target;
    }

    /// <summary>
    /// StartRequest and StopRequest carry no fields; only their type distinguishes them.
    /// </summary>
    public sealed class StartRequest : App.Actions.DataModel<StartRequest>
    {
    }

    public sealed class StopRequest : App.Actions.DataModel<StopRequest>
    {
    }

    public class TokenRequest : App.Actions.DataModel<TokenRequest>
    {
        public string Token;
    }

    /// <summary>
    /// Nothing in these classes invokes OnComplete; it is carried as data.
    /// </summary>
    public class CallbackRequest : App.Actions.DataModel<CallbackRequest>
    {
        public string Title;
        public bool IsEnabled;
        public object State;
        public System.Action OnComplete;
    }

    public class ValueRequest : App.Actions.DataModel<ValueRequest>
    {
        public object Payload;
    }
};
