namespace GarbeMex
{
    /// <summary>
    /// The trial allowance: finished uses per key ("Download", "Transfer") counted in the settings file's [Usage] section.
    /// </summary>
    public static class UsageCounter
    {
        /// <summary>The trial's allowance per key; the trial form states "10 items" for Transfer, downloads get the same.</summary>
        public const int Allowance = 10;

        /// <summary>
        /// Renaming the section starts every count again from 0.
        /// </summary>
        private const string Section = "Usage";

        /// <summary>Counts one finished use of the key (a download or a transfer that completed).</summary>
        public static void Increment(string key)
        {
            IniFile storage = GetStorage();
            // A missing or non-numeric count reads as 0, so the first use writes 1. Each call
            // saves the file.
            storage.WriteInt(Section, key, storage.ReadInt(Section, key, 0) + 1);
        }

        /// <summary>The uses of the key left to the trial.</summary>
        public static int smethod_4(string key)
        {
            // Clamped at 0, so a count of 12 against 10 gives 0, not -2.
            return System.Math.Max(0, Allowance - GetStorage().ReadInt(Section, key, 0));
        }

        private static IniFile GetStorage()
        {
            return (IniFile)AppSettings.Instance.GetStorage();
        }
    }
}
