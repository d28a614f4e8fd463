/*
 * Tray icons are read from icon files embedded in the executing assembly, and every property read
 * builds a new Icon from its stream.
 */
using System.Drawing;
using System.Reflection;

namespace Telrino.Client.ClientAgent.Properties
{
    /// <summary>
    /// The tray icons, embedded as Resources\&lt;name&gt;.ico (blank placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Icon hubcapp_connected
        {
            get { return LoadIcon("hubcapp_connected.ico"); }
        }

        internal static Icon hubcapp_disconnected
        {
            get { return LoadIcon("hubcapp_disconnected.ico"); }
        }

        private static Icon LoadIcon(string file)
        {
            // The resource name joins Program's namespace, ".Resources." and the file name, so
            // each icon must be embedded under exactly that name.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(Program).Namespace + ".Resources." + file))
            {
                return new Icon(stream);
            }
        }
    }
}
