using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A stock location. It is either a local desktop warehouse or one linked to an external
    /// company and org.
    /// </summary>
    public class Warehouse : BaseEntity, INeedSync, ISyncable, IArticul
    {
        /// <summary>
        /// Warehouse title
        /// </summary>
        public string Title { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// В системе может быть только один главный склад, он нужен для настройки основных складов индивидуально по рестораунам
        /// </summary>
        public bool IsMain { get; set; }
        public int ArticulId { get; set; }
        public bool NeedSync { get; set; }


        /// <summary>
        /// Foreign key to the M_COMPANY table from EVNOVIK DB
        /// </summary>
        public string CompanyId { get; set; }

        /// <summary>
        /// Foreign key to the M_ORG table from EVNOVIK DB
        /// </summary>
        public string OrgCode { get; set; }

        /// <summary>
        /// Title of the M_COMPANY (+address or other info)
        /// </summary>
        public string CompanyName { get; set; }


        /// <summary>
        /// True only when both external keys are null or empty; a single key is enough to count as
        /// linked.
        /// </summary>
        public bool IsLocalDesktop => string.IsNullOrEmpty(CompanyId) && string.IsNullOrEmpty(OrgCode);


        /// <summary>
        /// Join rows giving the ingredients held in this warehouse.
        /// </summary>
        public List<IngredientWarehouse> IngredientWarehouses { get; set; }
    }

}
