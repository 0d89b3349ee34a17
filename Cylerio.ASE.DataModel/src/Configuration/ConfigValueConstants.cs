/*
 * Gathers the string keys that name individual configuration values, so callers share one
 * spelling. Because these are const, each value is copied into calling assemblies at compile time,
 * so changing one requires rebuilding those assemblies.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
	public class ConfigValueConstants
	{
		public const string MaxNumberOfLocationHistoryKey = "MaxNumberOfLocationHistory";
		public const string MaxNumOfFailsKey = "MaxNumOfFails";
		public const string ExpirationTimeKey = "ExpirationTime";
		public const string DefaultSoundEnabledKey = "DefaultSoundEnabled";
		public const string DefaultBadgeEnabledKey = "DefaultBadgeEnabled";
		public const string InitialSleepTimeKey = "InitialSleepTime";
		public const string MaxSleepTimeKey = "MaxSleepTime";
		public const string MaxNumOfTriesKey = "MaxNumOfTries";
		public const string ActiveOutputQueueSizeIphoneKey = "ActiveOutputQueueSizeIphone";
		public const string Http2EnabledKey = "Http2Enabled";
		public const string SilentPushIntervalKey = "SilentPushInterval";
		public const string QueueHostNameKey = "QueueHostName";
		public const string QueuePortKey = "QueuePort";
		public const string QueueUserNameKey = "QueueUserName";
		public const string QueuePasswordKey = "QueuePassword";
		public const string QueueNameKey = "QueueName";
		public const string QueueMappingKey = "QueueMapping";
	}
}
