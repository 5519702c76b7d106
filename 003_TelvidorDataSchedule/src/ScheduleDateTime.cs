using System;

namespace Telvidor.Data.Schedule
{
    /// <summary>
    /// Класс, отвечающий за получение текущего времени.
    /// </summary>
    public class ScheduleDateTime : IScheduleDateTime
    {
        /// <summary>
        /// Local time, so hour boundaries and days of week follow the machine's time zone.
        /// </summary>
        public DateTime Now => DateTime.Now;
    }
}
