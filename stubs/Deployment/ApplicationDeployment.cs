// Stand-in for ClickOnce (System.Deployment.Application.ApplicationDeployment), which Mono's System.Deployment
// lacks: the program is never a network deployment here, as on .NET when started from its folder.
using System;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        /// <summary>Throws, as on .NET for a program that is not a network deployment</summary>
        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidOperationException("The application is not network deployed."); }
        }

        public Uri ActivationUri
        {
            get { return null; }
        }

        public string DataDirectory
        {
            get { return null; }
        }
    }
}
