// Stand-in for Unity Gaming Services' core (Unity.Services.Core and .Environments): initialisation completes at once
// with the options given; nothing is contacted. A test can read the options (e.g. the environment name).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions
    {
        /// <summary>The options set (key to value), e.g. "com.unity.services.core.environment-name".</summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, object value)
        {
            Values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        /// <summary>Stand-in hook: the options of the last InitializeAsync call.</summary>
        public static InitializationOptions Options { get; private set; }

        public static Task InitializeAsync(InitializationOptions options)
        {
            Options = options ?? new InitializationOptions();
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public const string EnvironmentNameKey = "com.unity.services.core.environment-name";

        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            return self.SetOption(EnvironmentNameKey, environmentName);
        }
    }
}
