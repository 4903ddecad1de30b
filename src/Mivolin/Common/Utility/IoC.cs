using Castle.Windsor;

namespace Mivolin.Common.Utility
{
    /// <summary>
    /// Holds the program's one container; Initialise it before the first Resolve.
    /// </summary>
    public static class IoC
    {
        public static IWindsorContainer Container { get; private set; }

        public static void Initialise(IWindsorContainer container)
        {
            Container = container;
        }

        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }
    }
}
