// Under Mono, creating a COM class asks ole32's CoCreateInstance, which is not here. Mono's runtime
// first asks the creation callback registered for the class (ExtensibleClassFactory's table, a
// private field of Mono's): the one set here for DirManClass creates the ActiveX stand-in of
// stubs/ConsoleActiveX, found by name as COM finds a class's server, and hands over its IUnknown.
// Mono has no ComEventInterface: the events come through the component's connection point
// (_DDirManEvents_EventProvider), the class's own add_/remove_ members stop the runtime.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DIRMANLib
{
    internal static class DirManStandIn
    {
        [ModuleInitializer]
        internal static void Register()
        {
            FieldInfo table = typeof(ExtensibleClassFactory).GetField("hashtable", BindingFlags.NonPublic | BindingFlags.Static);
            Type server = Type.GetType("ConsoleActiveX.DirManControl, ConsoleActiveX");
            if (table == null || server == null) return;
            ((Hashtable)table.GetValue(null))[typeof(DirManClass)] =
                new ObjectCreationDelegate(outer => Marshal.GetIUnknownForObject(Activator.CreateInstance(server)));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module initializer attribute, which the .NET Framework does not define.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
