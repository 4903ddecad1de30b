// Stand-in: the Castle Windsor 2.x registration calls this code was written against
// (AddComponent, Kernel.AddComponentInstance), which Windsor 6 no longer has. Each one hands
// on to Windsor 6's registration API; components stay singletons, as they were in 2.x.
using System;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;

namespace Castle.Windsor
{
    public static class WindsorCompatibility
    {
        public static IWindsorContainer AddComponent<T>(this IWindsorContainer container) where T : class
        {
            return container.Register(Component.For<T>());
        }

        public static IWindsorContainer AddComponent(this IWindsorContainer container, string key, Type classType)
        {
            return container.Register(Component.For(classType).Named(key));
        }

        public static IWindsorContainer AddComponent(this IWindsorContainer container, string key, Type serviceType, Type classType)
        {
            return container.Register(Component.For(serviceType).ImplementedBy(classType).Named(key));
        }
    }
}

namespace Castle.MicroKernel.Facilities
{
    public static class KernelCompatibility
    {
        public static void AddComponentInstance(this IKernel kernel, string key, Type serviceType, object instance)
        {
            kernel.Register(Component.For(serviceType).Instance(instance).Named(key));
        }
    }
}
