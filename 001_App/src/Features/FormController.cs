/*
 * Keeps the Logging.Host it is constructed with; Run, Update and Close have empty bodies.
 */
using Host = Logging.Host;
namespace Features
{
    internal sealed class FormController
    {
        private readonly Host host;
        public FormController(Host host)
        {
            this.host = host;
        }

        public void Run() { }
        public void Update() { }
        public void Close() { }
    }
}
