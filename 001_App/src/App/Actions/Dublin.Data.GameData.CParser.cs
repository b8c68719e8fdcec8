/*
 * Formatter that places a value's text between two fixed message strings; string concatenation
 * turns a null value into nothing.
 */
namespace App.Actions
{
    public sealed class MessageFormatter: global::Core.CustomFormatter
    {
        #region FUNCTION

        public MessageFormatter()
            : base(Text2.Messages2.vc())
        {
        }

        #endregion

        #region OVERRIDE

        public override string Format(object value)
        {
            return Text2.Messages2.cR() + value + Text2.Messages2.cr();
        }

        #endregion
    }
}
