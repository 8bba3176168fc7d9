using System;
using System.ServiceProcess;

namespace EvdeVik_Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(String[] args)
        {
            // With any argument, Main returns without running the service.
            if(args.Length == 0)
            {
                ServiceBase.Run(new EvdeVik());
            }
        }
    }
}
