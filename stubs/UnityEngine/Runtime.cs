// Stand-in for the Unity player's runtime: the game names its text encoding with a hidden
// string, which no encoding table knows, so here an encoding name the runtime doesn't know is
// UTF-8. Known names keep their encodings.
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    internal sealed class AnyEncodingName : EncodingProvider
    {
        [ThreadStatic]
        private static bool asking;

        [ModuleInitializer]
        internal static void Register()
        {
            Encoding.RegisterProvider(new AnyEncodingName());
        }

        public override Encoding GetEncoding(string name)
        {
            if (asking) return null;
            asking = true;
            try
            {
                Encoding.GetEncoding(name);
                return null;
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
            finally
            {
                asking = false;
            }
        }

        public override Encoding GetEncoding(int codepage)
        {
            return null;
        }
    }
}
