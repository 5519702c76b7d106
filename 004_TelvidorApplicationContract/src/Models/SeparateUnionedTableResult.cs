using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    /// <summary>
    /// Tells the caller what to change after unioned tables are split apart.
    /// </summary>
    public class SeparateUnionedTableResult
    {
        /// <summary>
        /// Tables whose state should be reset, kept apart from the tables set to free.
        /// </summary>
        public IEnumerable<int> TablesIdShouldBeReset
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификаторы столиков, состояние которых должно устанавливаться на Свободен
        /// </summary>
        public IEnumerable<int> TablesIdShouldBeSetToFree
        {
            get;
            set;
        }

        /// <summary>
        /// Признак того, нужно ли сбросить состояние заказа. 
        /// </summary>
        public bool ResetOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификаторы объединеных столиков
        /// </summary>
        public IEnumerable<int> UnionedTablesIdList
        {
            get;
            set;
        }
    }
}
