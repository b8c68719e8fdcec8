// Stands in for Prime31's P31Error: the error a plugin reports with a failure event.
namespace Prime31
{
    public class P31Error
    {
        public string message;

        public P31Error(string message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return message;
        }
    }
}
