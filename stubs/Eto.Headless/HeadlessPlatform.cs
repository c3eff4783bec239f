// Headless stand-in platform for Eto.Forms: registers an in-memory handler for every handler interface of Eto.dll.
using System;
using System.Reflection;
using Eto.Forms;

namespace Eto.Headless
{
    /// <summary>
    /// A plain Eto platform with no window system: every handler keeps its values in memory.
    /// Start it with <c>new Application(new HeadlessPlatform())</c> or <see cref="Start"/>.
    /// </summary>
    public class HeadlessPlatform : Platform
    {
        static readonly object s_lock = new object();

        public override string ID => "Headless";
        public override bool IsDesktop => true;
        public override bool IsMobile => false;
        public override bool IsValid => true;

        public HeadlessPlatform()
        {
            // Find<T> casts the registered factory to Func<T>, so each interface goes through the generic Add<T>.
            MethodInfo register = typeof(HeadlessPlatform).GetMethod(nameof(Register), BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (Type type in typeof(Platform).Assembly.GetExportedTypes())
            {
                if (type.IsInterface && type.Name.EndsWith("Handler", StringComparison.Ordinal) && !type.ContainsGenericParameters)
                    register.MakeGenericMethod(type).Invoke(this, null);
            }
        }

        void Register<T>() where T : class => Add<T>(() => HeadlessHandler.Make<T>());

        /// <summary>
        /// Creates the Eto application on the headless platform once; later calls return the same application.
        /// </summary>
        public static Application Start()
        {
            lock (s_lock)
            {
                if (Application.Instance != null)
                    return Application.Instance;
                return new Application(Platform.Instance as HeadlessPlatform ?? new HeadlessPlatform());
            }
        }
    }
}
