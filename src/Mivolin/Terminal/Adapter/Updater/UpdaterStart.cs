/*
 * Entry point: builds the dependency container, registers it with IoC, then runs the update with
 * the command-line arguments.
 */
using System;
using Mivolin.Common.Utility;

namespace Mivolin.Terminal.Adapter.Updater
{
    public static class UpdaterStart
    {
        [STAThread]       
        public static void Main(string[] args)
        {
            IoC.Initialise(ContainerBuilder.Build());

            var updateRunner = new UpdateRunner();
           
            updateRunner.RunUpdate(args);
        }
    }
}
