/*
 * Supplies the daily update time and last-run checks from registry values. Hour and Minute parse
 * their registry entries and fall back to the defaults 1 and 0 when a value is missing, unparsable
 * or out of range, writing the default back to the registry. The last-run checks parse stored
 * times and answer false whenever reading or parsing fails.
 */
using System;
using Mivolin.Common.Utility;
using Mivolin.Common.Settings;

namespace Mivolin.Terminal.Adapter.UpdateService.Utilities
{
    public class ServiceTime: IServiceTime
    {
        private const int DefaultHour = 1;
        private const int DefaultMinute = 0;

        private IRegistryEditor _registryEditor = new RegistryEditor();

        public IRegistryEditor RegistryEditor
        {
            set { _registryEditor = value; }
        }

        public int Hour()
        {
            var hour = DefaultHour;

            try
            {
                int registryHour = int.Parse(_registryEditor.GetRegistryValue(RegistryKeys.SERVICE_TIME_HOUR));
                // Example: a stored "25" is out of range, so 1 is returned and "1" is written
                // back; "abc" makes Parse throw and takes the same path.
                if (registryHour >= 0 && registryHour < 24)
                    hour = registryHour;
                else
                    WriteDefaultTimeToRegistry(RegistryKeys.SERVICE_TIME_HOUR, DefaultHour);
            }
            catch (Exception)
            {
                WriteDefaultTimeToRegistry(RegistryKeys.SERVICE_TIME_HOUR, DefaultHour);
            }
            return hour;
        }

        public int Minute()
        {
            var minute = DefaultMinute;

            try
            {
                int registryMinute = int.Parse(_registryEditor.GetRegistryValue(RegistryKeys.SERVICE_TIME_MINUTE));
                if (registryMinute >= 0 && registryMinute < 60)
                    minute = registryMinute;
                else
                    WriteDefaultTimeToRegistry(RegistryKeys.SERVICE_TIME_MINUTE, DefaultMinute);
            }
            catch (Exception)
            {
                WriteDefaultTimeToRegistry(RegistryKeys.SERVICE_TIME_MINUTE, DefaultMinute);
            }
            return minute;
        }

        public string HourString()
        {
            // Pads to two digits, so 1 becomes "01" for the start-up log message.
            return Hour().ToString().PadLeft(2, '0');
        }

        public string MinuteString()
        {
            return Minute().ToString().PadLeft(2, '0');
        }

        public bool IsMoreThanDurationSinceLastRun(TimeSpan duration)
        {
            var isMoreThanDuration = false;

            try
            {
                string lastRun = _registryEditor.GetRegistryValue(RegistryKeys.FOSSICKER_LAST_RUN_TIME);
                // Parse uses local time and the current culture, and the result is true only when
                // the stored time is earlier than now minus the duration.
                if (DateTime.Parse(lastRun) < DateTime.Now.Subtract(duration))
                {
                    isMoreThanDuration = true;
                }
            }
            catch (Exception) { }
            return isMoreThanDuration;
        }

        public bool IsMoreThan24HoursSinceLastRun
        {
            get
            {
                var isMoreThan24Hours = false;

                try
                {
                    string lastRun = _registryEditor.GetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME);
                    // Subtracting now from the last run gives a negative span for past runs. At -1
                    // day or less, meaning at least 24 hours ago, the result is true, while a
                    // future time gives false.
                    if (DateTime.Parse(lastRun).Subtract(DateTime.Now).TotalDays <= -1)
                        isMoreThan24Hours = true;
                }
                catch (Exception) { }
                return isMoreThan24Hours;
            }
        }

        private void WriteDefaultTimeToRegistry(string registryKey, int value)
        {
            try
            {
                _registryEditor.SetRegistryValue(registryKey, value.ToString());
            }
            catch (Exception) { }
        }
    }
}
