/*
 * One semi-product output inside a SemiProductCreationContainer: the produced ingredient with its
 * self price, container quantity and portion yield, plus its input lines in
 * SemiProductCreationItems.
 */
using TelviDor.Domain.Entities.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class SemiProductCreation : BaseEntity
    {
        [Column(TypeName = "decimal(16, 5)")]
        public decimal SelfPrice { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal ContainerQuantity { get; set; }
        [Column(TypeName = "decimal(16, 5)")]
        public decimal PortionYield { get; set; }
        #region Ingredient
        public int IngredientId { get; set; }

        public Ingredient Ingredient { get; set; }
        #endregion

        #region Production
        public int SemiProductCreationContainerId { get; set; }

        public int ArticulId { get; set; }

        public SemiProductCreationContainer SemiProductCreationContainer { get; set; }
        #endregion

        /// <summary>
        /// Fully qualified because this file has no using for System.Collections.Generic; it holds
        /// SemiProductCreationItem lines whose SemiProductCreationId points back here.
        /// </summary>
        public System.Collections.Generic.ICollection<SemiProductCreationItem> SemiProductCreationItems { get; set; }
    }
}
