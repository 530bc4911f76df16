/*
 * Lazily creates one shared IDataProvider, whose concrete type is named by the DataProviderFactory
 * app setting, and returns that same instance to every caller.
 */
using System;
using Ojb.Net.Framework.Accesslayer.DataProvider;

namespace Ojb.Net.Core.Accesslayer.DataProvider
{
    /// <summary>
    /// Factory class that returns the correct IDataProvider implementation based on the configuration settings.
    /// </summary>
    internal sealed class DataProviderFactory
    {
        private DataProviderFactory()
        {
        }
        static IDataProvider _instance = null;
        static readonly object padlock = new object();

        public static IDataProvider Instance
        {
            get
            {
                // The lock is taken on every read, so only one thread can create the instance.
                lock (padlock)
                {
                    if (_instance == null)
                    {
                        string dataProviderType = System.Configuration.ConfigurationSettings.AppSettings["DataProviderFactory"];
                        // An unknown type name makes Type.GetType return null and CreateInstance
                        // throw, so _instance stays null and the next call tries again.
                        _instance = (IDataProvider) System.Activator.CreateInstance (Type.GetType(dataProviderType));
                    }
                    return _instance;
                }
            }
        }
    }
}
