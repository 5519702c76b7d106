namespace Telvidor.Data.Schedule
{
    /// <summary>
    /// Returned by each observation pass; NeedStop is false unless set.
    /// </summary>
    public class ObserveResult
    {
        /// <summary>
        /// Завершить наблюдение.
        /// </summary>
        public bool NeedStop { get; set; }

        /// <summary>
        /// Наблюдение по умолчанию. 
        /// </summary>
        public static ObserveResult Default => new ObserveResult();
    }
}
